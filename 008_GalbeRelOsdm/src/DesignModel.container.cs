/*
 * Wraps a native container object in a COM-visible managed Container. When running in the server,
 * the static constructor hands a delegate to create over to OsdmMgr's add_object_vctor and passes
 * the return value to DesignModel.set_Container_constructor; getPartner returns the inherited
 * pointer typed as a container.
 */
namespace GalbeRel.Osdm {
  [System.Runtime.InteropServices.ComVisible(true)]
  [System.ComponentModel.Description("A component holding a number of other components.")]
  [System.Runtime.InteropServices.Guid("734FA7EA-C871-459e-8429-CA86785C2071")]
  [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDispatch)]
  public class Container : Assembly, IContainer {
    #region Constructors
    static Container() {
      if (Base.RunningInServer()) {
        init();
      }
    }

    private static unsafe void init() {
      UniqueBase.virtual_ctor create = new UniqueBase.virtual_ctor(Container.create);
      DesignModel.set_Container_constructor(OsdmMgr.getInstance().add_object_vctor(create));
    }

    /// <summary>
    /// Reached through the registered delegate; the pointer cast checks nothing, so the caller must
    /// pass a pointer that really is a container.
    /// </summary>
    private static unsafe UniqueBase create(GalbeRel.Internal.CAPI_UNIQUE_BASE* partner) {
      return (UniqueBase)new Container((GalbeRel.Internal.CAPI_CONTAINER*)partner);
    }

    private protected unsafe Container(GalbeRel.Internal.CAPI_CONTAINER* partner)
      :base((GalbeRel.Internal.CAPI_ASSEMBLY*)partner){
    }

    private protected unsafe new GalbeRel.Internal.CAPI_CONTAINER* getPartner() {
      return (GalbeRel.Internal.CAPI_CONTAINER*)base.getPartner();
    }
    #endregion
  }
} // namespace GalbeRel.Osdm
