/*
 * Typed array of Loop wrappers. The new indexer and Items narrow the base Array's elements and
 * storage to Loop, Elem and GetItem reuse that indexer, and GetItems reinterprets the same storage
 * as ILoop[].
 */
using System.ComponentModel;

namespace GalbeRel.Osdm {
  [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
  [System.Runtime.InteropServices.ComVisible(true)]
  [System.Runtime.InteropServices.Guid("D1DFD1C1-A918-4628-8C7A-E5940250386C")]
  public class LoopArray : Array, ILoopArray {
    internal LoopArray(Loop[] Obj):base(Obj){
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
    public virtual ILoop GetItem(int index) {
      return (ILoop)this[index];
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public virtual ILoop[] GetItems() {
      // This is a reference conversion: the result is null unless the stored array's runtime type
      // converts to ILoop[], and otherwise it is that array itself rather than a copy.
      return (object)this._Objects as ILoop[];
    }

    #endregion
    #region Attributes
    public new Loop this[int index] {
      get { 
        return (object)base[index] as Loop; 
      }
    }

    public new Loop[] Items {
      get { return (object)_Objects as Loop[]; }
    }

    #endregion
  }
} // namespace GalbeRel.Osdm
