/*
 * Wraps a native feature object and exposes its name. The Name getter fetches the string through
 * the feature-typed partner pointer, reports a failed call through Module1.RaiseOsdmError, and
 * keeps the wrapper alive until the call is done.
 */
using System.ComponentModel;

namespace GalbeRel.Osdm {
  [System.ComponentModel.Description("")]
  [System.Runtime.InteropServices.Guid("26876DBD-4256-420c-BF2C-E4F20D731D09")]
  [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDispatch)]
  [System.Runtime.InteropServices.ComVisible(true)]
  public class Feature : Entity, IFeature {
    #region Constructors
    /// <summary>
    /// Registration runs only when Base.RunningInServer() is true at the moment the type is first
    /// used.
    /// </summary>
    static Feature() {
      if (Base.RunningInServer()) {
        init();
      }
    }

    private static unsafe void init() {
      UniqueBase.virtual_ctor create = new UniqueBase.virtual_ctor(Feature.create);
      DesignModel.set_Feature_constructor(OsdmMgr.getInstance().add_object_vctor(create));
    }

    private static unsafe UniqueBase create(GalbeRel.Internal.CAPI_UNIQUE_BASE* partner) {
      return (UniqueBase)new Feature((GalbeRel.Internal.CAPI_FEATURE*)partner);
    }

    private protected unsafe Feature(GalbeRel.Internal.CAPI_FEATURE* partner)
      :base((GalbeRel.Internal.CAPI_ENTITY*)partner){
    }

    /// <summary>
    /// Internal, so other code in the assembly can reach the feature pointer; casting to Base picks
    /// that class's getPartner rather than this hiding one, which avoids self-recursion.
    /// </summary>
    internal unsafe new GalbeRel.Internal.CAPI_FEATURE* getPartner() {
      return (GalbeRel.Internal.CAPI_FEATURE*)((Base)this).getPartner();
    }
    #endregion
    #region Methods
    [EditorBrowsable(EditorBrowsableState.Never)]
    public virtual void reserved1(string reserved) {
    }
    #endregion

    [Description("Inquire the name assigned to a feature. Null if no name is assigned.")]
    public virtual string Name
    {
        get
        {
            unsafe
            {
                string value;
                // Per the Description, value comes back null when no name is assigned, so callers
                // must allow for null.
                GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqFeatureName(getPartner(), out value);
                if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in Feature.get_Name");
                }
                System.GC.KeepAlive(this);
                return value;
            }
        }
    }
  }
} // namespace GalbeRel.Osdm
