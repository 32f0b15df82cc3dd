/*
 * Reads the geometry of a native spherical surface: its center, its radius, and both together in
 * one parameter array. Each getter passes the sphere's partner pointer to a Module1 query, reports
 * a failing result through Module1.RaiseOsdmError, and calls GC.KeepAlive before returning the
 * native value. Sphere wrappers are built by UniqueBase.createObject through the factory
 * registered in the static constructor.
 */
namespace GalbeRel.Osdm
{
  using System;
  using System.Runtime.InteropServices;
  using System.ComponentModel;
  
  using GalbeRel.Internal;


  /// <summary>
  /// Object for spherical surfaces.
  /// </summary>
  [Guid("20E526E3-F6BC-42be-A1BC-064E72942C2B")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  [Description("Object for spherical surfaces.")]
  public class Sphere : Surface, ISphere
  {

    /// <summary>
    /// Registers the Sphere factory once per type, and only when RunningInServer() is true.
    /// </summary>
    static Sphere()
    {
      if (RunningInServer())
        init();
    }

    private static unsafe void init()
    {
      UniqueBase.virtual_ctor ctor = new UniqueBase.virtual_ctor(create);
      cdecl.add_object_vtor_in_type_store(OsdmMgr.getInstance().add_object_vctor(ctor), "Sphere");
    }

    private static unsafe UniqueBase create(CAPI_UNIQUE_BASE* partner)
    { return new Sphere((CAPI_SPHERE*)partner); }


    #region FWD ctor
    /// <summary>
    /// The sphere pointer is upcast to CAPI_SURFACE* for the Surface base.
    /// </summary>
    private protected unsafe Sphere(CAPI_SPHERE* partner) : base((CAPI_SURFACE*)partner) { }

    /// <summary>
    /// Casting to Entity binds to Entity's getPartner rather than this hiding method, which avoids
    /// recursion; the pointer is then reinterpreted as CAPI_SPHERE*.
    /// </summary>
    private protected unsafe new CAPI_SPHERE* getPartner() { return (CAPI_SPHERE*)((Entity)this).getPartner(); }

    #endregion


    [Description("Center as double[3] = {cen.x, cen.y, cen.z}")]
    public virtual double[] Center
    {
        get
        {
            unsafe
            {
                double[] value;
                GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqSphereCenter(getPartner(), out value);
                if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in Sphere.get_Center");
                }
                System.GC.KeepAlive(this);
                return value;
            }
        }
    }

    /// <summary>
    /// Per the descriptions, Params is the center followed by the radius. For example, a sphere
    /// centered at (1,2,3) with radius 4 gives {1,2,3,4}, matching Center and Radius read
    /// separately.
    /// </summary>
    [Description("Parameters as double[4] = {cen.x, cen.y, cen.z, rad}")]
    public virtual double[] Params
    {
        get
        {
            unsafe
            {
                double[] value;
                GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqSphereParams(getPartner(), out value);
                if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in Sphere.get_Params");
                }
                System.GC.KeepAlive(this);
                return value;
            }
        }
    }

    /// <summary>
    /// The radius is its own native query and is not taken from Params.
    /// </summary>
    [Description("Radius")]
    public virtual double Radius
    {
        get
        {
            unsafe
            {
                double value;
                GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqSphereRadius(getPartner(), out value);
                if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in Sphere.get_Radius");
                }
                System.GC.KeepAlive(this);
                return value;
            }
        }
    }
  }
}
