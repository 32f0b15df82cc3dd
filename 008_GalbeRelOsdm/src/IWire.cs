/*
 * Exposes one wire of a body: the edges it contains and the body that owns it.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace GalbeRel.Osdm {
  [ComVisible(true),
  Guid(@"4D044D4A-0D3F-4766-9937-75ED28968F9B"),
  Description(@"Interface to access the wires of a body.")]
  public interface IWire {
    [Description("Array of all edges of the wire")]
    IEdgeArray InqIEdges();
    [Description("Gets the interface pointer to the owning body of the wire.")]
    IBody InqIBody();
  }
}
