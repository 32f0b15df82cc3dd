/*
 * Reads the geometry of a native cylindrical surface. Axis, Origin, Radius and Params each make
 * one Module1 call on the cylinder-typed partner, hand a failure to Module1.RaiseOsdmError, and
 * keep the wrapper alive across the call with GC.KeepAlive. Params returns origin, axis and radius
 * together.
 */
namespace GalbeRel.Osdm {
  [System.Runtime.InteropServices.ComVisible(true)]
  [System.ComponentModel.Description("Object for cylindrical surfaces.")]
  [System.Runtime.InteropServices.Guid("0C4C51B5-92F1-4bbb-8345-F9F6303E28A7")]
  [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDispatch)]
  public class Cylinder : Surface, ICylinder {
    #region Constructors
    /// <summary>
    /// The static constructor runs once before first use and registers the factory only inside the
    /// server.
    /// </summary>
    static Cylinder() {
      if (Base.RunningInServer()) {
        init();
      }
    }

    private static unsafe void init() {
      UniqueBase.virtual_ctor create = new UniqueBase.virtual_ctor(Cylinder.create);
      DesignModel.set_Cylinder_constructor(OsdmMgr.getInstance().add_object_vctor(create));
    }

    /// <summary>
    /// The pointer cast is unchecked, so this factory must only be used for cylinder partners.
    /// </summary>
    private static unsafe UniqueBase create(GalbeRel.Internal.CAPI_UNIQUE_BASE* partner) {
      return (UniqueBase)new Cylinder((GalbeRel.Internal.CAPI_CYLINDER*)partner);
    }

    private protected unsafe Cylinder(GalbeRel.Internal.CAPI_CYLINDER* partner)
      :base((GalbeRel.Internal.CAPI_SURFACE*)partner){
    }

    /// <summary>
    /// Casting to Entity selects Entity's getPartner, not this hiding one, so the call does not
    /// recurse.
    /// </summary>
    private protected unsafe new GalbeRel.Internal.CAPI_CYLINDER* getPartner() {
      return (GalbeRel.Internal.CAPI_CYLINDER*)((Entity)this).getPartner();
    }
    #endregion

    [System.ComponentModel.Description("Axis as double[3] = {axis.x, axis.y, axis.z}")]
    public virtual double[] Axis
    {
        get
        {
            unsafe
            {
                double[] value;
                // Three doubles per the Description, written through the out parameter.
                GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqCylinderAxis(getPartner(), out value);
                if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in Cylinder.get_Axis");
                }
                System.GC.KeepAlive(this);
                return value;
            }
        }
    }

    [System.ComponentModel.Description("Origin as double[3] = {orig.x, orig.y, orig.z}")]
    public virtual double[] Origin
    {
        get
        {
            unsafe
            {
                double[] value;
                GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqCylinderOrigin(getPartner(), out value);
                if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in Cylinder.get_Origin");
                }
                // Keeps this wrapper reachable until after the native call, so no finalizer can
                // act on it while its partner pointer is in use.
                System.GC.KeepAlive(this);
                return value;
            }
        }
    }

    [System.ComponentModel.Description("Parameters as double[7] = {orig.x, orig.y, orig.z, axis.x, axis.y, axis.z, rad}")]
    public virtual double[] Params
    {
        get
        {
            unsafe
            {
                double[] value;
                // Per the Description, origin is at indices 0 to 2, axis at 3 to 5 and radius at
                // 6; unlike Cone.Params there is no eighth value.
                GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqCylinderParams(getPartner(), out value);
                if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in Cylinder.get_Params");
                }
                System.GC.KeepAlive(this);
                return value;
            }
        }
    }

    [System.ComponentModel.Description("Radius")]
    public virtual double Radius
    {
        get
        {
            unsafe
            {
                double value;
                // A single double written by the native call and returned unchanged.
                GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqCylinderRadius(getPartner(), out value);
                if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in Cylinder.get_Radius");
                }
                System.GC.KeepAlive(this);
                return value;
            }
        }
    }
  }
} // namespace GalbeRel.Osdm
