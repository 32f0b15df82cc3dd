/*
 * Wraps a native sheet metal punch feature and adds two reads to SheetMetalFeature: a reference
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


  [Guid("9f030c94-1a1a-4898-8479-9eb933e3bf75")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  [Description("")]
  public class SheetMetalPunchFeature : SheetMetalFeature, ISheetMetalPunchFeature
  {

    /// <summary>
    /// Registration under "SheetMetalPunchFeature" happens once per type, and only when
    /// RunningInServer() is true.
    /// </summary>
    static SheetMetalPunchFeature()
    {
      if (RunningInServer())
        init();
    }

    private static unsafe void init()
    {
      UniqueBase.virtual_ctor ctor = new UniqueBase.virtual_ctor(create);
      cdecl.add_object_vtor_in_type_store(OsdmMgr.getInstance().add_object_vctor(ctor), "SheetMetalPunchFeature");
    }

    private static unsafe UniqueBase create(CAPI_UNIQUE_BASE* partner)
    { return new SheetMetalPunchFeature((CAPI_SHEET_METAL_PUNCH_FEATURE*)partner); }


    #region FWD ctor
    /// <summary>
    /// Upcasts to CAPI_SHEET_METAL_FEATURE* for the SheetMetalFeature base.
    /// </summary>
    private protected unsafe SheetMetalPunchFeature(CAPI_SHEET_METAL_PUNCH_FEATURE* partner) : base((CAPI_SHEET_METAL_FEATURE*)partner) { }

    /// <summary>
    /// The Base cast skips the hiding getPartner methods in this class and in SheetMetalFeature,
    /// and the pointer is reinterpreted as the punch type.
    /// </summary>
    private protected unsafe new CAPI_SHEET_METAL_PUNCH_FEATURE* getPartner() { return (CAPI_SHEET_METAL_PUNCH_FEATURE*)((Base)this).getPartner(); }

    #endregion


    /// <summary>
    /// The angle is returned as the native layer reports it; no unit conversion happens here.
    /// </summary>
    [Description("Inquire the reference angle of this sheet metal punch feature.")]
    public virtual double InqReferenceAngle()
    {
        unsafe
        {
            double value;
            GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqSheetMetalPunchFeatureInqReferenceAngle(getPartner(), out value);
            if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
            {
                Module1.RaiseOsdmError(result, "Error in SheetMetalPunchFeature.InqReferenceAngle");
            }
            System.GC.KeepAlive(this);
            return value;
        }
    }

    /// <summary>
    /// The point array is returned as the native layer filled it; its length is not checked here.
    /// </summary>
    [Description("Inquire the reference point of the sheet metal punch feature.")]
    public virtual double[] InqReferencePoint()
    {
        unsafe
        {
            double[] value;
            GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqSheetMetalPunchFeatureInqReferencePoint(getPartner(), out value);
            if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
            {
                Module1.RaiseOsdmError(result, "Error in SheetMetalPunchFeature.InqReferencePoint");
            }
            System.GC.KeepAlive(this);
            return value;
        }
    }
  }
}
