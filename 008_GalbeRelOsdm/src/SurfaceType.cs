/*
 * Surface kinds returned by ISurface.Type and ITrimmedSurface.Type, numbered from NoGeometry at 0
 * to SpunBSpline at 8.
 */
using System.Runtime.Remoting;

namespace GalbeRel.Osdm
{
    // Surface Types
    public enum SurfaceType
    {
        NoGeometry,
        Plane,
        Cylinder,
        Cone,
        Sphere,
        Torus,
        BSpline,
        SweptBSpline,
        SpunBSpline
    }
}
