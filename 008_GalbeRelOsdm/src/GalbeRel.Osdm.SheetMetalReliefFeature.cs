/*
 * Wraps a native sheet metal relief feature. On top of SheetMetalFeature it adds a no-relief flag,
 * a ReliefType, and the edges the feature references. Reads pass the partner pointer to a Module1
 * query, report a failure through Module1.RaiseOsdmError, and call GC.KeepAlive before returning;
 * edge pointers are wrapped as Edge objects and packed into an EdgeArray.
 */
namespace GalbeRel.Osdm
{
  using System;
  using System.Runtime.InteropServices;
  using System.ComponentModel;
  
  using GalbeRel.Internal;


  [Guid("670bcc88-08db-47aa-9842-fc907a8249b8")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  [Description("")]
  public partial class SheetMetalReliefFeature : SheetMetalFeature, ISheetMetalReliefFeature
  {

    /// <summary>
    /// Registers the "SheetMetalReliefFeature" factory once per type, and only when
    /// RunningInServer() is true.
    /// </summary>
    static SheetMetalReliefFeature()
    {
      if (RunningInServer())
        init();
    }

    private static unsafe void init()
    {
      UniqueBase.virtual_ctor ctor = new UniqueBase.virtual_ctor(create);
      cdecl.add_object_vtor_in_type_store(OsdmMgr.getInstance().add_object_vctor(ctor), "SheetMetalReliefFeature");
    }

    private static unsafe UniqueBase create(CAPI_UNIQUE_BASE* partner)
    { return new SheetMetalReliefFeature((CAPI_SHEET_METAL_RELIEF_FEATURE*)partner); }


    #region FWD ctor
    /// <summary>
    /// Upcasts to CAPI_SHEET_METAL_FEATURE* for the SheetMetalFeature base.
    /// </summary>
    private protected unsafe SheetMetalReliefFeature(CAPI_SHEET_METAL_RELIEF_FEATURE* partner) : base((CAPI_SHEET_METAL_FEATURE*)partner) { }

    /// <summary>
    /// The Base cast binds to Base's getPartner rather than this hiding method, and the result is
    /// reinterpreted as the relief type.
    /// </summary>
    private protected unsafe new CAPI_SHEET_METAL_RELIEF_FEATURE* getPartner() { return (CAPI_SHEET_METAL_RELIEF_FEATURE*)((Base)this).getPartner(); }

    #endregion

    #region Methods
    /// <summary>
    /// referenced edges in the Feature.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public virtual IEdgeArray InqIReferencedEdges()
    {
      // Exposes the EdgeArray from InqReferencedEdges as IEdgeArray, for COM clients.
      return InqReferencedEdges();
    }
    #endregion

    /// <summary>
    /// Returns the bool written by the native IsNoRelief query. A failing result code is reported
    /// separately through RaiseOsdmError.
    /// </summary>
    [Description("returns true, if the feature part is partially folded or unfolded")]
    public virtual bool IsNoRelief()
    {
        unsafe
        {
            bool value;
            GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqSheetMetalReliefFeatureIsNoRelief(getPartner(), out value);
            if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
            {
                Module1.RaiseOsdmError(result, "Error in SheetMetalReliefFeature.IsNoRelief");
            }
            System.GC.KeepAlive(this);
            return value;
        }
    }

    /// <summary>
    /// The ReliefType value comes straight from the native layer and is not checked against the
    /// enum's defined members.
    /// </summary>
    [Description("Gets the relief type of the feature")]
    public virtual ReliefType Type
    {
        get
        {
            unsafe
            {
                ReliefType value;
                GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqSheetMetalReliefFeatureType(getPartner(), out value);
                if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in SheetMetalReliefFeature.get_Type");
                }
                System.GC.KeepAlive(this);
                return value;
            }
        }
    }

    public virtual unsafe EdgeArray InqReferencedEdges()
    {
        IntPtr[] items;
        CAPI_RESULT result = Module1.CAPI_InqSheetMetalReliefFeatureReferencedEdges(getPartner(), out items);
        if (result != CAPI_RESULT.CAPI_SUCCESS)
        {
            Module1.RaiseOsdmError(result, "Error in SheetMetalReliefFeature.InqReferencedEdges");
        }
        // Entry i of the EdgeArray wraps native pointer i, and an empty list gives an empty array.
        // Entries that createObject does not turn into an Edge become null.
        Edge[] wrapped = new Edge[items.Length];
        for (int i = 0; i < items.Length; i++)
        {
            wrapped[i] = UniqueBase.createObject((CAPI_UNIQUE_BASE*)items[i]) as Edge;
        }
        GC.KeepAlive(this);
        return new EdgeArray(wrapped);
    }

  }
}
