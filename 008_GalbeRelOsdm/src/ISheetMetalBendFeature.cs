/*
 * Reads the geometry of one sheet-metal bend: its radii, its angle, the bend process that created
 * it, and whether it is currently folded. The inner and outer face lists each come with a matching
 * list of neighbouring faces. A caller can use these to move from the bend surfaces to the faces
 * that border them.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace GalbeRel.Osdm {
  [ComVisible(true),
  Guid("a3c255b6-fa2b-4f28-8591-93f2770b021b"),
  Description("")]
  public interface ISheetMetalBendFeature {
    [Description("Inner radius of the bend feature")]
    double InnerRadius {
      get;
    }
    [Description("Outer radius of the bend feature")]
    double OuterRadius {
      get;
    }
    [Description("Angle the bend feature")]
    double BendAngle {
      get;
    }
    [Description("Inquire a list of inner faces referenced by this sheet metal bend feature.")]
    IFaceArray InqIInnerFaces();
    [Description("Inquire a list of neighbour faces of this sheet metal bend feature's inner faces.")]
    IFaceArray InqIInnerFacesNeighbours();
    [Description("Inquire a list of outer faces referenced by this sheet metal bend feature.")]
    IFaceArray InqIOuterFaces();
    [Description("Inquire a list of neighbour faces of this sheet metal bend feature's outer faces.")]
    IFaceArray InqIOuterFacesNeighbours();
    [Description("Gets the bend process used to create the feature")]
    BendProcessType ProcessType {
      get;
    }
    /// <summary>
    /// The result is marshalled as a one-byte boolean, so native callers must read a single byte.
    /// </summary>
    [Description("Returns if the bend feature is folded or unfolded")]
    [return: MarshalAs(UnmanagedType.U1)]
    bool IsFolded();
  }
}
