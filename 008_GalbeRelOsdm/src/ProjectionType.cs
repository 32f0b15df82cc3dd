/*
 * Camera projection kinds; Perspective is 0 and therefore the default value.
 */
using System.Runtime.Remoting;
using System.ComponentModel;

namespace GalbeRel.Osdm
{
    [Description("Camera projection type")]
    public enum ProjectionType
    {
        Perspective,
        Parallel
    }
}
