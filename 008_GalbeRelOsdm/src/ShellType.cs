/*
 * Shell kinds numbered implicitly: Open 0, Internal 1, External 2.
 */
using System.Runtime.Remoting;

namespace GalbeRel.Osdm
{
    // shell type
    public enum ShellType
    {
        Open,
        Internal,
        External
    }
}
