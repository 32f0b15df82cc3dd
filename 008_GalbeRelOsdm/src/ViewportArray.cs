using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using GalbeRel.Osdm;
using System.Security.Permissions;
using System.ComponentModel;

namespace GalbeRel.Osdm
{
	/// <summary>
	/// GalbeRel Modeling ViewportArray class.
	/// </summary>
	/// <remarks>This object is created for retrieving the viewports of a <see cref="Document3D"/>.</remarks>
	[Guid("6FB6993A-FE1A-45d8-B43B-270630C3A3E3")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	public class ViewportArray : Array, IViewportArray
	{
        /// <summary>
        /// Constructs a new ViewportArray.
        /// </summary>
        /// <param name="Obj">The viewports for the new ViewportArray.</param>
		internal ViewportArray(Viewport[] Obj) : base(Obj) { }

		/// <summary>
		/// Returns an enumerator for the objects in this array.
		/// </summary>
		/// <returns>An enumerator for the objects in this array.</returns>
		[EditorBrowsable( EditorBrowsableState.Never)]
		public override IEnumerator GetEnumerator()
		{
		    // Enumeration goes through the shared base enumerator over the untyped array.
		    return new Osdm.BaseEnumerator(this as Array);
		}

		/// <summary>
		/// Returns the number of elements in the list.
		/// </summary>
		/// <returns>The number of elements in the list.</returns>
		public override int Count
		{
			// Count is passed straight to the base class.
			get	{ return base.Count; }
		}

		/// <summary>
		/// Returns the elemnt at the specified position in the list.
		/// </summary>
		/// <param name="index">The zero-based index of the element to returns.</param>
		/// <returns>The element at the specified position in the list.</returns>
		[EditorBrowsable( EditorBrowsableState.Never)]
		public virtual object Elem(int index)
		{ return this [index]; }

		/// <summary>
		/// Returns the viewport at the specified position in the list.
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Never)]
		public virtual IViewport GetItem(int index)
		{ return this [index]; }

		/// <summary>
		/// Returns an array containing the viewports.
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Never)]
		public virtual IViewport[] GetItems()
		{ return _Objects as IViewport[]; }

		/// <summary>
		/// Returns the viewport at the specified position in the list.
		/// </summary>
		/// <param name="index">The zero-based index of the viewport.</param>
		/// <returns>The viewport at the specified position in the list.</returns>
		public new Viewport this [int index]
		{
			get { return base[index] as Viewport; }
		}

		/// <summary>
		/// Returns an array containing the viewports.
		/// </summary>
		/// <returns>An array containing the viewports.</returns>
		public new Viewport[] Items
		{
			// The "as" cast yields null unless the stored array is actually typed Viewport[].
			get { return _Objects as Viewport[]; }
		}
	}
}
