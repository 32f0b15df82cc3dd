/*
 * Reads the geometry of a native planar surface: its normal, its origin, and both together in one
 * parameter array. Each getter passes the plane's partner pointer to a Module1 query, reports a
 * failing result through Module1.RaiseOsdmError, and calls GC.KeepAlive before returning the array
 * the native layer filled. Plane wrappers are built by UniqueBase.createObject through the factory
 * registered in the static constructor.
 */
namespace GalbeRel.Osdm
{
  using System;
  using System.Runtime.InteropServices;
  using System.ComponentModel;
  
  using GalbeRel.Internal;


  /// <summary>
  /// Object for planar surfaces.
  /// </summary>
  [Guid("F29585AD-C0CC-4ecf-97B5-B4E152B87D7D")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  [Description("Object for planar surfaces.")]
  public class Plane : Surface, IPlane
  {

    /// <summary>
    /// Runs once per type; the Plane factory is registered only when RunningInServer() is true.
    /// </summary>
    static Plane()
    {
      if (RunningInServer())
        init();
    }

    private static unsafe void init()
    {
      UniqueBase.virtual_ctor ctor = new UniqueBase.virtual_ctor(create);
      cdecl.add_object_vtor_in_type_store(OsdmMgr.getInstance().add_object_vctor(ctor), "Plane");
    }

    private static unsafe UniqueBase create(CAPI_UNIQUE_BASE* partner)
    { return new Plane((CAPI_PLANE*)partner); }


    #region FWD ctor
    /// <summary>
    /// The plane pointer is upcast to CAPI_SURFACE* for the Surface base.
    /// </summary>
    private protected unsafe Plane(CAPI_PLANE* partner) : base((CAPI_SURFACE*)partner) { }

    /// <summary>
    /// Casting to Entity binds the call to Entity's getPartner rather than to this hiding method or
    /// any hiding version between Entity and Plane, so the method does not call itself. The pointer
    /// is then reinterpreted as CAPI_PLANE*.
    /// </summary>
    private protected unsafe new CAPI_PLANE* getPartner() { return (CAPI_PLANE*)((Entity)this).getPartner(); }

    #endregion


    [Description("Normal as double[3] = {norm.x, norm.y, norm.z}")]
    public virtual double[] Normal
    {
        get
        {
            unsafe
            {
                double[] value;
                GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqPlaneNormal(getPartner(), out value);
                if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in Plane.get_Normal");
                }
                System.GC.KeepAlive(this);
                // The array is returned exactly as the native call filled it; its length is not
                // checked here.
                return value;
            }
        }
    }

    [Description("Origin as double[3] = {orig.x, orig.y, orig.z}")]
    public virtual double[] Origin
    {
        get
        {
            unsafe
            {
                double[] value;
                GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqPlaneOrigin(getPartner(), out value);
                if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in Plane.get_Origin");
                }
                System.GC.KeepAlive(this);
                return value;
            }
        }
    }

    /// <summary>
    /// Per the descriptions, Params is the normal followed by the origin. For example, a plane with
    /// normal (0,0,1) through (1,2,0) gives {0,0,1,1,2,0}, so Normal and Origin are its first and
    /// last three entries.
    /// </summary>
    [Description("Parameters as double[6] = {norm.x, norm.y, norm.z, orig.x, orig.y, orig.z}")]
    public virtual double[] Params
    {
        get
        {
            unsafe
            {
                double[] value;
                GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqPlaneParams(getPartner(), out value);
                if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in Plane.get_Params");
                }
                System.GC.KeepAlive(this);
                return value;
            }
        }
    }
  }
}
