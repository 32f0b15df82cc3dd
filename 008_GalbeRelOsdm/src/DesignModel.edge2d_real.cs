/*
 * Makes Edge2D a COM-visible managed wrapper for a native 2D edge. Its static constructor
 * registers the create factory when running in the server, and getPartner reinterprets the
 * inherited partner pointer as a 2D edge; the class adds no methods or properties beyond these.
 */
namespace GalbeRel.Osdm {
  [System.Runtime.InteropServices.ComVisible(true)]
  [System.Runtime.InteropServices.Guid("62D5E92E-89E0-4f7d-897B-B77F046E4B8E")]
  [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDispatch)]
  [System.ComponentModel.Description("Base object for an 2D edge.")]
  public class Edge2D : Edge, IEdge2D, ISelectable {
    #region Constructors
    static Edge2D() {
      if (Base.RunningInServer()) {
        init();
      }
    }

    private static unsafe void init() {
      UniqueBase.virtual_ctor create = new UniqueBase.virtual_ctor(Edge2D.create);
      DesignModel.set_Edge2D_constructor(OsdmMgr.getInstance().add_object_vctor(create));
    }

    /// <summary>
    /// Relies on the caller passing a pointer that really is a 2D edge, because the cast performs
    /// no check.
    /// </summary>
    private static unsafe UniqueBase create(GalbeRel.Internal.CAPI_UNIQUE_BASE* partner) {
      return (UniqueBase)new Edge2D((GalbeRel.Internal.CAPI_EDGE_2D*)partner);
    }

    private protected unsafe Edge2D(GalbeRel.Internal.CAPI_EDGE_2D* partner)
      :base((GalbeRel.Internal.CAPI_EDGE*)partner){
    }
    #endregion
    #region Partner methodes
    private protected unsafe new GalbeRel.Internal.CAPI_EDGE_2D* getPartner() {
      return (GalbeRel.Internal.CAPI_EDGE_2D*)base.getPartner();
    }
    #endregion
    #region Methods
    #endregion
    #region Attributes
    #endregion
  }
} // namespace GalbeRel.Osdm
