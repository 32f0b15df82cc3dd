/*
 * Gives COM clients a part's material data and geometry. InqIBody leads to the part's body.
 * InqISheetMetalPart opens the sheet-metal view of the same part, through which its features, side
 * faces, thickness and material key are reached.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace GalbeRel.Osdm {
  [ComVisible(true),
  Guid(@"4A47BB3D-E991-4444-AE58-F1385136D070"),
  Description(@"Typically a leaf node of the part/assembly structure. Owner of the part geometry.")]
  public interface IPart {
    [Description("Gets the interface pointer to the body of a part")]
    IBody InqIBody();
    [Description("Density of the part")]
    double Density { get; }
    [Description("Part color as array of three values (rgb)")]
    float[] Color { get; }
    /// <summary>
    /// Callers have to test the result for null before using it, because parts that are not sheets
    /// return none.
    /// </summary>
    [Description("Returns an ISheetMetalPart pointer if the part is a sheet, null otherwise")]
    ISheetMetalPart InqISheetMetalPart();
  }
}
