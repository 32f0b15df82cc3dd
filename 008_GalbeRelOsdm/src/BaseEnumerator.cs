/*
 * Supplies IEnumerator over GalbeRel.Osdm.Array and defines that abstract array base. The
 * enumerator keeps a position, a count read once at construction and a reference to the array.
 * MoveNext advances the position, Current reads the element there as a Base, and Clone copies the
 * position while sharing the same array. Array subclasses keep their elements in the protected
 * _Objects field and provide GetEnumerator.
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
    [Guid("4985D734-2040-43c4-8A2D-CA625BD23230")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [ComVisible(true)]
    [EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class BaseEnumerator : MarshalByRefObject, IEnumerator, ICloneable	
    {
        private int _CurrentIndex;
        private int _Count;
        private GalbeRel.Osdm.Array _Objects;

	    internal BaseEnumerator (GalbeRel.Osdm.Array Obj)
	    {
            // Starting at -1 places the enumerator before the first element, so Current throws
            // until MoveNext has run once.
            _CurrentIndex = -1;
            _Count = Obj.Count;
            _Objects = Obj;
	    }

	    BaseEnumerator (BaseEnumerator be)
	    {
            _CurrentIndex = be._CurrentIndex;
            _Count = be._Count;
            _Objects = be._Objects;
	    }

        public virtual Object Current
        {
            get
            {
                int icurrent = this._CurrentIndex;

                // For a two-element array only positions 0 and 1 pass; before the first MoveNext
                // and after the end the getter throws.
                if(icurrent > -1 && icurrent < this._Count)
                {
                    Base obj = (Base)_Objects[icurrent];
                    GC.KeepAlive(this);
                    return obj;
                }
                throw new System.InvalidOperationException();
            }
        }
	
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool MoveNext()
        {
            bool retVal = false;
            // With _Count 2, successive calls move the index to 0, 1 and 2 and return true, true,
            // false; Reset puts it back to -1.
            if(++this._CurrentIndex < this._Count)
                retVal = true;
            
            return retVal;
        }

        public virtual void Reset()
        {
            this._CurrentIndex= -1;
        }

        public virtual Object Clone()
        {
            // The clone starts at the same position but moves independently from then on.
            return new BaseEnumerator(this);
        }
    }
    //Abstract Parent class to auto-generated array classes
    [Guid("B3068506-DC38-4f53-86D9-5ED1A56E5EAE")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public abstract class Array : MarshalByRefObject, IEnumerable
    {
	    /// <summary>
	    /// DispId -4 marks this as the enumeration member for COM clients, so late-bound callers
	    /// can iterate the array.
	    /// </summary>
	    [DispId(-4)]
        public abstract IEnumerator GetEnumerator();

        private protected Base[] _Objects;

	    private protected Array(Base[] Obj)
	    {
            _Objects = Obj;
	    }

        public virtual int Count
        {
            get
            {
                return this._Objects.Length;
            }
        }

	    public Base this[int index]
	    {
		    get
		    {
                return (Base)_Objects[index];
		    }
	    }
    }
}
