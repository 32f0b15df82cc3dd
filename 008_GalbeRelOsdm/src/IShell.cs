/*
 * Exposes one shell of a body. It gives the shell's faces, a way back to the owning body, and a
 * bounding box aligned to the local coordinate axes.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace GalbeRel.Osdm {
  [ComVisible(true),
  Guid(@"459B8976-D15D-4a32-AD9E-0803C87D92E2"),
  Description(@"Interface to access the shells of a body.")]
  public interface IShell {
    [Description("Array of all faces of the shell.")]
    IFaceArray InqIFaces();
    [Description("Gets the interface pointer to the owning body of the shell.")]
    IBody InqIBody();
    [Description("Inquire the axis-parallel bounding box of this shell (in LCS).")]
    IBox3D IBoundingBox {
      get;
    }
  }
}
