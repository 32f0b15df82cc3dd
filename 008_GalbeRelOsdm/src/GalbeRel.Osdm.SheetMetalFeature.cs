/*
 * Base wrapper for native sheet metal features, from which the bend, punch, relief and stamp
 * wrappers derive. It exposes a tool key string, the faces the feature references and its top
 * face, and it also implements ISelectable. Reads pass the partner pointer to a Module1 query,
 * report a failure through Module1.RaiseOsdmError, and call GC.KeepAlive before returning; face
 * pointers become Face wrappers through UniqueBase.createObject.
 */
namespace GalbeRel.Osdm
{
  using System;
  using System.Runtime.InteropServices;
  using System.ComponentModel;
  
  using GalbeRel.Internal;


  [Guid("6ef96ec3-accf-460c-ab80-dc3628b40916")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  [Description("")]
  public partial class SheetMetalFeature : Feature, ISheetMetalFeature, ISelectable
  {

    /// <summary>
    /// Registers the SheetMetalFeature factory once per type, and only when RunningInServer() is
    /// true.
    /// </summary>
    static SheetMetalFeature()
    {
      if (RunningInServer())
        init();
    }

    private static unsafe void init()
    {
      UniqueBase.virtual_ctor ctor = new UniqueBase.virtual_ctor(create);
      cdecl.add_object_vtor_in_type_store(OsdmMgr.getInstance().add_object_vctor(ctor), "SheetMetalFeature");
    }

    private static unsafe UniqueBase create(CAPI_UNIQUE_BASE* partner)
    { return new SheetMetalFeature((CAPI_SHEET_METAL_FEATURE*)partner); }


    #region FWD ctor
    /// <summary>
    /// Upcasts to CAPI_FEATURE* for the Feature base. Derived feature classes pass their own
    /// pointers through this constructor.
    /// </summary>
    private protected unsafe SheetMetalFeature(CAPI_SHEET_METAL_FEATURE* partner) : base((CAPI_FEATURE*)partner) { }

    /// <summary>
    /// The cast to Base selects Base's getPartner instead of this hiding method, and the result is
    /// reinterpreted as CAPI_SHEET_METAL_FEATURE*.
    /// </summary>
    private protected unsafe new CAPI_SHEET_METAL_FEATURE* getPartner() { return (CAPI_SHEET_METAL_FEATURE*)((Base)this).getPartner(); }

    #endregion

    #region Methods
    /// <summary>
    /// referenced faces in the Feature.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public virtual IFaceArray InqIReferencedFaces()
    {
      return InqReferencedFaces();
    }

    /// <summary>
    /// top face in the Feature.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public virtual IFace InqITopFace()
    {
      return InqTopFace();
    }
    #endregion

    [Description("A string representing a unique key for the tool creating this feature.")]
    public virtual string ToolKey
    {
        get
        {
            unsafe
            {
                string value;
                GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqSheetMetalFeatureToolKey(getPartner(), out value);
                if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in SheetMetalFeature.get_ToolKey");
                }
                System.GC.KeepAlive(this);
                return value;
            }
        }
    }

    public virtual unsafe FaceArray InqReferencedFaces()
    {
        IntPtr[] items;
        CAPI_RESULT result = Module1.CAPI_InqSheetMetalFeatureReferencedFaces(getPartner(), out items);
        if (result != CAPI_RESULT.CAPI_SUCCESS)
        {
            Module1.RaiseOsdmError(result, "Error in SheetMetalFeature.InqReferencedFaces");
        }
        // The FaceArray keeps the native order and length; entries that are not Face objects
        // become null.
        Face[] wrapped = new Face[items.Length];
        for (int i = 0; i < items.Length; i++)
        {
            wrapped[i] = UniqueBase.createObject((CAPI_UNIQUE_BASE*)items[i]) as Face;
        }
        GC.KeepAlive(this);
        return new FaceArray(wrapped);
    }

    public virtual unsafe Face InqTopFace()
    {
        IntPtr item;
        CAPI_RESULT result = Module1.CAPI_InqSheetMetalFeatureTopFace(getPartner(), out item);
        if (result != CAPI_RESULT.CAPI_SUCCESS)
        {
            Module1.RaiseOsdmError(result, "Error in SheetMetalFeature.InqTopFace");
        }
        GC.KeepAlive(this);
        // A single pointer is wrapped; if createObject's result is not a Face, the caller gets
        // null.
        return UniqueBase.createObject((CAPI_UNIQUE_BASE*)item) as Face;
    }

  }
}
