/*
 * Gives where a punch sits, as a reference point array and an angle. Its members match those of
 * the stamp feature interface but use a separate COM identity.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace GalbeRel.Osdm
{
    [ComVisible(true),
    Guid(@"3cd5ad82-eef5-459b-a60d-4b5b31db9a9d"),
    Description("")]
    public interface ISheetMetalPunchFeature
    {
        [Description("Inquire the reference point of the sheet metal punch feature.")]
        double[] InqReferencePoint();
        [Description("Inquire the reference angle of this sheet metal punch feature.")]
        double InqReferenceAngle();
    }
}
