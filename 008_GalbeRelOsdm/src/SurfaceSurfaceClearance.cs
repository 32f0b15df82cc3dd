/*
 * Serializable value type holding a min_dist value and one xyz triple for each of two surfaces; a
 * default instance has every field at zero.
 */
using System;
using System.Runtime.Remoting;

namespace GalbeRel.Osdm
{
    [Serializable]
    public struct SurfaceSurfaceClearance
    {
        public double min_dist;
        public double surface1_xpos;
        public double surface1_ypos;
        public double surface1_zpos;
        public double surface2_xpos;
        public double surface2_ypos;
        public double surface2_zpos;
    }
}
