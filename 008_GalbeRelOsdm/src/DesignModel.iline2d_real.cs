namespace GalbeRel.Osdm {
  [System.Runtime.InteropServices.ComVisible(true)]
  [System.Runtime.InteropServices.Guid("30FA2349-9A16-4e48-96BA-A88224720A00")]
  [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDispatch)]
  [System.ComponentModel.Description("Object for 2D lines.")]
  public class Line2D : Curve2D, ILine2D {
    #region Constructors
    /// <summary>
    /// Registers the Line2D factory only inside the server process.
    /// </summary>
    static Line2D() {
      if (Base.RunningInServer()) {
        init();
      }
    }

    private static unsafe void init() {
      UniqueBase.virtual_ctor create = new UniqueBase.virtual_ctor(Line2D.create);
      DesignModel.set_Line2D_constructor(OsdmMgr.getInstance().add_object_vctor(create));
    }

    /// <summary>
    /// The base pointer is cast unchecked to the 2D line type.
    /// </summary>
    private static unsafe UniqueBase create(GalbeRel.Internal.CAPI_UNIQUE_BASE* partner) {
      return (UniqueBase)new Line2D((GalbeRel.Internal.CAPI_LINE_2D*)partner);
    }

    private protected unsafe Line2D(GalbeRel.Internal.CAPI_LINE_2D* partner)
      :base((GalbeRel.Internal.CAPI_CURVE_2D*)partner){
    }

    /// <summary>
    /// Reinterprets the pointer held by Entity as a 2D line, skipping Curve2D's accessor.
    /// </summary>
    private protected unsafe new GalbeRel.Internal.CAPI_LINE_2D* getPartner() {
      return (GalbeRel.Internal.CAPI_LINE_2D*)((Entity)this).getPartner();
    }
    #endregion
  }
} // namespace GalbeRel.Osdm
