/*
 * Wraps a native spun B-spline surface and adds nothing beyond Surface. It only registers a
 * factory, so that UniqueBase.createObject can turn a CAPI_SPUN_BSPLINE_SF pointer into this type.
 */
namespace GalbeRel.Osdm
{
  using System;
  using System.Runtime.InteropServices;
  using System.ComponentModel;
  
  using GalbeRel.Internal;


  /// <summary>
  /// Object for SpunBSpline surfaces.
  /// </summary>
  [Guid("A1C9C40F-9046-4fb2-A24B-2CA2262AB83B")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  [Description("Object for SpunBSpline surfaces.")]
  public class SpunBSplineSurface : Surface, ISpunBSplineSurface
  {

    /// <summary>
    /// Registration happens once per type, and only when RunningInServer() is true.
    /// </summary>
    static SpunBSplineSurface()
    {
      if (RunningInServer())
        init();
    }

    private static unsafe void init()
    {
      UniqueBase.virtual_ctor ctor = new UniqueBase.virtual_ctor(create);
      cdecl.add_object_vtor_in_type_store(OsdmMgr.getInstance().add_object_vctor(ctor), "SpunBSplineSurface");
    }

    private static unsafe UniqueBase create(CAPI_UNIQUE_BASE* partner)
    { return new SpunBSplineSurface((CAPI_SPUN_BSPLINE_SF*)partner); }


    #region FWD ctor
    private protected unsafe SpunBSplineSurface(CAPI_SPUN_BSPLINE_SF* partner) : base((CAPI_SURFACE*)partner) { }

    /// <summary>
    /// The Entity cast binds to Entity's getPartner rather than this hiding method, which avoids
    /// self-recursion.
    /// </summary>
    private protected unsafe new CAPI_SPUN_BSPLINE_SF* getPartner() { return (CAPI_SPUN_BSPLINE_SF*)((Entity)this).getPartner(); }

    #endregion

  }
}
