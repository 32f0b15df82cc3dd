/*
 * A bounded region of a surface. It offers the same type, point-on and closest-point queries as
 * ISurface, plus a parameter box and evaluation with derivative counts. InqISurface returns the
 * underlying surface being trimmed.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace GalbeRel.Osdm
{
    [ComVisible(true),
    Guid(@"F897D08C-C1F7-4581-8562-89090ED5E182"),
    Description(@"Bounded portion of a surface")]
    public interface ITrimmedSurface
    {
        [Description("Returns the surface (geometry) referenced by this trimmed surface.")]
        ISurface InqISurface();
        /// <summary>
        /// The box gives the u and v ranges of the trimmed region; passing Evaluate parameters
        /// inside it keeps results on the trimmed region.
        /// </summary>
        [Description("Returns the parameter box of this trimmed surface.")]
        double[] InqParamDomain();
        [Description("currently unsupported.")]
        int[] InqParamProperties();
        [Description("Returns the period in u and v as double[2] of the underlying surface if it is periodic, else 0.0.")]
        double[] InqPeriod();
        [Description("Evaluates the trimmed surface, given the u and v parameters.")]
        double[] Evaluate(double uparam, double vparam, int numUDeriv, int numVDeriv);
        /// <summary>
        /// u and v are written through out arguments, so callers must supply variables for both
        /// even when they only need the boolean.
        /// </summary>
        [Description("Determines whether or not the given point lies on the face.")]
        [return: MarshalAs(UnmanagedType.U1)]
        bool IsPointOn(double x, double y, double z, out double u, out double v);
        [Description("Determines the closest point on this face for a given point.")]
        double[] InqClosestPointOn(double x, double y, double z, out double u, out double v);
        [Description("Gets the geometrical type of the surface")]
        SurfaceType Type { get; }
    }
}
