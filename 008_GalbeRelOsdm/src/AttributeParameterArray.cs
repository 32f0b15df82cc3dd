/*
 * Presents an AttributeParameter array as a typed, enumerable collection on top of the shared
 * Array base. Elements sit in the base's Base[] field; the indexer and Items narrow them back to
 * AttributeParameter, and enumeration runs through BaseEnumerator over this same object.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.ComponentModel;

namespace GalbeRel.Osdm
{
    /// <summary>
    /// For internal use only.
    /// </summary>
    [Guid("8E48EB5F-472C-43a8-B0FF-2700CEE32BF3")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class AttributeParameterArray : Array, IAttributeParameterArray
    {
        internal AttributeParameterArray(AttributeParameter[] Obj) : base(Obj)
        {

        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        unsafe public override IEnumerator GetEnumerator()
        {
            // Each call returns a fresh enumerator positioned before the first element,
            // independent of any other enumerator over this array.
            return new BaseEnumerator((Array)this);
        }

        unsafe public override int Count
        {
            get
            {
                return base.Count;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual Object Elem(int index)
        {
            return this[index];
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual IAttributeParameter GetItem(int index)
        {
            return this[index];
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual IAttributeParameter[] GetItems()
        {
            // The as cast hands back the backing array itself, not a copy, so writes to its slots
            // show through this object; the cast yields null if the stored array's runtime type is
            // not an IAttributeParameter[].
            return _Objects as IAttributeParameter[];
        }

        public AttributeParameter this[int index]
        {
            get
            {
                // An index outside 0 to Count - 1 throws from the underlying array access.
                return base[index] as AttributeParameter;
            }
        }

        public AttributeParameter[] Items
        {
            get
            {
                return _Objects as AttributeParameter[];
            }
        }
    }
}
