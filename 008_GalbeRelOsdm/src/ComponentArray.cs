/*
 * Holds Component wrappers in the shared Array base and presents them to COM through
 * IComponentArray only. The class interface is disabled with ClassInterfaceType.None. Typed access
 * goes through a hiding indexer and Items, which cast what the base stores. The Elem, GetItem and
 * GetItems wrappers give late-bound and interface-typed views of the same objects. Enumeration and
 * Count come from the base class.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;
using GalbeRel.Internal;

namespace GalbeRel.Osdm
{
	/// <summary>
	/// ComponentArray class.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("159C7FFC-1B00-4af4-A106-23761EE85BB3")]
	[ComVisible(true)]
	public class ComponentArray : Array, IComponentArray
	{
		/// <summary>
		/// The constructor is internal, so only this assembly creates these arrays from
		/// already-wrapped components.
		/// </summary>
		internal ComponentArray(GalbeRel.Osdm.Component[] Obj) : base(Obj)
		{

		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override IEnumerator GetEnumerator()
		{
			// BaseEnumerator is given this array and supplies the enumeration.
			return new BaseEnumerator(this);
		}

		#region Properties

		public override int Count
		{
			get
			{
				return base.Count;
			}
		}


		#region Interface Wrapper
		/// <summary>
		/// Returns the element as object for late-bound callers that cannot use the typed indexer.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual object Elem(int index)
		{
			return (object)this[index];
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual IComponent GetItem(int index)
		{
			return this[index];
		}

		/// <summary>
		/// The as cast relies on array covariance. It succeeds when the stored array's runtime type
		/// is Component[] or a derived element type, and otherwise gives null.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual IComponent[] GetItems()
		{
			return _Objects as IComponent[];
		}
		
		//	implementation of 'item' member with 'OsdmObjects' output
		public new Component this[int index]
		{
			// An element that is not a Component gives null here rather than an exception.
			get { return base[index] as Component; }
		}

		//	implementation of 'item' member with 'OsdmObjects' output
		public new Component[] Items
		{
			get { return _Objects as Component[]; }
		}

		#endregion
		#endregion
	}
}
