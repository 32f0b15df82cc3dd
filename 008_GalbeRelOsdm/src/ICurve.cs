using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using GalbeRel.Osdm;

namespace GalbeRel.Osdm
{
/// <summary>
/// <para>Type of curves supported by GalbeRel Modeling</para>
/// </summary>
public  enum CurveType
{
  /// <summary>
  /// undefined
  /// </summary>
  NoGeometry,
  /// <summary>
  /// line
  /// </summary>
  Line,
  /// <summary>
  /// circle
  /// </summary>
  Circle,
  /// <summary>
  /// ellipse
  /// </summary>
  Ellipse,
  /// <summary>
  /// BSpline
  /// </summary>
  BSpline,
  /// <summary>
  /// procedural
  /// </summary>
  Procedural,
  /// <summary>
  /// 2D curve as edge of a planar face
  /// </summary>
  Curve2D,
}
/// <summary>
/// <para>Base interface for all curve types providing methods common to all curves.</para>
/// </summary>
[ Guid("C617C6D1-F11B-4136-A4CB-2AE8A84C3615")]
[ ComVisible(true)]
[ Description("Base interface for all curve types providing methods common to all curves.")]
 public interface ICurve
{
  #region Properties
  /// <summary>
  /// <para>Gets the geometrical type of the curve</para>
  /// </summary>
  [ Description("Gets the geometrical type of the curve")]
  CurveType Type
  {
    // Curve2D means this 3D curve is the edge of a planar face. For that value the 2D types in
    // ICurve2D describe the geometry, not the 3D interfaces.
    get;
  }
  #endregion Properties
  #region Methods
  /// <summary>
  /// <para>Length of the curve segment between StartParam and EndParam.</para>
  /// </summary>
  [ Description("Length of the curve segment between StartParam and EndParam.")]
  double InqLength(double StartParam, double EndParam);
  /// <summary>
  /// <para>Returns the period of the curve when it is periodic, 0.0 otherwise.</para>
  /// </summary>
  [ Description("Returns the period of the curve when it is periodic, 0.0 otherwise.")]
  double InqPeriod();
  /// <summary>
  /// <para>Determines the closest point on this curve for a given point.</para>
  /// </summary>
  [ Description("Determines the closest point on this curve for a given point.")]
  double[] InqClosestPointOn(double x, double y, double z, out double u);
  /// <summary>
  /// <para>Determines whether or not the given point lies on the curve.</para>
  /// </summary>
  [ Description("Determines whether or not the given point lies on the curve.")]
  [ return: MarshalAs(UnmanagedType.U1)] bool IsPointOn(double x, double y, double z
    , out double u);
  #endregion Methods
}
}
