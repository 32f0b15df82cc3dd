/*
 * Wraps a native sheet metal bend: its angle, inner and outer radius, fold state, bend process,
 * and four face sets (inner faces, outer faces and the neighbours of each). Every scalar reader
 * follows the same order: pass the partner pointer to a Module1 query, hand a non-success result
 * to Module1.RaiseOsdmError, call GC.KeepAlive, return the value. The four face queries each turn
 * the native pointer list into Face wrappers through UniqueBase.createObject and pack them into a
 * FaceArray, and the InqI methods expose those arrays as IFaceArray for COM clients. Instances
 * come from the factory registered in the static constructor.
 */
namespace GalbeRel.Osdm
{
  using System;
  using System.Runtime.InteropServices;
  using System.ComponentModel;
  
  using GalbeRel.Internal;


  [Guid("75055622-d00f-42ad-ad85-4b241e32a403")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  [Description("")]
  public partial class SheetMetalBendFeature : SheetMetalFeature, ISheetMetalBendFeature
  {

    /// <summary>
    /// Each SheetMetalFeature subclass registers its own factory under its own type name, here
    /// "SheetMetalBendFeature", and only when RunningInServer() is true.
    /// </summary>
    static SheetMetalBendFeature()
    {
      if (RunningInServer())
        init();
    }

    private static unsafe void init()
    {
      UniqueBase.virtual_ctor ctor = new UniqueBase.virtual_ctor(create);
      cdecl.add_object_vtor_in_type_store(OsdmMgr.getInstance().add_object_vctor(ctor), "SheetMetalBendFeature");
    }

    private static unsafe UniqueBase create(CAPI_UNIQUE_BASE* partner)
    { return new SheetMetalBendFeature((CAPI_SHEET_METAL_BEND_FEATURE*)partner); }


    #region FWD ctor
    /// <summary>
    /// Upcasts to CAPI_SHEET_METAL_FEATURE* for the SheetMetalFeature constructor, which in turn
    /// upcasts to CAPI_FEATURE*.
    /// </summary>
    private protected unsafe SheetMetalBendFeature(CAPI_SHEET_METAL_BEND_FEATURE* partner) : base((CAPI_SHEET_METAL_FEATURE*)partner) { }

    /// <summary>
    /// Casting to Base binds the call to Base's getPartner, past the hiding versions in this class
    /// and in SheetMetalFeature, so the method does not recurse. The pointer is then reinterpreted
    /// as the bend type.
    /// </summary>
    private protected unsafe new CAPI_SHEET_METAL_BEND_FEATURE* getPartner() { return (CAPI_SHEET_METAL_BEND_FEATURE*)((Base)this).getPartner(); }

    #endregion

    #region Methods
    /// <summary>
    /// referenced inner faces in the Feature.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public virtual IFaceArray InqIInnerFaces()
    {
      // The concrete FaceArray is returned as IFaceArray. The three InqI methods below do the same
      // for their own face sets.
      return InqInnerFaces();
    }

    /// <summary>
    /// referenced inner neighbour faces in the Feature.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public virtual IFaceArray InqIInnerFacesNeighbours()
    {
      return InqInnerFacesNeighbours();
    }

    /// <summary>
    /// referenced outer faces in the Feature.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public virtual IFaceArray InqIOuterFaces()
    {
      return InqOuterFaces();
    }

    /// <summary>
    /// referenced outer neighbour faces in the Feature.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public virtual IFaceArray InqIOuterFacesNeighbours()
    {
      return InqOuterFacesNeighbours();
    }
    #endregion

    /// <summary>
    /// The angle is returned exactly as the native layer reports it; no unit conversion or range
    /// check happens here.
    /// </summary>
    [Description("Angle the bend feature")]
    public virtual double BendAngle
    {
        get
        {
            unsafe
            {
                double value;
                GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqSheetMetalBendFeatureBendAngle(getPartner(), out value);
                if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in SheetMetalBendFeature.get_BendAngle");
                }
                System.GC.KeepAlive(this);
                return value;
            }
        }
    }

    /// <summary>
    /// InnerRadius and OuterRadius are read separately from the native layer; nothing here derives
    /// one from the other.
    /// </summary>
    [Description("Inner radius of the bend feature")]
    public virtual double InnerRadius
    {
        get
        {
            unsafe
            {
                double value;
                GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqSheetMetalBendFeatureInnerRadius(getPartner(), out value);
                if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in SheetMetalBendFeature.get_InnerRadius");
                }
                System.GC.KeepAlive(this);
                return value;
            }
        }
    }

    /// <summary>
    /// The out bool is the answer. A failing result code is a separate condition, which goes to
    /// RaiseOsdmError.
    /// </summary>
    [Description("Returns if the bend feature is folded or unfolded")]
    public virtual bool IsFolded()
    {
        unsafe
        {
            bool value;
            GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqSheetMetalBendFeatureIsFolded(getPartner(), out value);
            if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
            {
                Module1.RaiseOsdmError(result, "Error in SheetMetalBendFeature.IsFolded");
            }
            System.GC.KeepAlive(this);
            return value;
        }
    }

    [Description("Outer radius of the bend feature")]
    public virtual double OuterRadius
    {
        get
        {
            unsafe
            {
                double value;
                GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqSheetMetalBendFeatureOuterRadius(getPartner(), out value);
                if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in SheetMetalBendFeature.get_OuterRadius");
                }
                System.GC.KeepAlive(this);
                return value;
            }
        }
    }

    /// <summary>
    /// The native layer writes the BendProcessType value directly, and it is not checked against
    /// the enum's defined members.
    /// </summary>
    [Description("Gets the bend process used to create the feature")]
    public virtual BendProcessType ProcessType
    {
        get
        {
            unsafe
            {
                BendProcessType value;
                GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqSheetMetalBendFeatureProcessType(getPartner(), out value);
                if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in SheetMetalBendFeature.get_ProcessType");
                }
                System.GC.KeepAlive(this);
                return value;
            }
        }
    }

    public virtual unsafe FaceArray InqInnerFaces()
    {
        IntPtr[] items;
        CAPI_RESULT result = Module1.CAPI_InqSheetMetalBendFeatureInnerFaces(getPartner(), out items);
        if (result != CAPI_RESULT.CAPI_SUCCESS)
        {
            Module1.RaiseOsdmError(result, "Error in SheetMetalBendFeature.InqInnerFaces");
        }
        // Pointers are wrapped in order, so entry i of the FaceArray corresponds to native entry
        // i, and an empty native list yields an empty FaceArray. Entries that createObject does
        // not turn into a Face are stored as null.
        Face[] wrapped = new Face[items.Length];
        for (int i = 0; i < items.Length; i++)
        {
            wrapped[i] = UniqueBase.createObject((CAPI_UNIQUE_BASE*)items[i]) as Face;
        }
        // KeepAlive comes after the loop, so the feature stays reachable until all returned
        // pointers are wrapped.
        GC.KeepAlive(this);
        return new FaceArray(wrapped);
    }

    public virtual unsafe FaceArray InqInnerFacesNeighbours()
    {
        IntPtr[] items;
        CAPI_RESULT result = Module1.CAPI_InqSheetMetalBendFeatureInnerFacesNeighbours(getPartner(), out items);
        if (result != CAPI_RESULT.CAPI_SUCCESS)
        {
            Module1.RaiseOsdmError(result, "Error in SheetMetalBendFeature.InqInnerFacesNeighbours");
        }
        // Same wrapping as InqInnerFaces, applied to the native list of inner neighbour faces.
        Face[] wrapped = new Face[items.Length];
        for (int i = 0; i < items.Length; i++)
        {
            wrapped[i] = UniqueBase.createObject((CAPI_UNIQUE_BASE*)items[i]) as Face;
        }
        GC.KeepAlive(this);
        return new FaceArray(wrapped);
    }

    public virtual unsafe FaceArray InqOuterFaces()
    {
        IntPtr[] items;
        CAPI_RESULT result = Module1.CAPI_InqSheetMetalBendFeatureOuterFaces(getPartner(), out items);
        if (result != CAPI_RESULT.CAPI_SUCCESS)
        {
            Module1.RaiseOsdmError(result, "Error in SheetMetalBendFeature.InqOuterFaces");
        }
        // Same wrapping as InqInnerFaces, applied to the native list of outer faces.
        Face[] wrapped = new Face[items.Length];
        for (int i = 0; i < items.Length; i++)
        {
            wrapped[i] = UniqueBase.createObject((CAPI_UNIQUE_BASE*)items[i]) as Face;
        }
        GC.KeepAlive(this);
        return new FaceArray(wrapped);
    }

    public virtual unsafe FaceArray InqOuterFacesNeighbours()
    {
        IntPtr[] items;
        CAPI_RESULT result = Module1.CAPI_InqSheetMetalBendFeatureOuterFacesNeighbours(getPartner(), out items);
        if (result != CAPI_RESULT.CAPI_SUCCESS)
        {
            Module1.RaiseOsdmError(result, "Error in SheetMetalBendFeature.InqOuterFacesNeighbours");
        }
        // Same wrapping as InqInnerFaces, applied to the native list of outer neighbour faces.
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
