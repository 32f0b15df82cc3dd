/*
 * Exposes a topological vertex: its position as three doubles, the resolution that applies to it,
 * and the edges that own it.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace GalbeRel.Osdm
{
    [ComVisible(true),
    Guid(@"204D3776-0C36-491c-A2D2-BB0657DC3DFF"),
    Description(@"Interface pointer to a vertex")]
    public interface IVertex
    {
        [Description("3 double values representing the (x,y,z) of the vertex")]
        double[] InqPoint();
        [Description("Inquire the resolution of the vertex.")]
        double Resolution { get; }
        [Description("Array of all owning edges of the vertex")]
        IEdgeArray InqIEdges();
    }
}
