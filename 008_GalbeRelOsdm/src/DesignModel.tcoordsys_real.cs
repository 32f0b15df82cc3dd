/*
 * Defines the COM-visible wrapper for a native coordinate-system component and a typed array of
 * such wrappers. CoordinateSystem registers its create factory from the static constructor when
 * running in the server and narrows its partner pointer. CoordinateSystemArray narrows the base
 * Array's elements to CoordinateSystem and exposes them as object, ICoordinateSystem and typed
 * views.
 */
using System.ComponentModel;

namespace GalbeRel.Osdm {
  [System.Runtime.InteropServices.ComVisible(true)]
  [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDispatch)]
  [System.ComponentModel.Description("Base object for coordinate system structure.")]
  [System.Runtime.InteropServices.Guid("39B7A81F-94C2-4150-B0FE-9B8CBC1E1475")]
  public class CoordinateSystem : Component, ICoordinateSystem {
    #region Constructors
    /// <summary>
    /// The static constructor runs once before first use and registers the factory only inside the
    /// server.
    /// </summary>
    static CoordinateSystem() {
      if (Base.RunningInServer()) {
        init();
      }
    }

    private static unsafe void init() {
      UniqueBase.virtual_ctor create = new UniqueBase.virtual_ctor(CoordinateSystem.create);
      DesignModel.set_CoordinateSystem_constructor(OsdmMgr.getInstance().add_object_vctor(create));
    }

    /// <summary>
    /// Unchecked pointer cast; the partner must really be a coordinate system.
    /// </summary>
    private static unsafe UniqueBase create(GalbeRel.Internal.CAPI_UNIQUE_BASE* partner) {
      return (UniqueBase)new CoordinateSystem((GalbeRel.Internal.CAPI_COORD_SYS*)partner);
    }

    private protected unsafe CoordinateSystem(GalbeRel.Internal.CAPI_COORD_SYS* partner)
      :base((GalbeRel.Internal.CAPI_COMPONENT*)partner){
    }
    #endregion
    #region Partner methodes
    private protected unsafe new GalbeRel.Internal.CAPI_COORD_SYS* getPartner() {
      return (GalbeRel.Internal.CAPI_COORD_SYS*)base.getPartner();
    }
    #endregion
    #region Methods
    #endregion
    #region Attributes
    #endregion
  }

  /// <summary>
  /// ClassInterfaceType.None means COM clients see this array only through the interfaces it
  /// implements.
  /// </summary>
  [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
  [System.Runtime.InteropServices.ComVisible(true)]
  [System.Runtime.InteropServices.Guid("761E34FE-6FE7-445a-B8D8-63BEB878A23A")]
  public class CoordinateSystemArray : Array, ICoordinateSystemArray {
    internal CoordinateSystemArray(CoordinateSystem[] Obj):base(Obj){
    }
    #region Enumerating
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override System.Collections.IEnumerator GetEnumerator() {
      return new BaseEnumerator((Array)this);
    }

    #endregion
    #region Properties
    public override int Count {
      get { return base.Count; }
    }

    #endregion
    #region Methods
    [EditorBrowsable(EditorBrowsableState.Never)]
    public virtual object Elem(int index) {
      return (object)this[index];
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public virtual ICoordinateSystem GetItem(int index) {
      return (ICoordinateSystem)this[index];
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public virtual ICoordinateSystem[] GetItems() {
      // Null unless the stored array's runtime type converts to ICoordinateSystem[]; a non-null
      // result is that same array, not a copy.
      return (object)this._Objects as ICoordinateSystem[];
    }

    #endregion
    #region Attributes
    public new CoordinateSystem this[int index] {
      get { 
        // An element that is not a CoordinateSystem comes back as null, and Elem and GetItem
        // inherit this.
        return (object)base[index] as CoordinateSystem; 
      }
    }

    public new CoordinateSystem[] Items {
      get { return (object)_Objects as CoordinateSystem[]; }
    }

    #endregion
  }
} // namespace GalbeRel.Osdm
