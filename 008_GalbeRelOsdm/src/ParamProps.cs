/*
 * Explicit values fix each name to one integer from 0 to 7, so the members can be reordered
 * without changing the integer codes they stand for.
 */
using System.Runtime.Remoting;
using System.ComponentModel;

namespace GalbeRel.Osdm
{
    [Description("currently unused.")]
    public enum ParamProps
    {
        Unknown            = 0,
        None               = 1,
        Periodic           = 2,
        AllContinuousDerivs= 3,
        MaybeContinuousDerivs = 4,
        Linear             = 5,
        Circular           = 6,
        BoundsCoincident   = 7,
    }
}
