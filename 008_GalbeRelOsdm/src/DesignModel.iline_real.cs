/*
 * Reads the origin and direction of a native 3D line, either separately or together. Each getter
 * makes one Module1 call on the line-typed partner pointer, reports a failure through
 * Module1.RaiseOsdmError, keeps the wrapper alive with GC.KeepAlive, and returns the three or six
 * doubles the call wrote.
 */
namespace GalbeRel.Osdm {
  [System.Runtime.InteropServices.Guid("05C41E1D-367F-4787-846D-FE9827058140")]
  [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDispatch)]
  [System.Runtime.InteropServices.ComVisible(true)]
  [System.ComponentModel.Description("Object for lines.")]
  public class Line : Curve, ILine {
    #region Constructors
    /// <summary>
    /// Runs once, at type initialization; the factory is registered only when running in the
    /// server.
    /// </summary>
    static Line() {
      if (Base.RunningInServer()) {
        init();
      }
    }

    private static unsafe void init() {
      UniqueBase.virtual_ctor create = new UniqueBase.virtual_ctor(Line.create);
      DesignModel.set_Line_constructor(OsdmMgr.getInstance().add_object_vctor(create));
    }

    /// <summary>
    /// The pointer cast is not checked, so only line partners may reach this factory.
    /// </summary>
    private static unsafe UniqueBase create(GalbeRel.Internal.CAPI_UNIQUE_BASE* partner) {
      return (UniqueBase)new Line((GalbeRel.Internal.CAPI_LINE*)partner);
    }

    private protected unsafe Line(GalbeRel.Internal.CAPI_LINE* partner)
      :base((GalbeRel.Internal.CAPI_CURVE*)partner){
    }

    /// <summary>
    /// Uses Entity's getPartner so that this hiding method does not recurse into itself.
    /// </summary>
    private protected unsafe new GalbeRel.Internal.CAPI_LINE* getPartner() {
      return (GalbeRel.Internal.CAPI_LINE*)((Entity)this).getPartner();
    }
    #endregion

    [System.ComponentModel.Description("Direction as double[3] = {dir.x, dir.y, dir.z}")]
    public virtual double[] Direction
    {
        get
        {
            unsafe
            {
                double[] value;
                // Three doubles, x, y and z, as written by the native call.
                GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqLineDirection(getPartner(), out value);
                if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in Line.get_Direction");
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
                // Three doubles written by the native call; Params also carries them at indices 0
                // to 2.
                GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqLineOrigin(getPartner(), out value);
                if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in Line.get_Origin");
                }
                System.GC.KeepAlive(this);
                return value;
            }
        }
    }

    [System.ComponentModel.Description("Parameters as doubles[6] = {orig.x, orig.y, orig.z, dir.x, dir.y, dir.z}")]
    public virtual double[] Params
    {
        get
        {
            unsafe
            {
                double[] value;
                // Per the Description, origin comes first and direction second, so origin (0, 0,
                // 5) with direction (1, 0, 0) reads {0, 0, 5, 1, 0, 0}.
                GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqLineParams(getPartner(), out value);
                if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in Line.get_Params");
                }
                System.GC.KeepAlive(this);
                return value;
            }
        }
    }
  }
} // namespace GalbeRel.Osdm
