/*
 * Mass units numbered implicitly, from Milligram at 0 to ShortTon at 7.
 */
using System.Runtime.Remoting;

namespace GalbeRel.Osdm
{
    public enum MassUnit
    {
        Milligram,
        Gram,
        Kilogram,
        MetricTon,
        Ounce,
        Pound,
        ShortCwt,
        ShortTon
    }
}
