/*
 * Exposes the geometry of a native trimmed curve segment. Each inquiry calls one Module1 function
 * through the curve-typed pointer from getPartner, passes a non-success result to
 * Module1.RaiseOsdmError with the member's name, and then calls GC.KeepAlive so the wrapper
 * outlives the native call. Evaluate chains two native evaluations into one array, and
 * InqClosestPointOn and IsPointOn share one closest-point call but keep different outputs.
 * InqCurve turns the returned native pointer into a managed Curve through UniqueBase.createObject.
 */
using System.ComponentModel;

namespace GalbeRel.Osdm {
  [System.ComponentModel.Description("Object to access the geometry of an edge.")]
  [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDispatch)]
  [System.Runtime.InteropServices.ComVisible(true)]
  [System.Runtime.InteropServices.Guid("28F6D058-34AF-4129-BDBA-87F8BB477164")]
  public partial class TrimmedCurve : Entity, ITrimmedCurve {
    #region Constructors
    /// <summary>
    /// A static constructor runs once, before the type is first used, so the factory is registered
    /// at most once per application domain, and only if Base.RunningInServer() is true at that
    /// moment.
    /// </summary>
    static TrimmedCurve() {
      if (Base.RunningInServer()) {
        init();
      }
    }

    private static unsafe void init() {
      UniqueBase.virtual_ctor create = new UniqueBase.virtual_ctor(TrimmedCurve.create);
      DesignModel.set_TrimmedCurve_constructor(OsdmMgr.getInstance().add_object_vctor(create));
    }

    /// <summary>
    /// Factory handed out by init; the unchecked pointer cast relies on being given a trimmed-curve
    /// partner.
    /// </summary>
    private static unsafe UniqueBase create(GalbeRel.Internal.CAPI_UNIQUE_BASE* partner) {
      return (UniqueBase)new TrimmedCurve((GalbeRel.Internal.CAPI_TRIMMED_CURVE*)partner);
    }

    private protected unsafe TrimmedCurve(GalbeRel.Internal.CAPI_TRIMMED_CURVE* partner)
      :base((GalbeRel.Internal.CAPI_ENTITY*)partner){
    }

    /// <summary>
    /// Hides the inherited getPartner with a version typed for the trimmed-curve calls below; it
    /// only reinterprets the pointer the base holds.
    /// </summary>
    private protected unsafe new GalbeRel.Internal.CAPI_TRIMMED_CURVE* getPartner() {
      return (GalbeRel.Internal.CAPI_TRIMMED_CURVE*)base.getPartner();
    }
    #endregion
    #region Methods
    /// <summary>
    /// Returns the same object as InqCurve, typed through its interface and hidden from editor
    /// completion.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Description("Interface pointer to the underlying curve")]
    public virtual ICurve InqICurve() { return InqCurve(); }
    #endregion

    [Description("Curve parameters as double[8] = {start.x, start.y, start.z, end.x, end.y, end.z, u_low, u_high}")]
    public virtual double[] InqParameterization()
    {
        unsafe
        {
            double[] value;
            // The native call fills value through the out parameter; per the Description, u_low
            // and u_high sit at indices 6 and 7 and bound the segment's parameter range.
            GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqTrimmedCurveInqParameterization(getPartner(), out value);
            if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
            {
                Module1.RaiseOsdmError(result, "Error in TrimmedCurve.InqParameterization");
            }
            // Keeps this wrapper reachable until the native call has returned, so a finalizer
            // cannot run on it while the raw partner pointer is still in use.
            System.GC.KeepAlive(this);
            return value;
        }
    }

    [Description("Returns the period of the underlying curve when it is periodic, 0.0 otherwise.")]
    public virtual double InqPeriod()
    {
        unsafe
        {
            double value;
            GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqTrimmedCurveInqPeriod(getPartner(), out value);
            if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
            {
                Module1.RaiseOsdmError(result, "Error in TrimmedCurve.InqPeriod");
            }
            System.GC.KeepAlive(this);
            return value;
        }
    }

    [Description("The length of the described curve segment")]
    public virtual double Length
    {
        get
        {
            unsafe
            {
                double value;
                GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqTrimmedCurveLength(getPartner(), out value);
                if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in TrimmedCurve.get_Length");
                }
                System.GC.KeepAlive(this);
                return value;
            }
        }
    }

    [Description("Gets the geometrical type of the underlying curve")]
    public virtual CurveType Type
    {
        get
        {
            unsafe
            {
                CurveType value;
                GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqTrimmedCurveType(getPartner(), out value);
                if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in TrimmedCurve.get_Type");
                }
                System.GC.KeepAlive(this);
                return value;
            }
        }
    }

    [Description("Determines the closest point on this trimmed curve for a given point.")]
    public virtual double[] InqClosestPointOn(double x, double y, double z, out double u)
    {
        unsafe
        {
            double[] point;
            bool on;
            // Same closest-point call as IsPointOn; here the on-curve flag is dropped and the
            // nearest point is returned, with its parameter written to u.
            GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_CurveClosestPoint(getPartner(), x, y, z, out u, out point, out on);
            if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
            {
                Module1.RaiseOsdmError(result, "Error in TrimmedCurve.InqClosestPointOn");
            }
            System.GC.KeepAlive(this);
            return point;
        }
    }

    [Description("Determines whether or not the given point lies on this trimmed curve.")]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual bool IsPointOn(double x, double y, double z, out double u)
    {
        unsafe
        {
            double[] point;
            bool on;
            // Reuses the closest-point query and keeps only its flag, so u is still set to the
            // parameter of the nearest point.
            GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_CurveClosestPoint(getPartner(), x, y, z, out u, out point, out on);
            if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
            {
                Module1.RaiseOsdmError(result, "Error in TrimmedCurve.IsPointOn");
            }
            System.GC.KeepAlive(this);
            return on;
        }
    }

    /// <summary>
    /// The point at the parameter, followed by the first derivative there.
    /// </summary>
    [Description("Evaluates the underlying curve at the specified parameter")]
    public virtual double[] Evaluate(double param)
    {
        unsafe
        {
            double[] point, tangent;
            // Order 0 yields the point. The order-1 call runs only if this one succeeded, and
            // whichever call fails first leaves its result for the single check below.
            GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_CurveEvaluate(getPartner(), param, 0, out point);
            if (result == GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
            {
                result = Module1.CAPI_CurveEvaluate(getPartner(), param, 1, out tangent);
                if (result == GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    // Takes the first three entries of each array, so point {1, 2, 3} and tangent
                    // {0, 1, 0} give {1, 2, 3, 0, 1, 0}; both arrays must hold at least three
                    // values.
                    point = new double[] { point[0], point[1], point[2], tangent[0], tangent[1], tangent[2] };
                }
            }
            if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
            {
                Module1.RaiseOsdmError(result, "Error in TrimmedCurve.Evaluate");
            }
            System.GC.KeepAlive(this);
            return point;
        }
    }


    public virtual unsafe Curve InqCurve()
    {
        System.IntPtr item;
        GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqTrimmedCurveCurve(getPartner(), out item);
        if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
        {
            Module1.RaiseOsdmError(result, "Error in TrimmedCurve.InqCurve");
        }
        System.GC.KeepAlive(this);
        // createObject wraps the native pointer; the as cast yields null if the wrapper it gives
        // back is not a Curve.
        return UniqueBase.createObject((GalbeRel.Internal.CAPI_UNIQUE_BASE*)item) as Curve;
    }

  }
} // namespace GalbeRel.Osdm
