/*
 * Wraps a native sheet metal part: material key, thickness, side faces, and the sheet metal
 * features it contains. The two feature queries share the private InqFeatures helper. They differ
 * only in whether face and box pointers are passed or left null, and in the member name used in
 * the error text. Results come back as native pointer lists, which are wrapped with
 * UniqueBase.createObject and packed into a SheetMetalFeatureArray or FaceArray, while
 * GC.KeepAlive holds the part until the wrapping is done.
 */
namespace GalbeRel.Osdm
{
  using System;
  using System.Runtime.InteropServices;
  using System.ComponentModel;
  
  using GalbeRel.Internal;


  /// <summary>
  ///  class representing a Sheet Metal part.
  /// </summary>
  [Guid("fb29b3d6-1836-46c3-9458-1c954475efe0")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  [Description("class representing a Sheet Metal part.")]
  public partial class SheetMetalPart : Entity, ISheetMetalPart
  {

    /// <summary>
    /// Registers the SheetMetalPart factory once per type, and only when RunningInServer() is true.
    /// </summary>
    static SheetMetalPart()
    {
      if (RunningInServer())
        init();
    }

    private static unsafe void init()
    {
      UniqueBase.virtual_ctor ctor = new UniqueBase.virtual_ctor(create);
      cdecl.add_object_vtor_in_type_store(OsdmMgr.getInstance().add_object_vctor(ctor), "SheetMetalPart");
    }

    private static unsafe UniqueBase create(CAPI_UNIQUE_BASE* partner)
    { return new SheetMetalPart((CAPI_SHEET_METAL_PART*)partner); }


    #region FWD ctor
    /// <summary>
    /// The sheet part pointer is upcast to CAPI_ENTITY* for the Entity base.
    /// </summary>
    private protected unsafe SheetMetalPart(CAPI_SHEET_METAL_PART* partner) : base((CAPI_ENTITY*)partner) { }

    /// <summary>
    /// Casting to Base binds to Base's getPartner instead of this hiding method, and the result is
    /// reinterpreted as CAPI_SHEET_METAL_PART*.
    /// </summary>
    private protected unsafe new CAPI_SHEET_METAL_PART* getPartner() { return (CAPI_SHEET_METAL_PART*)((Base)this).getPartner(); }

    #endregion

    #region Methods
    /// <summary>
    /// Array of all Side faces of the Sheet Metal part
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public virtual IFaceArray InqISideFaces(IFace fce, IBox3D box)
    {
      // Forwards both filters unchanged to InqSideFaces, which accepts null for either one.
      return InqSideFaces(fce, box);
    }
    #endregion

    [Description("Inquire the material key of the sheet.")]
    public virtual string MaterialKey
    {
        get
        {
            unsafe
            {
                string value;
                GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqSheetMetalPartMaterialKey(getPartner(), out value);
                if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in SheetMetalPart.get_MaterialKey");
                }
                System.GC.KeepAlive(this);
                return value;
            }
        }
    }

    [Description("Inquire the thickness of the sheet part.")]
    public virtual double Thickness
    {
        get
        {
            unsafe
            {
                double value;
                GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqSheetMetalPartThickness(getPartner(), out value);
                if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in SheetMetalPart.get_Thickness");
                }
                System.GC.KeepAlive(this);
                return value;
            }
        }
    }

    /// <summary>
    /// Common path for both feature queries. featureType is passed straight to the native call,
    /// face and box are native pointers that may be null, and what is appended to "Error in
    /// SheetMetalPart." so the error names the public caller, for example "Error in
    /// SheetMetalPart.InqISheetMetalFeatures".
    /// </summary>
    private unsafe SheetMetalFeatureArray InqFeatures(System.Guid featureType, CAPI_FACE* face, CAPI_BOX3D* box, string what)
    {
        System.IntPtr[] features;
        GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqSheetMetalFeatures(getPartner(), featureType, face, box, out features);
        if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
        {
            Module1.RaiseOsdmError(result, "Error in SheetMetalPart." + what);
        }
        // Entries are wrapped in native order; any that createObject does not turn into a
        // SheetMetalFeature (or a subclass such as SheetMetalBendFeature) become null.
        SheetMetalFeature[] wrapped = new SheetMetalFeature[features.Length];
        for (int i = 0; i < features.Length; i++)
        {
            wrapped[i] = UniqueBase.createObject((CAPI_UNIQUE_BASE*)features[i]) as SheetMetalFeature;
        }
        System.GC.KeepAlive(this);
        return new SheetMetalFeatureArray(wrapped);
    }

    [Description("Find all sheet metal features contained in this sheet part")]
    public virtual unsafe ISheetMetalFeatureArray InqISheetMetalFeatures(System.Guid featureType)
    {
        // Unlike the ByFaceAndBox variant, this supplies no face or box: both pointers are null.
        return InqFeatures(featureType, null, null, "InqISheetMetalFeatures");
    }

    /// <summary>
    /// fce and box are cast to the concrete Face and Box3D types. If either is null or of another
    /// implementation, the as-cast gives null, and getPartner then throws NullReferenceException
    /// before any native call is made.
    /// </summary>
    [Description("Find all sheet metal features contained in this sheet part, within a box and connected to a face")]
    public virtual unsafe ISheetMetalFeatureArray InqISheetMetalFeaturesByFaceAndBox(System.Guid featureType, IFace fce, IBox3D box)
    {
        // The face and the box must be objects of this library.
        return InqFeatures(featureType, (fce as Face).getPartner(), (box as Box3D).getPartner(), "InqISheetMetalFeaturesByFaceAndBox");
    }


    [Description("Array of all Side faces of the Sheet Metal part")]
    public virtual unsafe FaceArray InqSideFaces(IFace fce, IBox3D box)
    {
      IntPtr[] items;
      // Here a null face or box is allowed and sent on as a null pointer. Non-null arguments are
      // cast to Base, which throws InvalidCastException if they do not derive from Base.
      CAPI_RESULT result = Module1.CAPI_InqSheetMetalPartSideFaces(getPartner(), fce == null ? null : ((Base)fce).getPartner(), box == null ? null : ((Base)box).getPartner(), out items);
      if (result != CAPI_RESULT.CAPI_SUCCESS)
      {
        Module1.RaiseOsdmError(result, "Error in SheetMetalPart.InqSideFaces");
      }
      // Entry i of the FaceArray wraps native pointer i; entries that are not Face objects become
      // null.
      Face[] wrapped = new Face[items.Length];
      for (int i = 0; i < items.Length; i++)
      {
        wrapped[i] = UniqueBase.createObject((CAPI_UNIQUE_BASE*)items[i]) as Face;
      }
      GC.KeepAlive(this);
      return new FaceArray(wrapped);
    }
  }
}
