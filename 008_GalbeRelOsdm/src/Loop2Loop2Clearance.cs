/*
 * A serializable value type that pairs two ILoop2D references with a min_dist value and one xyz
 * triple per loop. Copying it copies every field; a default instance has null loops and all
 * doubles at zero.
 */
using System;
using System.Runtime.Remoting;

namespace GalbeRel.Osdm
{
    [Serializable]
    public struct Loop2Loop2Clearance
    {
            public ILoop2D loop1;
            public ILoop2D loop2;
            public double  min_dist;
            public double  loop1_xpos;
            public double  loop1_ypos;
            public double  loop1_zpos;
            public double  loop2_xpos;
            public double  loop2_ypos;
            public double  loop2_zpos;
    }
}
