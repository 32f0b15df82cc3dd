/*
 * Describes a spherical surface by its center and radius. Params packs the center and the radius
 * into one four-element array.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace GalbeRel.Osdm
{
    [ComVisible(true),
    Guid(@"E78B3F9D-9ABC-49fc-A2E0-AF8740CB9CE1"),
    Description(@"Interface for spherical surfaces.")]
    public interface ISphere
    {
        [Description("Center as double[3] = {cen.x, cen.y, cen.z}")]
        double[] Center { get; }
        [Description("Radius")]
        double Radius { get; }
        /// <summary>
        /// Example: a sphere of radius 2 centred at (1,0,0) gives {1,0,0,2}.
        /// </summary>
        [Description("Parameters as double[4] = {cen.x, cen.y, cen.z, rad}")]
        double[] Params { get; }
    }
}
