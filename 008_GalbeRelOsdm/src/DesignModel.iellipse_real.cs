namespace GalbeRel.Osdm {
  [System.Runtime.InteropServices.ComVisible(true)]
  [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDispatch)]
  [System.ComponentModel.Description("Object for ellipse.")]
  [System.Runtime.InteropServices.Guid("C29347E2-557F-43a2-9EB9-6CAF155BE488")]
  public class Ellipse : Curve, IEllipse {
    #region Constructors
    /// <summary>
    /// Registers the Ellipse factory only inside the server process.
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
    /// The base pointer is cast unchecked to the ellipse type.
    /// </summary>
    private static unsafe UniqueBase create(GalbeRel.Internal.CAPI_UNIQUE_BASE* partner) {
      return (UniqueBase)new Ellipse((GalbeRel.Internal.CAPI_ELLIPSE*)partner);
    }

    private protected unsafe Ellipse(GalbeRel.Internal.CAPI_ELLIPSE* partner)
      :base((GalbeRel.Internal.CAPI_CURVE*)partner){
    }

    /// <summary>
    /// Uses the Entity accessor directly, bypassing Curve's hiding member, then reinterprets the
    /// pointer.
    /// </summary>
    private protected unsafe new GalbeRel.Internal.CAPI_ELLIPSE* getPartner() {
      return (GalbeRel.Internal.CAPI_ELLIPSE*)((Entity)this).getPartner();
    }
    #endregion
  }
} // namespace GalbeRel.Osdm
