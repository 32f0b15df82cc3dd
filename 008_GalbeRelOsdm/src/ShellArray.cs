/*
 * A COM-visible array of Shell wrappers, exposed only through IShellArray. The typed indexer and
 * Items cast the objects held by the shared Array base. Elem, GetItem and GetItems offer
 * late-bound and interface views of the same elements.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;
using GalbeRel.Internal;

namespace GalbeRel.Osdm
{
	[Guid("688B3A11-C720-46c4-BE98-6E1E61CF97B3")]
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	public class ShellArray : Array, IShellArray
	{
		/// <summary>
		/// Internal, so shell arrays are only built inside this assembly, for example by
		/// Body.InqShells.
		/// </summary>
		internal ShellArray(Shell[] Obj) : base(Obj)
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
		/// Returns the element as object for late-bound callers.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual object Elem(int index)
		{
			return (object)this[index];
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual IShell GetItem(int index)
		{
			return this[index];
		}

		/// <summary>
		/// This works through array covariance. A stored Shell[] can be viewed as IShell[]; any
		/// other runtime array type gives null.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual IShell[] GetItems()
		{
			return _Objects as IShell[];
		}

		public new Shell this[int index]
		{
			// Returns null for an element that is not a Shell.
			get { return base[index] as Shell; }
		}

		public new Shell[] Items
		{
			get { return _Objects as Shell[]; }
		}
	}
}
