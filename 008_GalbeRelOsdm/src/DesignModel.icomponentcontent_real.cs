/*
 * Wraps a native component-content object as a COM-visible managed entity and adds nothing beyond
 * the constructor machinery. The static constructor registers the create factory when running in
 * the server, and getPartner reinterprets the inherited pointer for component content.
 */
namespace GalbeRel.Osdm {
  [System.Runtime.InteropServices.Guid("11833D5E-44B2-41ea-A20B-3313A4574B29")]
  [System.Runtime.InteropServices.ComVisible(true)]
  [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDispatch)]
  [System.ComponentModel.Description("Portion of a component that is shared amongst all instances of that component.")]
  public class ComponentContent : Entity, IComponentContent {
    #region Constructors
    static ComponentContent() {
      if (Base.RunningInServer()) {
        init();
      }
    }

    private static unsafe void init() {
      UniqueBase.virtual_ctor create = new UniqueBase.virtual_ctor(ComponentContent.create);
      // Whatever OsdmMgr's add_object_vctor returns for this delegate is what
      // DesignModel.set_ComponentContent_constructor receives.
      DesignModel.set_ComponentContent_constructor(OsdmMgr.getInstance().add_object_vctor(create));
    }

    private static unsafe UniqueBase create(GalbeRel.Internal.CAPI_UNIQUE_BASE* partner) {
      return (UniqueBase)new ComponentContent((GalbeRel.Internal.CAPI_COMPONENT_CONTENT*)partner);
    }

    private protected unsafe ComponentContent(GalbeRel.Internal.CAPI_COMPONENT_CONTENT* partner)
      :base((GalbeRel.Internal.CAPI_ENTITY*)partner){
    }
    #endregion
    #region Partner methodes
    /// <summary>
    /// Uses base.getPartner and only changes the pointer's static type.
    /// </summary>
    private protected unsafe new GalbeRel.Internal.CAPI_COMPONENT_CONTENT* getPartner() {
      return (GalbeRel.Internal.CAPI_COMPONENT_CONTENT*)base.getPartner();
    }
    #endregion
    #region Methods
    #endregion
    #region Attributes
    #endregion
  }
} // namespace GalbeRel.Osdm
