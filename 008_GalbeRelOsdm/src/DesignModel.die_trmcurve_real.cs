using System.ComponentModel;

namespace GalbeRel.Osdm {
  [System.ComponentModel.Description("Object to access the geometry of an edge.")]
  [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDispatch)]
  [System.Runtime.InteropServices.ComVisible(true)]
  [System.Runtime.InteropServices.Guid("28F6D058-34AF-4129-BDBA-87F8BB477164")]
  public partial class TrimmedCurve : Entity, ITrimmedCurve {
    #region Constructors
    /// <summary>
    /// Registers the TrimmedCurve factory only inside the server process.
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
    /// The base pointer is cast unchecked to the trimmed-curve type.
    /// </summary>
    private static unsafe UniqueBase create(GalbeRel.Internal.CAPI_UNIQUE_BASE* partner) {
      return (UniqueBase)new TrimmedCurve((GalbeRel.Internal.CAPI_TRIMMED_CURVE*)partner);
    }

    private protected unsafe TrimmedCurve(GalbeRel.Internal.CAPI_TRIMMED_CURVE* partner)
      :base((GalbeRel.Internal.CAPI_ENTITY*)partner){
    }

    private protected unsafe new GalbeRel.Internal.CAPI_TRIMMED_CURVE* getPartner() {
      return (GalbeRel.Internal.CAPI_TRIMMED_CURVE*)base.getPartner();
    }
    #endregion
    #region Methods
    /// <summary>
    /// Interface-typed forwarder for COM clients; it returns the same object InqCurve yields.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Description("Interface pointer to the underlying curve")]
    public virtual ICurve InqICurve() { return InqCurve(); }
    #endregion
  }
} // namespace GalbeRel.Osdm
