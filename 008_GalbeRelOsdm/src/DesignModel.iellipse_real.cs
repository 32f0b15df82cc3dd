/*
 * Reads the defining data of a native ellipse curve. Every getter follows one pattern: it fetches
 * one value through the ellipse-typed partner pointer with a single Module1 call, routes a
 * non-success result to Module1.RaiseOsdmError with the getter's name, calls GC.KeepAlive so the
 * wrapper outlives the native call, and returns the value. Params gathers center, radii and axes
 * in one array but leaves out the normal.
 */
namespace GalbeRel.Osdm {
  [System.Runtime.InteropServices.ComVisible(true)]
  [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDispatch)]
  [System.ComponentModel.Description("Object for ellipse.")]
  [System.Runtime.InteropServices.Guid("C29347E2-557F-43a2-9EB9-6CAF155BE488")]
  public class Ellipse : Curve, IEllipse {
    #region Constructors
    /// <summary>
    /// Runs once before Ellipse is first used; outside the server this class registers no factory.
    /// </summary>
    static Ellipse() {
      if (Base.RunningInServer()) {
        init();
      }
    }

    private static unsafe void init() {
      UniqueBase.virtual_ctor create = new UniqueBase.virtual_ctor(Ellipse.create);
      DesignModel.set_Ellipse_constructor(OsdmMgr.getInstance().add_object_vctor(create));
    }

    /// <summary>
    /// Called through the registered virtual_ctor delegate; the cast assumes the incoming partner
    /// is an ellipse.
    /// </summary>
    private static unsafe UniqueBase create(GalbeRel.Internal.CAPI_UNIQUE_BASE* partner) {
      return (UniqueBase)new Ellipse((GalbeRel.Internal.CAPI_ELLIPSE*)partner);
    }

    private protected unsafe Ellipse(GalbeRel.Internal.CAPI_ELLIPSE* partner)
      :base((GalbeRel.Internal.CAPI_CURVE*)partner){
    }

    /// <summary>
    /// Goes through Entity's getPartner so this hiding method does not call itself, then narrows
    /// the pointer type.
    /// </summary>
    private protected unsafe new GalbeRel.Internal.CAPI_ELLIPSE* getPartner() {
      return (GalbeRel.Internal.CAPI_ELLIPSE*)((Entity)this).getPartner();
    }
    #endregion

    [System.ComponentModel.Description("Ellipse Center as double[3] = {center.x, center.y, center.z}")]
    public virtual double[] Center
    {
        get
        {
            unsafe
            {
                double[] value;
                // Three doubles for the center, as written by the native call.
                GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqEllipseCenter(getPartner(), out value);
                if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in Ellipse.get_Center");
                }
                System.GC.KeepAlive(this);
                return value;
            }
        }
    }

    [System.ComponentModel.Description("Major axis as double[3] = {majorAxis.x, majorAxis.y, majorAxis.z}")]
    public virtual double[] MajorAxis
    {
        get
        {
            unsafe
            {
                double[] value;
                // Direction of the major axis as three doubles; the matching length is read
                // separately from MajorRadius.
                GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqEllipseMajorAxis(getPartner(), out value);
                if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in Ellipse.get_MajorAxis");
                }
                System.GC.KeepAlive(this);
                return value;
            }
        }
    }

    [System.ComponentModel.Description("Major radius as double")]
    public virtual double MajorRadius
    {
        get
        {
            unsafe
            {
                double value;
                // A scalar length, returned exactly as the native call wrote it.
                GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqEllipseMajorRadius(getPartner(), out value);
                if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in Ellipse.get_MajorRadius");
                }
                System.GC.KeepAlive(this);
                return value;
            }
        }
    }

    [System.ComponentModel.Description("Minor axis as double[3] = {minorAxis.x, minorAxis.y, minorAxis.z}")]
    public virtual double[] MinorAxis
    {
        get
        {
            unsafe
            {
                double[] value;
                // Direction of the minor axis; its length comes from MinorRadius.
                GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqEllipseMinorAxis(getPartner(), out value);
                if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in Ellipse.get_MinorAxis");
                }
                System.GC.KeepAlive(this);
                return value;
            }
        }
    }

    [System.ComponentModel.Description("Minor radius as double")]
    public virtual double MinorRadius
    {
        get
        {
            unsafe
            {
                double value;
                // Scalar minor radius, returned unchanged.
                GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqEllipseMinorRadius(getPartner(), out value);
                if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in Ellipse.get_MinorRadius");
                }
                System.GC.KeepAlive(this);
                return value;
            }
        }
    }

    [System.ComponentModel.Description("Normal as double[3] = {norm.x, norm.y, norm.z}")]
    public virtual double[] Normal
    {
        get
        {
            unsafe
            {
                double[] value;
                // The normal is available only from this getter, because Params does not include
                // it.
                GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqEllipseNormal(getPartner(), out value);
                if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in Ellipse.get_Normal");
                }
                System.GC.KeepAlive(this);
                return value;
            }
        }
    }

    [System.ComponentModel.Description("Ellipse params as double[11] = {center.x, center.y, center.z, majorRad, majorAxis.x, majorAxis.y, majorAxis.z, minorRad, minorAxis.x, minorAxis.y, minorAxis.z }")]
    public virtual double[] Params
    {
        get
        {
            unsafe
            {
                double[] value;
                // Per the Description each radius comes before its axis: index 3 is the major
                // radius with the major axis at 4 to 6, and index 7 is the minor radius with the
                // minor axis at 8 to 10.
                GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqEllipseParams(getPartner(), out value);
                if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in Ellipse.get_Params");
                }
                // Keeps the wrapper reachable up to here so a finalizer cannot run on it during
                // the native call.
                System.GC.KeepAlive(this);
                return value;
            }
        }
    }
  }
} // namespace GalbeRel.Osdm
