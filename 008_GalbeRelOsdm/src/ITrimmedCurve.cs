/*
 * Geometry of an edge: an underlying curve bounded by two parameter values. InqParameterization
 * packs the two end points and the parameter range into one array. Evaluate samples the curve at a
 * given parameter. The point queries return the matching curve parameter through u.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace GalbeRel.Osdm {
  [ComVisible(true),
  Guid(@"6B5DE8E1-0FA6-40ab-A066-9B1AC656EA01"),
  Description(@"Interface to access the geometry of an edge.")]
  public interface ITrimmedCurve {
    [Description("Interface pointer to the underlying curve")]
    ICurve InqICurve();
    /// <summary>
    /// Example: a segment from (0,0,0) to (1,0,0) over parameters 0 to 1 gives {0,0,0,1,0,0,0,1}.
    /// The last two values bound the parameters of the trimmed segment.
    /// </summary>
    [Description("Curve parameters as double[8] = {start.x, start.y, start.z, end.x, end.y, end.z, u_low, u_high}")]
    double[] InqParameterization();
    [Description("Returns the period of the underlying curve when it is periodic, 0.0 otherwise.")]
    double InqPeriod();
    /// <summary>
    /// Evaluate uses the underlying curve, so a parameter outside u_low..u_high gives a point
    /// beyond the trimmed ends.
    /// </summary>
    [Description("Evaluates the underlying curve at the specified parameter")]
    double[] Evaluate(double param);
    [Description("The length of the described curve segment")]
    double Length {
      get;
    }
    [Description("Determines whether or not the given point lies on this trimmed curve.")]
    [return: MarshalAs(UnmanagedType.U1)]
    bool IsPointOn(double x, double y, double z, out double u);
    [Description("Determines the closest point on this trimmed curve for a given point.")]
    double[] InqClosestPointOn(double x, double y, double z, out double u);
    [Description("Gets the geometrical type of the underlying curve")]
    CurveType Type {
      get;
    }
  }
}
