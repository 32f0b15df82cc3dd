/*
 * Wraps a native 2D face loop. Type2D reads the loop's kind, and InqPlanarProfile fetches the
 * profile as a native pointer and turns it into a managed PlanarProfile through
 * UniqueBase.createObject. InqIPlanarProfile returns that same result typed as IPlanarProfile.
 * Failed native calls go to Module1.RaiseOsdmError, and GC.KeepAlive keeps the wrapper alive
 * across each call.
 */
using System.ComponentModel;

namespace GalbeRel.Osdm {
  [System.Runtime.InteropServices.Guid("2CFB49F3-E268-41dc-927F-038BFE687F91")]
  [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDispatch)]
  [System.ComponentModel.Description("Base object for a 2D face loop.")]
  [System.Runtime.InteropServices.ComVisible(true)]
  public partial class Loop2D : Loop, ILoop2D {
    #region Constructors
    /// <summary>
    /// Registers the factory once, on first use, and only when running in the server.
    /// </summary>
    static Loop2D() {
      if (Base.RunningInServer()) {
        init();
      }
    }

    private static unsafe void init() {
      UniqueBase.virtual_ctor create = new UniqueBase.virtual_ctor(Loop2D.create);
      DesignModel.set_Loop2D_constructor(OsdmMgr.getInstance().add_object_vctor(create));
    }

    private static unsafe UniqueBase create(GalbeRel.Internal.CAPI_UNIQUE_BASE* partner) {
      return (UniqueBase)new Loop2D((GalbeRel.Internal.CAPI_LOOP_2D*)partner);
    }

    private protected unsafe Loop2D(GalbeRel.Internal.CAPI_LOOP_2D* partner)
      :base((GalbeRel.Internal.CAPI_LOOP*)partner){
    }

    /// <summary>
    /// Uses base.getPartner and only changes the pointer's static type to a 2D loop.
    /// </summary>
    private protected unsafe new GalbeRel.Internal.CAPI_LOOP_2D* getPartner() {
      return (GalbeRel.Internal.CAPI_LOOP_2D*)base.getPartner();
    }
    #endregion
    #region Methods
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Description("Interface pointer to the owning planar profile of the 2D loop")]
    public virtual IPlanarProfile InqIPlanarProfile() { return InqPlanarProfile(); }
    #endregion

    [Description("Gets the type of 2D loop")]
    public virtual Loop2DType Type2D
    {
        get
        {
            unsafe
            {
                Loop2DType value;
                // The native call writes the Loop2DType directly; no conversion happens here.
                GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqLoop2DType2D(getPartner(), out value);
                if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in Loop2D.get_Type2D");
                }
                System.GC.KeepAlive(this);
                return value;
            }
        }
    }

    public virtual unsafe PlanarProfile InqPlanarProfile()
    {
        System.IntPtr item;
        // The profile arrives as a raw IntPtr and is wrapped only after the error check and
        // KeepAlive.
        GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqLoop2DPlanarProfile(getPartner(), out item);
        if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
        {
            Module1.RaiseOsdmError(result, "Error in Loop2D.InqPlanarProfile");
        }
        System.GC.KeepAlive(this);
        // The as cast gives null if createObject returns something that is not a PlanarProfile.
        return UniqueBase.createObject((GalbeRel.Internal.CAPI_UNIQUE_BASE*)item) as PlanarProfile;
    }

  }
} // namespace GalbeRel.Osdm
