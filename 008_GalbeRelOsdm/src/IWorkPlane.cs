/*
 * Owner of a 2D profile; InqIPlanarProfile is how its loops and edges are reached.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace GalbeRel.Osdm
{
    [ComVisible(true),
    Guid(@"26DA99B9-B2CE-4034-B4AA-B5FA25F4BB7B"),
    Description(@"Owner of the 2D profile geometry.")]
    public interface IWorkPlane
    {
        [Description("Gets the interface pointer to the planar profile of a workplane")]
        IPlanarProfile InqIPlanarProfile();
    }
}
