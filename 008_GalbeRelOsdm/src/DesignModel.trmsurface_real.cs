/*
 * Answers geometric queries on a native trimmed surface. Each member makes Module1 calls on the
 * trimmed-surface-typed partner pointer, routes a non-success result to Module1.RaiseOsdmError,
 * and then calls GC.KeepAlive so the wrapper outlives the native work. InqClosestPointOn and
 * IsPointOn share one closest-point call but keep different outputs. Evaluate joins two
 * evaluations into one array, and InqSurface wraps a returned pointer with
 * UniqueBase.createObject.
 */
using System.ComponentModel;

namespace GalbeRel.Osdm {
  [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDispatch)]
  [System.Runtime.InteropServices.ComVisible(true)]
  [System.Runtime.InteropServices.Guid("5FF7D8AD-1E97-4c4b-8953-052ADFB0DB2E")]
  [System.ComponentModel.Description("")]
  public partial class TrimmedSurface : Entity, ITrimmedSurface {
    #region Constructors
    /// <summary>
    /// Runs once before first use; whether the factory is registered depends on
    /// Base.RunningInServer() at that moment.
    /// </summary>
    static TrimmedSurface() {
      if (Base.RunningInServer()) {
        init();
      }
    }

    private static unsafe void init() {
      UniqueBase.virtual_ctor create = new UniqueBase.virtual_ctor(TrimmedSurface.create);
      DesignModel.set_TrimmedSurface_constructor(OsdmMgr.getInstance().add_object_vctor(create));
    }

    /// <summary>
    /// The factory casts without checking, so it must only see trimmed-surface partners.
    /// </summary>
    private static unsafe UniqueBase create(GalbeRel.Internal.CAPI_UNIQUE_BASE* partner) {
      return (UniqueBase)new TrimmedSurface((GalbeRel.Internal.CAPI_TRIMMED_SURFACE*)partner);
    }

    private protected unsafe TrimmedSurface(GalbeRel.Internal.CAPI_TRIMMED_SURFACE* partner)
      :base((GalbeRel.Internal.CAPI_ENTITY*)partner){
    }

    private protected unsafe new GalbeRel.Internal.CAPI_TRIMMED_SURFACE* getPartner() {
      return (GalbeRel.Internal.CAPI_TRIMMED_SURFACE*)base.getPartner();
    }
    #endregion
    #region Methods
    /// <summary>
    /// Same object as InqSurface, returned through the ISurface interface and hidden from editor
    /// completion.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Description("Returns the surface (geometry) referenced by this face.")]
    public virtual ISurface InqISurface() { return InqSurface(); }
    #endregion

    [Description("Returns the parameter box of this trimmed surface.")]
    public virtual double[] InqParamDomain()
    {
        unsafe
        {
            double[] value;
            // The parameter box arrives as an array through the out parameter and is returned as
            // written, with no reordering here.
            GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqTrimmedSurfaceInqParamDomain(getPartner(), out value);
            if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
            {
                Module1.RaiseOsdmError(result, "Error in TrimmedSurface.InqParamDomain");
            }
            System.GC.KeepAlive(this);
            return value;
        }
    }

    [Description("currently unsupported.")]
    public virtual int[] InqParamProperties()
    {
        unsafe
        {
            int[] value;
            GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqTrimmedSurfaceInqParamProperties(getPartner(), out value);
            if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
            {
                Module1.RaiseOsdmError(result, "Error in TrimmedSurface.InqParamProperties");
            }
            System.GC.KeepAlive(this);
            return value;
        }
    }

    [Description("Returns the period in u and v as double[2] of the underlying surface if it is periodic, else 0.0.")]
    public virtual double[] InqPeriod()
    {
        unsafe
        {
            double[] value;
            // Per the Description, index 0 is the u period and index 1 the v period, so a surface
            // periodic only in u gives a nonzero first value and 0.0 second.
            GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqTrimmedSurfaceInqPeriod(getPartner(), out value);
            if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
            {
                Module1.RaiseOsdmError(result, "Error in TrimmedSurface.InqPeriod");
            }
            System.GC.KeepAlive(this);
            return value;
        }
    }

    [Description("Gets the geometrical type of the surface")]
    public virtual SurfaceType Type
    {
        get
        {
            unsafe
            {
                SurfaceType value;
                // The native call writes the SurfaceType value directly.
                GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqTrimmedSurfaceType(getPartner(), out value);
                if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in TrimmedSurface.get_Type");
                }
                System.GC.KeepAlive(this);
                return value;
            }
        }
    }

    [Description("Determines the closest point on this trimmed surface for a given point.")]
    public virtual double[] InqClosestPointOn(double x, double y, double z, out double u, out double v)
    {
        unsafe
        {
            double[] point;
            bool on;
            // Same native closest-point call as IsPointOn; here the point is returned, the
            // on-surface flag is dropped, and the nearest point's parameters are written to u and
            // v.
            GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_SurfaceClosestPoint(getPartner(), x, y, z, out u, out v, out point, out on);
            if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
            {
                Module1.RaiseOsdmError(result, "Error in TrimmedSurface.InqClosestPointOn");
            }
            System.GC.KeepAlive(this);
            return point;
        }
    }

    [Description("Determines whether or not the given point lies on this trimmed surface.")]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual bool IsPointOn(double x, double y, double z, out double u, out double v)
    {
        unsafe
        {
            double[] point;
            bool on;
            // Keeps only the flag from the closest-point query; u and v still receive the
            // parameters of the nearest point.
            GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_SurfaceClosestPoint(getPartner(), x, y, z, out u, out v, out point, out on);
            if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
            {
                Module1.RaiseOsdmError(result, "Error in TrimmedSurface.IsPointOn");
            }
            System.GC.KeepAlive(this);
            return on;
        }
    }

    /// <summary>
    /// The point at (uparam, vparam), followed by its partial derivative numUDeriv times in u and
    /// numVDeriv times in v.
    /// </summary>
    [Description("Evaluates the underlying surface at the specified parameters")]
    public virtual double[] Evaluate(double uparam, double vparam, int numUDeriv, int numVDeriv)
    {
        unsafe
        {
            double[] point, derivative;
            // Orders (0, 0) give the point itself. The derivative call runs only if this one
            // succeeded, and the first failing result reaches the shared check below.
            GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_SurfaceEvaluate(getPartner(), uparam, vparam, 0, 0, out point);
            if (result == GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
            {
                // With numUDeriv 1 and numVDeriv 0 this asks for the first derivative in u; with
                // both 0 it repeats the order of the first call.
                result = Module1.CAPI_SurfaceEvaluate(getPartner(), uparam, vparam, numUDeriv, numVDeriv, out derivative);
                if (result == GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    // Keeps only three entries of each array, so point {0, 0, 1} and derivative
                    // {1, 0, 0} give {0, 0, 1, 1, 0, 0}; both arrays need at least three values.
                    point = new double[] { point[0], point[1], point[2], derivative[0], derivative[1], derivative[2] };
                }
            }
            if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
            {
                Module1.RaiseOsdmError(result, "Error in TrimmedSurface.Evaluate");
            }
            System.GC.KeepAlive(this);
            return point;
        }
    }


    public virtual unsafe Surface InqSurface()
    {
        System.IntPtr item;
        GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqTrimmedSurfaceSurface(getPartner(), out item);
        if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
        {
            Module1.RaiseOsdmError(result, "Error in TrimmedSurface.InqSurface");
        }
        System.GC.KeepAlive(this);
        // createObject wraps the raw pointer; the as cast yields null when the wrapper is not a
        // Surface.
        return UniqueBase.createObject((GalbeRel.Internal.CAPI_UNIQUE_BASE*)item) as Surface;
    }

  }
} // namespace GalbeRel.Osdm
