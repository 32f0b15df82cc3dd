/*
 * Exposes a workplane profile held by the native layer: its resolution, a profile check, and its
 * 2D loops and 2D edges. Each member passes the partner pointer to a Module1 call, reports a
 * failing result through Module1.RaiseOsdmError, and keeps the wrapper alive with GC.KeepAlive
 * until the call is done. List results arrive as raw pointers, which are wrapped one by one by
 * UniqueBase.createObject into Loop2D or Edge2D objects and packed into a Loop2DArray or
 * Edge2DArray. The methods that return interfaces forward to these typed ones.
 */
namespace GalbeRel.Osdm
{
  using System;
  using System.Runtime.InteropServices;
  using System.ComponentModel;
  
  using GalbeRel.Internal;


  /// <summary>
  ///  Class to access the profile of a workplane.
  /// </summary>
  [Guid("9CA25F61-DF58-4f1f-A10C-162DFE276F17")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  [Description("Class to access the profile of a workplane.")]
  public partial class PlanarProfile : Entity, IPlanarProfile
  {

    /// <summary>
    /// Registers the PlanarProfile factory once per type, and only when RunningInServer() is true.
    /// </summary>
    static PlanarProfile()
    {
      if (RunningInServer())
        init();
    }

    private static unsafe void init()
    {
      UniqueBase.virtual_ctor ctor = new UniqueBase.virtual_ctor(create);
      cdecl.add_object_vtor_in_type_store(OsdmMgr.getInstance().add_object_vctor(ctor), "PlanarProfile");
    }

    private static unsafe UniqueBase create(CAPI_UNIQUE_BASE* partner)
    { return new PlanarProfile((CAPI_PLANAR_PROFILE*)partner); }


    #region FWD ctor
    /// <summary>
    /// Upcasts the profile pointer to CAPI_ENTITY* for the Entity base constructor.
    /// </summary>
    private protected unsafe PlanarProfile(CAPI_PLANAR_PROFILE* partner) : base((CAPI_ENTITY*)partner) { }

    /// <summary>
    /// The base.getPartner result is reinterpreted as CAPI_PLANAR_PROFILE* for the profile-specific
    /// native calls.
    /// </summary>
    private protected unsafe new CAPI_PLANAR_PROFILE* getPartner() { return (CAPI_PLANAR_PROFILE*)base.getPartner(); }

    #endregion

    #region Methods
    /// <summary>
    /// Array of 2D loops interfaces.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Description("Array of 2D loops interfaces.")]
    public virtual ILoop2DArray InqILoops2D()
    {
      return InqLoops2D();
    }

    /// <summary>
    /// Array of 2D edges interfaces.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Description("Array of 2D edges interfaces.")]
    public virtual IEdge2DArray InqIEdges2D(GeometryType geo_type)
    {
      // geo_type is passed on unchanged to InqEdges2D and from there to the native edge query.
      return InqEdges2D(geo_type);
    }
    #endregion

    /// <summary>
    /// The returned bool is the native check result. A non-success CAPI result is a separate
    /// failure, which goes to RaiseOsdmError.
    /// </summary>
    [Description("Sorts 'unchecked' edges into loops and then validates the planar profile for 3D usability.")]
    public virtual bool CheckProfile()
    {
        unsafe
        {
            bool value;
            GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqPlanarProfileCheckProfile(getPartner(), out value);
            if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
            {
                Module1.RaiseOsdmError(result, "Error in PlanarProfile.CheckProfile");
            }
            System.GC.KeepAlive(this);
            return value;
        }
    }

    [Description("Inquire the resolution of the planar profile.")]
    public virtual double Resolution
    {
        get
        {
            unsafe
            {
                double value;
                GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqPlanarProfileResolution(getPartner(), out value);
                if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in PlanarProfile.get_Resolution");
                }
                System.GC.KeepAlive(this);
                return value;
            }
        }
    }

    public virtual unsafe Loop2DArray InqLoops2D()
    {
        IntPtr[] items;
        CAPI_RESULT result = Module1.CAPI_InqPlanarProfileLoops2D(getPartner(), out items);
        if (result != CAPI_RESULT.CAPI_SUCCESS)
        {
            Module1.RaiseOsdmError(result, "Error in PlanarProfile.InqLoops2D");
        }
        // The wrapper array has the same length and order as the native pointer list, and an empty
        // list gives an empty Loop2DArray. Any entry that createObject does not turn into a Loop2D
        // is stored as null.
        Loop2D[] wrapped = new Loop2D[items.Length];
        for (int i = 0; i < items.Length; i++)
        {
            wrapped[i] = UniqueBase.createObject((CAPI_UNIQUE_BASE*)items[i]) as Loop2D;
        }
        // KeepAlive comes after the loop, so the profile stays reachable while its returned
        // pointers are being wrapped.
        GC.KeepAlive(this);
        return new Loop2DArray(wrapped);
    }


    [Description("Array of 2D edges.")]
    public virtual unsafe Edge2DArray InqEdges2D(GeometryType geo_type)
    {
      IntPtr[] items;
      // geo_type goes to the native call together with the partner pointer; the managed side
      // applies no filtering of its own.
      CAPI_RESULT result = Module1.CAPI_InqPlanarProfileEdges2D(getPartner(), geo_type, out items);
      if (result != CAPI_RESULT.CAPI_SUCCESS)
      {
        Module1.RaiseOsdmError(result, "Error in PlanarProfile.InqEdges2D");
      }
      // As with the loops, entry i of the Edge2DArray wraps native pointer i, and entries that are
      // not Edge2D become null.
      Edge2D[] wrapped = new Edge2D[items.Length];
      for (int i = 0; i < items.Length; i++)
      {
        wrapped[i] = UniqueBase.createObject((CAPI_UNIQUE_BASE*)items[i]) as Edge2D;
      }
      GC.KeepAlive(this);
      return new Edge2DArray(wrapped);
    }
  }
}
