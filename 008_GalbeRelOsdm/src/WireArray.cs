/*
 * A COM-visible array of Wire wrappers, exposed only through IWireArray. The typed indexer and
 * Items cast what the shared Array base stores. Elem, GetItem and GetItems give late-bound and
 * interface views of the same elements.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;
using GalbeRel.Internal;

namespace GalbeRel.Osdm
{
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("B4737D53-A6C1-43f0-BB13-3DD7F06FC7FA")]
	public class WireArray : Array, IWireArray
	{
		/// <summary>
		/// Internal, so only this assembly creates wire arrays, for example through Body.InqWires.
		/// </summary>
		internal WireArray(Wire[] Obj) : base(Obj)
		{
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override IEnumerator GetEnumerator()
		{
			return new BaseEnumerator(this);
		}

		public override int Count
		{
			get
			{
				return base.Count;
			}
		}

		/// <summary>
		/// Returns the element as object for callers that bind late.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual object Elem(int index)
		{
			return (object)this[index];
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual IWire GetItem(int index)
		{
			return this[index];
		}

		/// <summary>
		/// The as cast relies on array covariance. A stored Wire[] reads as IWire[]; any other
		/// runtime array type gives null.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual IWire[] GetItems()
		{
			return _Objects as IWire[];
		}

		public new Wire this[int index]
		{
			// Returns null for an element that is not a Wire.
			get { return base[index] as Wire; }
		}

		public new Wire[] Items
		{
			get { return _Objects as Wire[]; }
		}
	}
}
