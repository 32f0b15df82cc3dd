/*
 * Wraps one native modeling entity. getPartner also checks that the entity is still active and
 * raises CAPI_ENTITY_NOT_AVAILABLE if it is not. Attributes live on the native side. The entity
 * also keeps _swAttributes, a lazily built list of Attribute wrappers made from an
 * AttributeDefinition, which FindAttribute searches by definition.
 * AttributeDefinition.CreateInstance, Attribute.Destroy and RemoveAttribute keep that list in step
 * with the native attributes. Other members are single native calls that check their result and
 * keep the wrapper alive until the call returns.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;
using GalbeRel.Internal;
using vc.cppcli.attributes.ag;
namespace GalbeRel.Osdm
{
	[ClassInterface(ClassInterfaceType.AutoDispatch)]
	[ComVisible(true)]
	[Guid("D76F3D1C-7EB6-437c-8E97-4B6C8DE6DE50")]
	[Description("Provides access to base functionality available on all GalbeRel Modeling entities.")]
	public partial class Entity : GalbeRel.Osdm.UniqueBase, GalbeRel.Osdm.IEntity
	{
		/// <summary>
		/// Stays null until first use. Null means "not built yet", which differs from an empty
		/// list.
		/// </summary>
		private ArrayList _swAttributes;

		private protected unsafe Entity(GalbeRel.Internal.CAPI_ENTITY* partner)
			: base((GalbeRel.Internal.CAPI_UNIQUE_BASE*)partner)
		{
		}

		internal unsafe GalbeRel.Internal.CAPI_ENTITY* getPartner()
		{
			// The active check runs on every access, so a wrapper whose entity was deleted fails
			// here rather than in native code.
			GalbeRel.Internal.CAPI_ENTITY* ptr = (GalbeRel.Internal.CAPI_ENTITY*)base.getPartner();
			if (!global::Module1.CAPI_IsEntityActive(ptr))
			{
				global::Module1.RaiseOsdmError(CAPI_RESULT.CAPI_ENTITY_NOT_AVAILABLE, "Trying to access inactive entity.");
			}
			System.GC.KeepAlive(this);
			return ptr;
		}

		/// <summary>
		/// The list must already exist. The next use rebuilds it from the native attributes.
		/// </summary>
		internal void _clearSwAttributes()
		{
			_swAttributes.Clear();
			_swAttributes = null;
		}

		internal void _registerSwAttribute(GalbeRel.Osdm.Attribute attr)
		{
			// Builds the list from the native attributes first, then appends.
			_initSwAttributes();
			_swAttributes.Add((object)attr);
			System.GC.KeepAlive(this);
		}

		internal void _unregisterSwAttribute(GalbeRel.Osdm.Attribute attr)
		{
			// Does nothing if the list was never built. Remove drops the first matching entry.
			_swAttributes?.Remove((object)attr);
			System.GC.KeepAlive(this);
		}

		[Description("Entity ID")]
		public virtual unsafe string UniqueID
		{
			get
			{
				// Native code returns an allocated null-terminated UTF-16 string. It is copied
				// into a managed string and then freed with Module1.free.
				GalbeRel.Internal.CAPI_ENTITY* partner = getPartner();
				char* ptr = global::Module1.CAPI_InqEntityUniqueID(partner);
				string result = new string(ptr);
				global::Module1.free((void*)ptr);
				System.GC.KeepAlive(this);
				return result;
			}
		}

		[Description("Compare Entity IDs")]
		public virtual unsafe GalbeRel.Osdm.UniqueIDMatch CompareID(string otherID)
		{
			// Fast path: an exact string match means equal, with no native call. Example: "A1"
			// against "A1" returns IDsEqual at once. Any other pair goes to native comparison,
			// where only the value 1 counts as equal.
			string uniqueID = UniqueID;
			if (0 == string.Compare(uniqueID, otherID))
			{
				System.GC.KeepAlive(this);
				return GalbeRel.Osdm.UniqueIDMatch.IDsEqual;
			}
			GalbeRel.Internal.CAPI_ENTITY* partner = getPartner();
			// The other ID is copied into an unmanaged buffer, which is freed right after the
			// native call.
			IntPtr intPtr = Marshal.StringToHGlobalUni(otherID);
			GalbeRel.Internal.CAPI_ENTITY.UniqueIDMatch num = global::Module1.CAPI_CompareEntityUniqueID(partner, (char*)intPtr.ToPointer());
			Marshal.FreeHGlobal(intPtr);
			System.GC.KeepAlive(this);
			GalbeRel.Osdm.UniqueIDMatch result = ((CAPI_ENTITY.UniqueIDMatch)1 == num) ? GalbeRel.Osdm.UniqueIDMatch.IDsEqual : GalbeRel.Osdm.UniqueIDMatch.IDsNotEqual;
			return result;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual IAttribute FindIAttribute(object attribDef, int index)
		{
			GalbeRel.Osdm.AttributeDefinition attribDef2 = attribDef as GalbeRel.Osdm.AttributeDefinition;
			return FindAttribute(attribDef2, index);
		}

		/// <summary>
		/// Only attributes with the given definition are counted, and index picks among them.
		/// Definitions are compared by reference. Example: the list [a (def X), b (def Y), c (def
		/// X)] with (X, 1) returns c. A negative or too large index returns null.
		/// </summary>
		public GalbeRel.Osdm.Attribute FindAttribute(GalbeRel.Osdm.AttributeDefinition attribDef, int index)
		{
			_initSwAttributes();
			int num = 0;
			for (int i = 0; i < _swAttributes.Count; i++)
			{
				if (_swAttributes[i] is GalbeRel.Osdm.Attribute attribute && (object)attribute.InqDefinition() == attribDef)
				{
					if (index == num)
					{
						return attribute;
					}
					num++;
				}
			}
			System.GC.KeepAlive(this);
			return null;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual IAttribute InqIAttribute(string attribName)
		{
			return InqAttribute(attribName);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual IAttributeArray InqIAttributes()
		{
			return InqAttributes();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual IAttribute AddIAttribute(string attribName)
		{
			return AddAttribute(attribName);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual IAttribute AddITransientAttribute(string attribName)
		{
			return AddTransientAttribute(attribName);
		}

		/// <summary>
		/// The managed list is updated only if it exists, then the attribute is removed natively by
		/// name. An unknown name is reported by the native result code.
		/// </summary>
		public virtual unsafe void RemoveAttribute(string attribName)
		{
			if (_swAttributes != null)
			{
				GalbeRel.Osdm.Attribute attribute = InqAttribute(attribName);
				if (attribute != null)
				{
					_unregisterSwAttribute(attribute);
				}
			}
			GalbeRel.Internal.CAPI_ENTITY* partner = getPartner();
			IntPtr intPtr = Marshal.StringToHGlobalUni(attribName);
			GalbeRel.Internal.CAPI_RESULT cAPI_RESULT = global::Module1.CAPI_RemoveEntityAttribute(partner, (char*)intPtr.ToPointer());
			Marshal.FreeHGlobal(intPtr);
			if (cAPI_RESULT != 0)
			{
				global::Module1.RaiseOsdmError(cAPI_RESULT, "Attribute could not be removed from entity.");
			}
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// The setter passes the value unchanged to native code. The error message appends it, for
		/// example "…to False".
		/// </summary>
		[Description("Set(only true is valid) and inquire the modification state of the entity.")]
		public virtual unsafe bool Modified
		{
			get
			{
				unsafe
				{
					bool value;
					CAPI_RESULT result = Module1.CAPI_InqEntityModified(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in Entity.get_Modified");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				GalbeRel.Internal.CAPI_RESULT cAPI_RESULT = global::Module1.CAPI_SetEntityModified(getPartner(), value);
				if (cAPI_RESULT != 0)
				{
					global::Module1.RaiseOsdmError(cAPI_RESULT, "Could not set entity's modified state to " + value);
				}
				System.GC.KeepAlive(this);
			}
		}

		[Description("Is the entity modifiable or read-only?")]
		public virtual bool Modifiable
		{
			get
			{
				unsafe
				{
					bool value;
					CAPI_RESULT result = Module1.CAPI_InqEntityModifiable(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in Entity.get_Modifiable");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		public virtual unsafe AttributeArray InqAttributes()
		{
			IntPtr[] items;
			CAPI_RESULT result = Module1.CAPI_InqEntityAttributes(getPartner(), out items);
			if (result != CAPI_RESULT.CAPI_SUCCESS)
			{
				Module1.RaiseOsdmError(result, "Error in Entity.InqAttributes");
			}
			Attribute[] wrapped = new Attribute[items.Length];
			for (int i = 0; i < items.Length; i++)
			{
				wrapped[i] = UniqueBase.createObject((CAPI_UNIQUE_BASE*)items[i]) as Attribute;
			}
			GC.KeepAlive(this);
			return new AttributeArray(wrapped);
		}


		[Description("Attribute of that name, or null.")]
		public virtual unsafe GalbeRel.Osdm.Attribute InqAttribute(string attribName)
		{
			IntPtr item;
			CAPI_RESULT result = Module1.CAPI_InqEntityAttribute(getPartner(), attribName, out item);
			if (result != CAPI_RESULT.CAPI_SUCCESS)
			{
				Module1.RaiseOsdmError(result, "Error in Entity.InqAttribute");
			}
			GalbeRel.Osdm.Attribute wrapped = item == IntPtr.Zero ? null : UniqueBase.createObject((CAPI_UNIQUE_BASE*)item) as GalbeRel.Osdm.Attribute;
			GC.KeepAlive(this);
			return wrapped;
		}

		[Description("Add a persistent attribute.")]
		public virtual unsafe GalbeRel.Osdm.Attribute AddAttribute(string attribName)
		{
			IntPtr item;
			CAPI_RESULT result = Module1.CAPI_EntityAddAttribute(getPartner(), attribName, true, out item);
			if (result != CAPI_RESULT.CAPI_SUCCESS)
			{
				Module1.RaiseOsdmError(result, "Error in Entity.AddAttribute");
			}
			GalbeRel.Osdm.Attribute wrapped = item == IntPtr.Zero ? null : UniqueBase.createObject((CAPI_UNIQUE_BASE*)item) as GalbeRel.Osdm.Attribute;
			GC.KeepAlive(this);
			return wrapped;
		}

		[Description("Add a transient attribute.")]
		public virtual unsafe GalbeRel.Osdm.Attribute AddTransientAttribute(string attribName)
		{
			IntPtr item;
			CAPI_RESULT result = Module1.CAPI_EntityAddAttribute(getPartner(), attribName, false, out item);
			if (result != CAPI_RESULT.CAPI_SUCCESS)
			{
				Module1.RaiseOsdmError(result, "Error in Entity.AddTransientAttribute");
			}
			GalbeRel.Osdm.Attribute wrapped = item == IntPtr.Zero ? null : UniqueBase.createObject((CAPI_UNIQUE_BASE*)item) as GalbeRel.Osdm.Attribute;
			GC.KeepAlive(this);
			return wrapped;
		}

		/// <summary>
		/// Creates the list of managed attribute wrappers on first use, with the entity's attributes
		/// that were made from a definition.
		/// </summary>
		internal void _initSwAttributes()
		{
			// InqDefinition reads each attribute's reserved parameter, so plain attributes, and
			// those whose definition name is not registered in this process, are left out.
			if (_swAttributes == null)
			{
				_swAttributes = new ArrayList();
				foreach (GalbeRel.Osdm.Attribute attribute in InqAttributes())
				{
					if (attribute.InqDefinition() != null)
					{
						_swAttributes.Add((object)attribute);
					}
				}
			}
			System.GC.KeepAlive(this);
		}
	}
}
