/*
 * Wraps a native sheet metal stamp feature and adds two reads to SheetMetalFeature: a reference
 * angle and a reference point. Both query the native layer through the partner pointer, pass a
 * failure to Module1.RaiseOsdmError, and call GC.KeepAlive before returning. The static
 * constructor registers the factory that UniqueBase.createObject uses to build this type.
 */
namespace GalbeRel.Osdm
{
  using System;
  using System.Runtime.InteropServices;
  using System.ComponentModel;
  
  using GalbeRel.Internal;


  [Guid("2366e204-95a9-458c-b3b0-a8d1590d44b7")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  [Description("")]
  public class SheetMetalStampFeature : SheetMetalFeature, ISheetMetalStampFeature
  {

    /// <summary>
    /// Registration under "SheetMetalStampFeature" happens once per type, and only when
    /// RunningInServer() is true.
    /// </summary>
    static SheetMetalStampFeature()
    {
      if (RunningInServer())
        init();
    }

    private static unsafe void init()
    {
      UniqueBase.virtual_ctor ctor = new UniqueBase.virtual_ctor(create);
      cdecl.add_object_vtor_in_type_store(OsdmMgr.getInstance().add_object_vctor(ctor), "SheetMetalStampFeature");
    }

    private static unsafe UniqueBase create(CAPI_UNIQUE_BASE* partner)
    { return new SheetMetalStampFeature((CAPI_SHEET_METAL_STAMP_FEATURE*)partner); }


    #region FWD ctor
    /// <summary>
    /// Upcasts to CAPI_SHEET_METAL_FEATURE* for the SheetMetalFeature base.
    /// </summary>
    private protected unsafe SheetMetalStampFeature(CAPI_SHEET_METAL_STAMP_FEATURE* partner) : base((CAPI_SHEET_METAL_FEATURE*)partner) { }

    /// <summary>
    /// The Base cast skips the hiding getPartner methods in this class and in SheetMetalFeature,
    /// and the pointer is reinterpreted as the stamp type.
    /// </summary>
    private protected unsafe new CAPI_SHEET_METAL_STAMP_FEATURE* getPartner() { return (CAPI_SHEET_METAL_STAMP_FEATURE*)((Base)this).getPartner(); }

    #endregion


    /// <summary>
    /// The angle is returned as the native layer reports it; no unit conversion happens here.
    /// </summary>
    [Description("Inquire the reference angle of this sheet metal stamp feature.")]
    public virtual double InqReferenceAngle()
    {
        unsafe
        {
            double value;
            GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqSheetMetalStampFeatureInqReferenceAngle(getPartner(), out value);
            if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
            {
                Module1.RaiseOsdmError(result, "Error in SheetMetalStampFeature.InqReferenceAngle");
            }
            System.GC.KeepAlive(this);
            return value;
        }
    }

    /// <summary>
    /// The point array is returned as the native layer filled it; its length is not checked here.
    /// </summary>
    [Description("Inquire the reference point of the sheet metal stamp feature.")]
    public virtual double[] InqReferencePoint()
    {
        unsafe
        {
            double[] value;
            GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqSheetMetalStampFeatureInqReferencePoint(getPartner(), out value);
            if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
            {
                Module1.RaiseOsdmError(result, "Error in SheetMetalStampFeature.InqReferencePoint");
            }
            System.GC.KeepAlive(this);
            return value;
        }
    }
  }
}
