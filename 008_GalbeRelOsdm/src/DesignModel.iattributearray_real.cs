/*
 * Presents a fixed set of Attribute wrappers as a typed array for .NET and COM. The new indexer
 * and Items narrow the base Array's contents to Attribute, while Elem, GetItem and GetItems expose
 * the same elements as object or IAttribute. With ClassInterfaceType.None, COM clients reach it
 * only through its interfaces.
 */
using System.ComponentModel;

namespace GalbeRel.Osdm {
  [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
  [System.Runtime.InteropServices.Guid("D15103E2-5D01-40cd-BC3C-251130CA0D79")]
  [System.Runtime.InteropServices.ComVisible(true)]
  public class AttributeArray : Array, IAttributeArray {
    internal AttributeArray(Attribute[] Obj):base(Obj){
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
    public virtual IAttribute GetItem(int index) {
      return (IAttribute)this[index];
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public virtual IAttribute[] GetItems() {
      // This is a reference conversion: the result is null unless the stored array's runtime type
      // converts to IAttribute[], and otherwise it is the stored array itself, not a copy.
      return (object)this._Objects as IAttribute[];
    }

    #endregion
    #region Attributes
    public new Attribute this[int index] {
      get { 
        return (object)base[index] as Attribute; 
      }
    }

    public new Attribute[] Items {
      get { return (object)_Objects as Attribute[]; }
    }

    #endregion
  }
} // namespace GalbeRel.Osdm
