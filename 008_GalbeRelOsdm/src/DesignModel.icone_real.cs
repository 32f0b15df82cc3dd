/*
 * Reads the geometry of a native conical surface. Each getter asks Module1 for one quantity
 * through the cone-typed partner pointer, reports a non-success result through
 * Module1.RaiseOsdmError, calls GC.KeepAlive so the wrapper stays alive across the native call,
 * and returns what the call wrote. Params bundles origin, axis, radius and half angle into one
 * array, so a caller needing several of them can make one native call instead of four.
 */
namespace GalbeRel.Osdm {
  [System.ComponentModel.Description("Object for conical surfaces.")]
  [System.Runtime.InteropServices.Guid("B86B6275-FB19-406e-A85E-7E526811DBED")]
  [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDispatch)]
  [System.Runtime.InteropServices.ComVisible(true)]
  public class Cone : Surface, ICone {
    #region Constructors
    /// <summary>
    /// Registers the factory only when Base.RunningInServer() is true on first use of Cone;
    /// otherwise this class registers nothing.
    /// </summary>
    static Cone() {
      if (Base.RunningInServer()) {
        init();
      }
    }

    private static unsafe void init() {
      UniqueBase.virtual_ctor create = new UniqueBase.virtual_ctor(Cone.create);
      DesignModel.set_Cone_constructor(OsdmMgr.getInstance().add_object_vctor(create));
    }

    private static unsafe UniqueBase create(GalbeRel.Internal.CAPI_UNIQUE_BASE* partner) {
      return (UniqueBase)new Cone((GalbeRel.Internal.CAPI_CONE*)partner);
    }

    private protected unsafe Cone(GalbeRel.Internal.CAPI_CONE* partner)
      :base((GalbeRel.Internal.CAPI_SURFACE*)partner){
    }

    /// <summary>
    /// Going through Entity picks that class's getPartner rather than this hiding version, so the
    /// call does not recurse; the result is then reinterpreted as a cone pointer.
    /// </summary>
    private protected unsafe new GalbeRel.Internal.CAPI_CONE* getPartner() {
      return (GalbeRel.Internal.CAPI_CONE*)((Entity)this).getPartner();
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
                // Three doubles per the Description, taken straight from the native call's out
                // parameter.
                GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqConeAxis(getPartner(), out value);
                if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in Cone.get_Axis");
                }
                System.GC.KeepAlive(this);
                return value;
            }
        }
    }

    [System.ComponentModel.Description("Half angle")]
    public virtual double HalfAngle
    {
        get
        {
            unsafe
            {
                double value;
                // No unit conversion happens here: whatever the native call writes is returned
                // unchanged.
                GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqConeHalfAngle(getPartner(), out value);
                if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in Cone.get_HalfAngle");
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
                GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqConeOrigin(getPartner(), out value);
                if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in Cone.get_Origin");
                }
                System.GC.KeepAlive(this);
                return value;
            }
        }
    }

    [System.ComponentModel.Description("Parameters as double[8] = {orig.x, orig.y, orig.z, axis.x, axis.y, axis.z, rad, half_angle}")]
    public virtual double[] Params
    {
        get
        {
            unsafe
            {
                double[] value;
                // Per the Description the layout is origin at indices 0 to 2, axis at 3 to 5,
                // radius at 6 and half angle at 7. This covers what Origin, Axis, Radius and
                // HalfAngle each fetch with a call of their own.
                GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqConeParams(getPartner(), out value);
                if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in Cone.get_Params");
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
                // Returned as written by the native call; a failed call is reported before the
                // value is returned.
                GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqConeRadius(getPartner(), out value);
                if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in Cone.get_Radius");
                }
                System.GC.KeepAlive(this);
                return value;
            }
        }
    }
  }
} // namespace GalbeRel.Osdm
