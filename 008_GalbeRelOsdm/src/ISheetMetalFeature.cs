/*
 * Common view of a sheet-metal feature. It gives the key of the tool that created the feature, the
 * faces the feature references, and the single face treated as its top.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace GalbeRel.Osdm {
  [ComVisible(true),
  Guid(@"512d1529-14c4-4284-a770-95ee182c476f"),
  Description("")]
  public interface ISheetMetalFeature {
    [Description("A string representing a unique key for the tool creating this feature.")]
    string ToolKey {
      get;
    }
    [Description("Inquire a list of faces referenced by this sheet metal feature.")]
    IFaceArray InqIReferencedFaces();
    [Description("Determine this sheet metal features top face")]
    IFace InqITopFace();
  }
}
