/*
 * Loop kinds numbered by declaration order: Peripheral 0, Inner 1, Loop2D 2.
 */
using System.Runtime.Remoting;

namespace GalbeRel.Osdm
{
    public enum LoopType
    {
        Peripheral,
        Inner,
        Loop2D
    }
}
