/*
 * Describes a planar surface by an origin point and a normal vector, each given as three doubles.
 * Params packs both into one six-element array with the normal first.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace GalbeRel.Osdm
{
    [ComVisible(true),
    Guid(@"4520E5EE-4662-43ba-90DC-E5B7E4C620C0"),
    Description(@"Interface for planar surfaces.")]
    public interface IPlane
    {
        [Description("Origin as double[3] = {orig.x, orig.y, orig.z}")]
        double[] Origin { get; }
        [Description("Normal as double[3] = {norm.x, norm.y, norm.z}")]
        double[] Normal { get; }
        /// <summary>
        /// Example: a plane through (0,0,5) facing +Z gives {0,0,1,0,0,5}, while Origin alone gives
        /// {0,0,5}.
        /// </summary>
        [Description("Parameters as double[6] = {norm.x, norm.y, norm.z, orig.x, orig.y, orig.z}")]
        double[] Params { get; }
    }
}
