/*
 * Entry point to a sheet-metal part. It finds features of the kind chosen by a Guid, either across
 * the whole part or narrowed to a box and to a connecting face. Side faces are found the same way.
 * It also reports the sheet's thickness and material key.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace GalbeRel.Osdm {
  [ComVisible(true),
  Guid(@"6ebc8e30-a511-471a-8567-30b68d8e54df"),
   Description(@"Interface representing a Sheet Metal part.")]
  public interface ISheetMetalPart {
    [Description("Find all sheet metal features contained in this sheet part")]
      ISheetMetalFeatureArray InqISheetMetalFeatures(Guid featureType);
	    [Description("Find all sheet metal features contained in this sheet part, within a box and connected to a face")]
    ISheetMetalFeatureArray InqISheetMetalFeaturesByFaceAndBox(Guid featureType, IFace fce, IBox3D box);
    [Description("Find all side faces of a sheetmetal part. Optional within a box and connected to a specific face")]
    IFaceArray InqISideFaces(IFace fce, IBox3D box);
    [Description("Inquire the thickness of the sheet part.")]
    double Thickness {
      get;
    }
    [Description("Inquire the material key of the sheet.")]
    string MaterialKey {
      get;
    }
  }
}
