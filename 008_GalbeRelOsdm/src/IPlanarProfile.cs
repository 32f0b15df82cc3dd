/*
 * Reads the 2D geometry of a workplane profile over COM. InqIEdges2D returns edges filtered by a
 * GeometryType. InqILoops2D returns edges already grouped into loops. CheckProfile performs that
 * grouping for edges not yet sorted and then validates the profile.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace GalbeRel.Osdm
{
    [ComVisible(true),
    Guid(@"0E6478C0-A6D8-4024-ABCE-03305A51B831"),
    Description(@"Interface to access the 2D planar profile geometry of a workplane.")]
    public interface IPlanarProfile
    {
        [Description("Array of all 2D loops of the profile.")]
        ILoop2DArray InqILoops2D();
        [Description("Sorts 'unchecked' edges into loops and then validates the planar profile for 3D usability.")]
        [return: MarshalAs(UnmanagedType.U1)]
        bool CheckProfile();
        [Description("Array of all 2D edges of the profile.")]
        IEdge2DArray InqIEdges2D(GeometryType geo_type);
        [Description("Inquire the resolution of the planar profile.")]
        double Resolution { get; }
    }
}
