/*
 * Read-only access to the units the user interface uses for length, angle and mass. Each unit is
 * paired with a scaling factor given as a double. A caller can therefore scale a value using the
 * factor without mapping every enum member to a number itself.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace GalbeRel.Osdm
{
    [ComVisible(true),
    Guid(@"AAF2DD65-EB66-4fd4-B936-67C170FED579"),
    Description(@"Access to System Settings.")]
    public interface ISystemSettings
    {
        [Description("Unit for length values in the user interface.")]
        LengthUnit UserLengthUnit { get; }
        [Description("Unit for angles in the user interface.")]
        AngleUnit UserAngleUnit { get; }
        [Description("Unit for mass values in the user interface.")]
        MassUnit UserMassUnit { get; }
        [Description("Scaling factor for length values in the user interface.")]
        double UserLengthFactor { get; }
        [Description("Scaling factor for angles in the user interface.")]
        double UserAngleFactor { get; }
        [Description("Scaling factor for mass values in the user interface.")]
        double UserMassFactor { get; }
    }
}
