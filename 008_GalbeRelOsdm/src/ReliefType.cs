/*
 * Relief kinds returned by ISheetMetalReliefFeature.Type; Bend is 0.
 */
using System.Runtime.Remoting;

namespace GalbeRel.Osdm
{
    // ReliefType
    public enum ReliefType
    {
        Bend,
        Corner,
        Temporary
    }
}
