/*
 * Describes a toroidal surface by its center, axis, major radius and minor radius. Params packs
 * all of these into one eight-element array.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace GalbeRel.Osdm
{
    [ComVisible(true),
    Guid(@"4FCC9529-5F2F-4fe8-89F7-3CC033505553"),
    Description(@"Interface for torodial surfaces.")]
    public interface ITorus
    {
        [Description("Center as double[3] = {cen.x, cen.y, cen.z}")]
        double[] Center { get; }
        [Description("Axis as double[3] = {axis.x, axis.y, axis.z}")]
        double[] Axis { get; }
        [Description("Major radius")]
        double MajorRadius { get; }
        [Description("Minor radius")]
        double MinorRadius { get; }
        /// <summary>
        /// Example: center at the origin, axis +Z, major radius 5 and minor radius 1 give
        /// {0,0,0,0,0,1,5,1}.
        /// </summary>
        [Description("Parameters as double[8] = {cen.x, cen.y, cen.z, axis.x, axis.y, axis.z, maj_rad, min_rad}")]
        double[] Params { get; }
    }
}
