/*
 * Describes a relief in a sheet-metal part: its ReliefType, a flag read through IsNoRelief, and
 * the edges the feature references.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace GalbeRel.Osdm {
  [ComVisible(true),
  Guid("32c99f93-8cd5-4a02-be59-e53df6a807c4"),
  Description("")]
  public interface ISheetMetalReliefFeature {
    [Description("Gets the relief type of the feature")]
    ReliefType Type {
      get;
    }
    [Description("returns true, if the feature part is partially folded or unfolded")]
    [return: MarshalAs(UnmanagedType.U1)]
    bool IsNoRelief();
    [Description("Inquire a list of edges referenced by this sheet metal (no)relief feature.")]
    IEdgeArray InqIReferencedEdges();
  }
}
