/*
 * Typed array of CoEdge wrappers over the base Array. Enumeration is delegated to BaseEnumerator
 * and Count forwards to the base. The indexer, Items, Elem, GetItem and GetItems all read the same
 * underlying elements under different static types.
 */
using System.ComponentModel;

namespace GalbeRel.Osdm {
  [System.Runtime.InteropServices.Guid("1DF5B049-8457-4f80-A236-5CF08C31975F")]
  [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
  [System.Runtime.InteropServices.ComVisible(true)]
  public class CoEdgeArray : Array, ICoEdgeArray {
    internal CoEdgeArray(CoEdge[] Obj):base(Obj){
    }
    #region Enumerating
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override System.Collections.IEnumerator GetEnumerator() {
      return new BaseEnumerator((Array)this);
    }

    #endregion
    #region Properties
    public override int Count {
      get { return base.Count; }
    }

    #endregion
    #region Methods
    [EditorBrowsable(EditorBrowsableState.Never)]
    public virtual object Elem(int index) {
      return (object)this[index];
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public virtual ICoEdge GetItem(int index) {
      return (ICoEdge)this[index];
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public virtual ICoEdge[] GetItems() {
      return (object)this._Objects as ICoEdge[];
    }

    #endregion
    #region Attributes
    public new CoEdge this[int index] {
      get { 
        // The as cast turns any element that is not a CoEdge into null, and GetItem and Elem
        // inherit that because they go through this indexer.
        return (object)base[index] as CoEdge; 
      }
    }

    public new CoEdge[] Items {
      get { return (object)_Objects as CoEdge[]; }
    }

    #endregion
  }
} // namespace GalbeRel.Osdm
