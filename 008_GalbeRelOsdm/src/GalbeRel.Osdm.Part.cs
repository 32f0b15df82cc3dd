/*
 * Wraps a native part so managed and COM callers can read its color, density, body and sheet metal
 * part. Every reader passes the native partner pointer from getPartner to a Module1 query, hands
 * any non-success result to Module1.RaiseOsdmError, and then calls GC.KeepAlive so the wrapper
 * stays reachable until the native call has finished. Pointers returned by the native layer become
 * managed objects through UniqueBase.createObject, which depends on the factories that classes
 * like this one register in their static constructors.
 */
namespace GalbeRel.Osdm
{
  using System;
  using System.Runtime.InteropServices;
  using System.ComponentModel;
  
  using GalbeRel.Internal;


  /// <summary>
  /// Typically a leaf node of the part/assembly structure. Owner of the part geometry.
  /// </summary>
  [Guid("739E3CDA-809D-4d57-87F7-18E0BBCD122D")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  [Description("Typically a leaf node of the part/assembly structure. Owner of the part geometry.")]
  public partial class Part : Component, IPart
  {

    /// <summary>
    /// A static constructor runs once, before the Part type is first used; the factory is
    /// registered only when RunningInServer() returns true, so otherwise no Part factory is added
    /// here.
    /// </summary>
    static Part()
    {
      if (RunningInServer())
        init();
    }

    private static unsafe void init()
    {
      // The create method is wrapped in a virtual_ctor delegate so the native side can build a
      // Part for a given partner pointer.
      UniqueBase.virtual_ctor ctor = new UniqueBase.virtual_ctor(create);
      // The delegate goes to the OsdmMgr singleton, and the value it returns is stored together
      // with the type name "Part".
      cdecl.add_object_vtor_in_type_store(OsdmMgr.getInstance().add_object_vctor(ctor), "Part");
    }

    private static unsafe UniqueBase create(CAPI_UNIQUE_BASE* partner)
    { return new Part((CAPI_PART*)partner); }


    #region FWD ctor
    /// <summary>
    /// Only derived classes in this assembly can chain to this constructor; other code gets Part
    /// instances through create. The pointer is upcast to CAPI_COMPONENT* for the Component base.
    /// </summary>
    private protected unsafe Part(CAPI_PART* partner) : base((CAPI_COMPONENT*)partner) { }

    /// <summary>
    /// Hides the inherited getPartner and reinterprets the same pointer as CAPI_PART*, the type the
    /// part-specific native calls take.
    /// </summary>
    private protected unsafe new CAPI_PART* getPartner() { return (CAPI_PART*)base.getPartner(); }

    #endregion

    #region Methods
    /// <summary>
    /// Interface pointer to the body of a part
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Description("Interface pointer to the body of a part")]
    public virtual IBody InqIBody()
    {
      // Returns the Body from InqBody through its IBody interface, for COM clients.
      return InqBody();
    }

    /// <summary>
    /// Interface pointer to the sheet metal part of a part
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public virtual ISheetMetalPart InqISheetMetalPart()
    {
      return InqSheetMetalPart();
    }
    #endregion

    [Description("Part color as array of three values (rgb)")]
    public virtual float[] Color
    {
        get
        {
            unsafe
            {
                float[] value;
                GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqPartColor(getPartner(), out value);
                if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in Part.get_Color");
                }
                System.GC.KeepAlive(this);
                return value;
            }
        }
    }

    [Description("Density of the part")]
    public virtual double Density
    {
        get
        {
            unsafe
            {
                double value;
                GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqPartDensity(getPartner(), out value);
                if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in Part.get_Density");
                }
                System.GC.KeepAlive(this);
                return value;
            }
        }
    }

    public virtual unsafe Body InqBody()
    {
        IntPtr item;
        CAPI_RESULT result = Module1.CAPI_InqPartBody(getPartner(), out item);
        if (result != CAPI_RESULT.CAPI_SUCCESS)
        {
            Module1.RaiseOsdmError(result, "Error in Part.InqBody");
        }
        GC.KeepAlive(this);
        // The as-cast yields null if createObject returns null or an object that is not a Body.
        return UniqueBase.createObject((CAPI_UNIQUE_BASE*)item) as Body;
    }

    public virtual unsafe SheetMetalPart InqSheetMetalPart()
    {
        IntPtr item;
        CAPI_RESULT result = Module1.CAPI_InqPartSheetMetalPart(getPartner(), out item);
        if (result != CAPI_RESULT.CAPI_SUCCESS)
        {
            Module1.RaiseOsdmError(result, "Error in Part.InqSheetMetalPart");
        }
        GC.KeepAlive(this);
        // Same as InqBody: a result that is not a SheetMetalPart becomes null.
        return UniqueBase.createObject((CAPI_UNIQUE_BASE*)item) as SheetMetalPart;
    }

  }
}
