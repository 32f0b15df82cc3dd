/*
 * Wraps a native procedural curve and adds nothing beyond Curve. Its only work is registering a
 * factory, so that UniqueBase.createObject can turn a CAPI_PROCEDURAL_CV pointer into a
 * ProceduralCurve.
 */
namespace GalbeRel.Osdm
{
  using System;
  using System.Runtime.InteropServices;
  using System.ComponentModel;
  
  using GalbeRel.Internal;


  /// <summary>
  /// Object for procedural curves.
  /// </summary>
  [Guid("43158CE3-037A-4b83-897E-FED4BBA74D27")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  [Description("Object for procedural curves.")]
  public class ProceduralCurve : Curve, IProceduralCurve
  {

    /// <summary>
    /// Registration happens once per type, and only when RunningInServer() is true.
    /// </summary>
    static ProceduralCurve()
    {
      if (RunningInServer())
        init();
    }

    private static unsafe void init()
    {
      UniqueBase.virtual_ctor ctor = new UniqueBase.virtual_ctor(create);
      cdecl.add_object_vtor_in_type_store(OsdmMgr.getInstance().add_object_vctor(ctor), "ProceduralCurve");
    }

    private static unsafe UniqueBase create(CAPI_UNIQUE_BASE* partner)
    { return new ProceduralCurve((CAPI_PROCEDURAL_CV*)partner); }


    #region FWD ctor
    private protected unsafe ProceduralCurve(CAPI_PROCEDURAL_CV* partner) : base((CAPI_CURVE*)partner) { }

    /// <summary>
    /// The Entity cast binds to Entity's getPartner rather than this hiding method, which avoids
    /// self-recursion.
    /// </summary>
    private protected unsafe new CAPI_PROCEDURAL_CV* getPartner() { return (CAPI_PROCEDURAL_CV*)((Entity)this).getPartner(); }

    #endregion

  }
}
