/*
 * Two surface representations; Native is 0 and therefore the default value.
 */
using System.Runtime.Remoting;

namespace GalbeRel.Osdm
{
    // Surface Representations
    public enum SurfaceRepresentation
    {
        Native,
        External
    }
}
