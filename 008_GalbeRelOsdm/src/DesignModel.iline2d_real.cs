/*
 * Reads a native 2D line in two forms. Direction, Origin and Params return three-component data,
 * while Direction2D, Origin2D and Params2D return only x and y, each from its own Module1 call on
 * the line-typed partner. Every getter hands a non-success result to Module1.RaiseOsdmError, keeps
 * the wrapper alive across the call with GC.KeepAlive, and returns what the call wrote.
 */
namespace GalbeRel.Osdm {
  [System.Runtime.InteropServices.ComVisible(true)]
  [System.Runtime.InteropServices.Guid("30FA2349-9A16-4e48-96BA-A88224720A00")]
  [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDispatch)]
  [System.ComponentModel.Description("Object for 2D lines.")]
  public class Line2D : Curve2D, ILine2D {
    #region Constructors
    /// <summary>
    /// Registration happens at most once, on first use of Line2D, and only inside the server.
    /// </summary>
    static Line2D() {
      if (Base.RunningInServer()) {
        init();
      }
    }

    private static unsafe void init() {
      UniqueBase.virtual_ctor create = new UniqueBase.virtual_ctor(Line2D.create);
      DesignModel.set_Line2D_constructor(OsdmMgr.getInstance().add_object_vctor(create));
    }

    /// <summary>
    /// The unchecked cast requires a 2D-line partner.
    /// </summary>
    private static unsafe UniqueBase create(GalbeRel.Internal.CAPI_UNIQUE_BASE* partner) {
      return (UniqueBase)new Line2D((GalbeRel.Internal.CAPI_LINE_2D*)partner);
    }

    private protected unsafe Line2D(GalbeRel.Internal.CAPI_LINE_2D* partner)
      :base((GalbeRel.Internal.CAPI_CURVE_2D*)partner){
    }

    /// <summary>
    /// Casting to Entity reaches the inherited getPartner and avoids recursing into this hiding
    /// version.
    /// </summary>
    private protected unsafe new GalbeRel.Internal.CAPI_LINE_2D* getPartner() {
      return (GalbeRel.Internal.CAPI_LINE_2D*)((Entity)this).getPartner();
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
                // Three components per the Description, even though the line is two-dimensional;
                // Direction2D gives the x and y pair alone.
                GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqLine2DDirection(getPartner(), out value);
                if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in Line2D.get_Direction");
                }
                System.GC.KeepAlive(this);
                return value;
            }
        }
    }

    [System.ComponentModel.Description("Direction as double[2] = {dir.x, dir.y}")]
    public virtual double[] Direction2D
    {
        get
        {
            unsafe
            {
                double[] value;
                // Two doubles, x and y, from a separate native call.
                GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqLine2DDirection2D(getPartner(), out value);
                if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in Line2D.get_Direction2D");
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
                // Three components; Origin2D returns just x and y.
                GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqLine2DOrigin(getPartner(), out value);
                if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in Line2D.get_Origin");
                }
                System.GC.KeepAlive(this);
                return value;
            }
        }
    }

    [System.ComponentModel.Description("Origin as double[2] = {orig.x, orig.y}")]
    public virtual double[] Origin2D
    {
        get
        {
            unsafe
            {
                double[] value;
                // Two doubles from a native call of their own.
                GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqLine2DOrigin2D(getPartner(), out value);
                if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in Line2D.get_Origin2D");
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
                // Per the Description, origin is at indices 0 to 2 and direction at 3 to 5, so the
                // direction's x sits at index 3.
                GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqLine2DParams(getPartner(), out value);
                if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in Line2D.get_Params");
                }
                System.GC.KeepAlive(this);
                return value;
            }
        }
    }

    [System.ComponentModel.Description("Parameters as doubles[4] = {orig.x, orig.y, dir.x, dir.y}")]
    public virtual double[] Params2D
    {
        get
        {
            unsafe
            {
                double[] value;
                // Per the Description, origin is at indices 0 and 1 and direction at 2 and 3, so
                // origin (1, 2) with direction (1, 0) reads {1, 2, 1, 0}.
                GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqLine2DParams2D(getPartner(), out value);
                if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in Line2D.get_Params2D");
                }
                // Keeps the wrapper reachable until the native call is done, so no finalizer runs
                // on it while the partner pointer is in use.
                System.GC.KeepAlive(this);
                return value;
            }
        }
    }
  }
} // namespace GalbeRel.Osdm
