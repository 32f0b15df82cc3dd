/*
 * Wraps a native swept B-spline surface and adds nothing beyond Surface. It only registers a
 * factory, so that UniqueBase.createObject can turn a CAPI_SWEPT_BSPLINE_SF pointer into this
 * type.
 */
namespace GalbeRel.Osdm
{
  using System;
  using System.Runtime.InteropServices;
  using System.ComponentModel;
  
  using GalbeRel.Internal;


  /// <summary>
  /// Object for SweptBSpline surfaces.
  /// </summary>
  [Guid("24403D71-3293-4302-8D7A-C7AA5ABBA621")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  [Description("Object for SweptBSpline surfaces.")]
  public class SweptBSplineSurface : Surface, ISweptBSplineSurface
  {

    /// <summary>
    /// Registration happens once per type, and only when RunningInServer() is true.
    /// </summary>
    static SweptBSplineSurface()
    {
      if (RunningInServer())
        init();
    }

    private static unsafe void init()
    {
      UniqueBase.virtual_ctor ctor = new UniqueBase.virtual_ctor(create);
      cdecl.add_object_vtor_in_type_store(OsdmMgr.getInstance().add_object_vctor(ctor), "SweptBSplineSurface");
    }

    private static unsafe UniqueBase create(CAPI_UNIQUE_BASE* partner)
    { return new SweptBSplineSurface((CAPI_SWEPT_BSPLINE_SF*)partner); }


    #region FWD ctor
    private protected unsafe SweptBSplineSurface(CAPI_SWEPT_BSPLINE_SF* partner) : base((CAPI_SURFACE*)partner) { }

    /// <summary>
    /// The Entity cast binds to Entity's getPartner rather than this hiding method, which avoids
    /// self-recursion.
    /// </summary>
    private protected unsafe new CAPI_SWEPT_BSPLINE_SF* getPartner() { return (CAPI_SWEPT_BSPLINE_SF*)((Entity)this).getPartner(); }

    #endregion

  }
}
