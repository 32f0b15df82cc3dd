/*
 * Wraps a native vertex. InqPoint and Resolution each read one value through the vertex-typed
 * partner pointer, and InqEdges wraps every native edge pointer it receives and returns them as an
 * EdgeArray. Failed calls go to Module1.RaiseOsdmError, and GC.KeepAlive keeps the wrapper alive
 * across the native work. Each wrapper also holds a three-element buffer, allocated in the
 * constructor and dropped on the finalizer path of Dispose.
 */
using System.ComponentModel;
using System.Runtime.ExceptionServices;

namespace GalbeRel.Osdm {
  [System.Runtime.InteropServices.ComVisible(true)]
  [System.Runtime.InteropServices.Guid("E930980F-E57C-485d-9DB9-851D543AA9D4")]
  [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDispatch)]
  [System.ComponentModel.Description("Base object for a vertex.")]
  public partial class Vertex : Entity, IVertex, ISelectable {
    #region Constructors
    /// <summary>
    /// Registers the factory on first use of Vertex, and only inside the server.
    /// </summary>
    static Vertex() {
      if (Base.RunningInServer()) {
        init();
      }
    }

    private static unsafe void init() {
      UniqueBase.virtual_ctor create = new UniqueBase.virtual_ctor(Vertex.create);
      DesignModel.set_Vertex_constructor(OsdmMgr.getInstance().add_object_vctor(create));
    }

    private static unsafe UniqueBase create(GalbeRel.Internal.CAPI_UNIQUE_BASE* partner) {
      return (UniqueBase)new Vertex((GalbeRel.Internal.CAPI_VERTEX*)partner);
    }

    private void deleteData() {
      this.pointdata = null;
    }

    private protected unsafe Vertex(GalbeRel.Internal.CAPI_VERTEX* partner)
      :base((GalbeRel.Internal.CAPI_ENTITY*)partner){
      // Allocated per wrapper at construction; deleteData sets it back to null.
      this.pointdata = new double[3];
    }
    #endregion
    #region Partner methodes
    private protected unsafe new GalbeRel.Internal.CAPI_VERTEX* getPartner() {
      return (GalbeRel.Internal.CAPI_VERTEX*)base.getPartner();
    }
    #endregion
    #region Methods
    [Description("Array of owning edge interfaces.")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public virtual IEdgeArray InqIEdges() { return InqEdges(); }

    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose(bool disposing) {
      // Only the finalizer path (disposing false) does work here: the buffer is dropped, and the
      // finally makes base.Dispose(false) run even if that step throws.
      if (!disposing) {
        try {
          deleteData();
        } finally {
          base.Dispose(false);
        }
      }
    }

    #endregion
    #region Attributes
    private double[] pointdata;

    #endregion

    [Description("3 double values representing the (x,y,z) of the vertex")]
    public virtual double[] InqPoint()
    {
        unsafe
        {
            double[] value;
            // Three doubles, x, y and z, as written by the native call.
            GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqVertexInqPoint(getPartner(), out value);
            if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
            {
                Module1.RaiseOsdmError(result, "Error in Vertex.InqPoint");
            }
            System.GC.KeepAlive(this);
            return value;
        }
    }

    [Description("Inquire the resolution of the vertex.")]
    public virtual double Resolution
    {
        get
        {
            unsafe
            {
                double value;
                GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqVertexResolution(getPartner(), out value);
                if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in Vertex.get_Resolution");
                }
                System.GC.KeepAlive(this);
                return value;
            }
        }
    }

    public virtual unsafe EdgeArray InqEdges()
    {
        System.IntPtr[] items;
        // Edges come back as raw IntPtr values, one per edge.
        GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqVertexEdges(getPartner(), out items);
        if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
        {
            Module1.RaiseOsdmError(result, "Error in Vertex.InqEdges");
        }
        // The wrapped array matches items in length, so an empty items array gives an empty
        // EdgeArray.
        Edge[] wrapped = new Edge[items.Length];
        for (int i = 0; i < items.Length; i++)
        {
            // Any pointer whose wrapper is not an Edge leaves null in that slot instead of
            // failing.
            wrapped[i] = UniqueBase.createObject((GalbeRel.Internal.CAPI_UNIQUE_BASE*)items[i]) as Edge;
        }
        // Placed after the loop, so the vertex stays reachable through all the wrapping as well as
        // the native call.
        System.GC.KeepAlive(this);
        return new EdgeArray(wrapped);
    }

  }
} // namespace           GalbeRel.Osdm
