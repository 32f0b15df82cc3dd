/*
 * Gives where a stamp sits, as a reference point array and an angle. Its members match the punch
 * feature interface under a different COM identity.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace GalbeRel.Osdm {
  [ComVisible(true),
  Guid(@"4340492a-454e-4ebc-bb89-83d784baec5d"),
   Description("")]
  public interface ISheetMetalStampFeature {
    [Description("Inquire the reference point of the sheet metal stamp feature.")]
    double[] InqReferencePoint();
    [Description("Inquire the reference angle of this sheet metal stamp feature.")]
    double InqReferenceAngle();
  }
}
