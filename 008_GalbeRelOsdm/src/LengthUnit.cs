/*
 * Length units for the user interface. The members carry no explicit values, so Micrometer is 0
 * and Mile is 10, following declaration order.
 */
using System.Runtime.Remoting;

namespace GalbeRel.Osdm
{
    public enum LengthUnit
    {
        Micrometer,
        Millimeter,
        Centimeter,
        Meter,
        Kilometer,
        Microinch,
        Mil,
        Inch,
        Foot,
        Yard,
        Mile
    }
}
