/*
 * Loop kinds with implicit values; Unknown is 0, which is also the default value of the enum.
 */
using System.Runtime.Remoting;

namespace GalbeRel.Osdm
{
    // Loop2DType
    public enum Loop2DType
    {
        Unknown,
        Open,
        Closed
    }
}
