/*
 * A COM-visible array of Face wrappers, exposed only through IFaceArray. Typed element access
 * casts the objects held by the shared Array base. Elem, GetItem and GetItems give late-bound and
 * interface views of the same elements.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;
using GalbeRel.Internal;

namespace GalbeRel.Osdm
{
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("EAA27835-ED1D-47c6-8B50-0B7148B54D4A")]
	[ComVisible(true)]
	public class FaceArray : Array, IFaceArray
	{
		/// <summary>
		/// Internal, so only this assembly builds face arrays, for example from Shell.InqFaces.
		/// </summary>
		internal FaceArray(Face[] Obj) : base(Obj)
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
		public virtual IFace GetItem(int index)
		{
			return this[index];
		}

		/// <summary>
		/// The as cast depends on array covariance. A stored Face[] can be viewed as IFace[]; any
		/// other runtime array type gives null.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual IFace[] GetItems()
		{
			return _Objects as IFace[];
		}

		public new Face this[int index]
		{
			// Returns null for an element that is not a Face.
			get { return base[index] as Face; }
		}

		public new Face[] Items
		{
			get { return _Objects as Face[]; }
		}
	}
}
