/*
 * Wraps a native selection item that refers to a selected entity within a component structure. It
 * exposes the path string, the global transform, and the referenced component and entity. Each
 * getter makes one native inquiry and maps a zero pointer to null. The component and entity go
 * through UniqueBase.createObject, while the transform is wrapped in a new Transform3D on every
 * read. The I-prefixed properties return the same values typed as interfaces for COM.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using GalbeRel.Internal;

namespace GalbeRel.Osdm
{
	//
	// Object holds a reference to a selected entity.
	//
	[Description("Object representing a reference to a selected Entity")]
	[ClassInterface(ClassInterfaceType.AutoDispatch)]
	[ComVisible(true)]
	[Guid("1D8BC05D-9E8B-497f-AE3B-C5004E772678")]
	public partial class SelectionItem : Data, ISelectionItem
	{
		#region Constructors, Destructor

		internal unsafe SelectionItem(CAPI_SELECTION_ITEM *partner)
			: base((CAPI_DATA*)partner)
		{
		}
		#endregion

		/// <summary>
		/// Private protected; the cast holds because the constructor was given a selection-item
		/// pointer.
		/// </summary>
		private protected unsafe CAPI_SELECTION_ITEM* getPartner()
		{
			return (CAPI_SELECTION_ITEM*)(void*)base.getPartner();
		}


		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual ITransform3D IGlobalTransform
		{
			get
			{
				return GlobalTransform;
			}
		}


		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual IComponent IReferencedComponent
		{
			get
			{
				return ReferencedComponent;
			}
		}


		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual IEntity IReferencedEntity
		{
			get
			{
				return ReferencedEntity;
			}
		}

		[Description("String representation of the component path.")]
		public virtual string ObjectPath
		{
			get
			{
				unsafe
				{
					string value;
					// The path string is read from the native item again on every access.
					CAPI_RESULT result = Module1.CAPI_InqSelectionItemObjectPath(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in SelectionItem.get_ObjectPath");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		[Description("Transformation of the referenced component in the model.")]
		public virtual unsafe Transform3D GlobalTransform
		{
			get
			{
				IntPtr item;
				CAPI_RESULT result = Module1.CAPI_InqSelectionItemGlobalTransform(getPartner(), out item);
				if (result != CAPI_RESULT.CAPI_SUCCESS)
				{
					Module1.RaiseOsdmError(result, "Error in SelectionItem.GlobalTransform");
				}
				// Each read wraps the returned pointer in a new Transform3D, so two reads give two
				// distinct wrapper objects.
				Transform3D wrapped = item == IntPtr.Zero ? null : new Transform3D((CAPI_TRANSFORM3D*)item);
				GC.KeepAlive(this);
				return wrapped;
			}
		}

		[Description("The component the selection item refers to.")]
		public virtual unsafe Component ReferencedComponent
		{
			get
			{
				IntPtr item;
				CAPI_RESULT result = Module1.CAPI_InqSelectionItemReferencedComponent(getPartner(), out item);
				if (result != CAPI_RESULT.CAPI_SUCCESS)
				{
					Module1.RaiseOsdmError(result, "Error in SelectionItem.ReferencedComponent");
				}
				// createObject decides the wrapper type; the as-cast gives null when the result is
				// not a Component, just as a zero pointer does.
				Component wrapped = item == IntPtr.Zero ? null : UniqueBase.createObject((CAPI_UNIQUE_BASE*)item) as Component;
				GC.KeepAlive(this);
				return wrapped;
			}
		}

		[Description("The entity the selection item refers to.")]
		public virtual unsafe Entity ReferencedEntity
		{
			get
			{
				IntPtr item;
				CAPI_RESULT result = Module1.CAPI_InqSelectionItemReferencedEntity(getPartner(), out item);
				if (result != CAPI_RESULT.CAPI_SUCCESS)
				{
					Module1.RaiseOsdmError(result, "Error in SelectionItem.ReferencedEntity");
				}
				Entity wrapped = item == IntPtr.Zero ? null : UniqueBase.createObject((CAPI_UNIQUE_BASE*)item) as Entity;
				GC.KeepAlive(this);
				return wrapped;
			}
		}
	}
}
