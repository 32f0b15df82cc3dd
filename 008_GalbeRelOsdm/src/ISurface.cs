/*
 * Operations shared by every surface kind: its SurfaceType, a test for whether a point lies on it,
 * a closest-point query and the period. Both point queries also return the surface parameters u
 * and v of that point through out arguments, so callers must supply variables for them.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace GalbeRel.Osdm
{
    [ComVisible(true),
    Guid(@"EB01FB28-DD08-4717-8962-BA3C06FD257D"),
    Description(@"Base interface for all surface types providing methods common to all surfaces.")]
    public interface ISurface
    {
        [Description("Gets the geometrical type of the surface")]
        SurfaceType Type { get; }
        [Description("Determines whether or not the given point lies on the surface.")]
        [return: MarshalAs(UnmanagedType.U1)]
        bool IsPointOn(double x, double y, double z, out double u, out double v);
        [Description("Determines the closest point on this surface for a given point.")]
        double[] InqClosestPointOn(double x, double y, double z, out double u, out double v);
        /// <summary>
        /// A value of 0.0 marks a direction that is not periodic, so check for it before using a
        /// period as a step or divisor.
        /// </summary>
        [Description("Returns the period in u and v as double[2] of the surface if it is periodic, else 0.0.")]
        double[] InqPeriod();
    }
}
