/*
 * Wraps one native attribute, a named set of key-value parameters owned by an entity, and forwards
 * most members to native calls on the pointer from getPartner. Each native call's result code is
 * checked, and a nonzero code goes to Module1.RaiseOsdmError. GC.KeepAlive(this) keeps the
 * wrapper, and the native reference it holds, alive until the call has returned. In the server
 * process, the static constructor registers create as the factory that UniqueBase.createObject
 * uses for native attributes. The link to an AttributeDefinition is the reserved string parameter
 * API_AttributeDefinition, which InqDefinition turns back into the registered definition object.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using GalbeRel.Internal;
using vc.cppcli.attributes.ag;
namespace GalbeRel.Osdm
{
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.AutoDispatch)]
	[Guid("70CBB44D-CBFE-4b98-BFE2-B34AB7295BE1")]
	[Description("")]
	public partial class Attribute : GalbeRel.Osdm.UniqueBase, GalbeRel.Osdm.IAttribute
	{
		/// <summary>
		/// Registration happens only when RunningInServer is true. Outside that process this class
		/// registers no factory, so native attributes are not mapped to it from here.
		/// </summary>
		static Attribute()
		{
			if (RunningInServer())
			{
				init();
			}
		}

		/// <summary>
		/// Keeps create as a virtual_ctor delegate and hands it to OsdmMgr.add_object_vctor.
		/// Whatever that returns is passed to Module1.set_Attribute_constructor, which ties the
		/// native attribute type to this factory.
		/// </summary>
		private static unsafe void init()
		{
			GalbeRel.Osdm.UniqueBase.virtual_ctor createdFuncPtr = create;
			global::Module1.set_Attribute_constructor(OsdmMgr.getInstance().add_object_vctor(createdFuncPtr));
		}

		/// <summary>
		/// The factory called through virtual_ctor. It casts the generic partner to an attribute
		/// partner, so it must only be given pointers to native attributes.
		/// </summary>
		private static unsafe GalbeRel.Osdm.UniqueBase create(GalbeRel.Internal.CAPI_UNIQUE_BASE* partner)
		{
			return new GalbeRel.Osdm.Attribute((GalbeRel.Internal.CAPI_ATTRIBUTE*)partner);
		}

		/// <summary>
		/// Instances come only from create or from derived classes; the partner is passed up
		/// unchanged to Base, which keeps it.
		/// </summary>
		private protected unsafe Attribute(GalbeRel.Internal.CAPI_ATTRIBUTE* partner)
			: base((GalbeRel.Internal.CAPI_UNIQUE_BASE*)partner)
		{
		}

		/// <summary>
		/// Narrows the pointer kept in Base. Base.getPartner raises an error instead of returning a
		/// pointer once the partner has been released.
		/// </summary>
		private protected unsafe GalbeRel.Internal.CAPI_ATTRIBUTE* getPartner()
		{
			return (GalbeRel.Internal.CAPI_ATTRIBUTE*)base.getPartner();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual IAttributeDefinition InqIDefinition()
		{
			return InqDefinition();
		}

		/// <summary>
		/// Returns null for a plain attribute that has no API_AttributeDefinition parameter. It
		/// also returns null when the stored name is not registered in this process, because the
		/// lookup below never creates a definition.
		/// </summary>
		public GalbeRel.Osdm.AttributeDefinition InqDefinition()
		{
			AttributeParameter attributeParameter = InqParameter("API_AttributeDefinition");
			if (attributeParameter == null)
			{
				return null;
			}
			// The parameter exists but its value cannot be read as a string, which is reported as
			// an error rather than as "no definition".
			string stringValue = attributeParameter.GetStringValue();
			if (stringValue == null)
			{
				global::Module1.RaiseOsdmError((CAPI_RESULT)1, "Cannot inquire string value of attribute definition");
			}
			// mayCreate is false, so an unknown name gives null and leaves the definition table
			// unchanged.
			GalbeRel.Osdm.AttributeDefinition result = GalbeRel.Osdm.AttributeDefinition._getDefinitionHelper(stringValue, false);
			System.GC.KeepAlive(this);
			return result;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual IAttributeParameter InqIParameter(string key)
		{
			return InqParameter(key);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual IAttributeParameterArray InqIParameters()
		{
			return InqParameters();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual IAttributeParameter AddIParameter(string key)
		{
			return AddParameter(key);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual IEntity InqIOwner()
		{
			return InqOwner();
		}

		/// <summary>
		/// The owner is looked up while the native attribute still exists. The wrapper is taken out
		/// of the owner's managed list first, so FindAttribute no longer returns it. Only after
		/// that is the native object destroyed.
		/// </summary>
		public virtual unsafe void Destroy()
		{
			GalbeRel.Osdm.Entity entity = InqOwner();
			if (entity != null)
			{
				entity._unregisterSwAttribute(this);
			}
			GalbeRel.Internal.CAPI_RESULT cAPI_RESULT = global::Module1.CAPI_DestroyAttribute(getPartner());
			if (cAPI_RESULT != 0)
			{
				global::Module1.RaiseOsdmError(cAPI_RESULT, "Attribute could not be deleted.");
			}
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// The getter reads the value through an out parameter. The setter casts the public enum to
		/// the internal one by numeric value, so both enums must keep the same numbers. The three
		/// properties that follow work the same way.
		/// </summary>
		public virtual unsafe GalbeRel.Osdm.MergeBehavior BehaviorOnMerge
		{
			get
			{
				unsafe
				{
					MergeBehavior value;
					CAPI_RESULT result = Module1.CAPI_InqAttributeBehaviorOnMerge(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in Attribute.get_BehaviorOnMerge");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
			set
			{
				GalbeRel.Internal.CAPI_RESULT cAPI_RESULT = global::Module1.CAPI_SetAttributeBehaviorOnMerge(getPartner(), (GalbeRel.Internal.MergeBehavior)value);
				if (cAPI_RESULT != 0)
				{
					global::Module1.RaiseOsdmError(cAPI_RESULT, "Attribute's merge behavior could not be set.");
				}
				System.GC.KeepAlive(this);
			}
		}

		public virtual unsafe GalbeRel.Osdm.CopyBehavior BehaviorOnCopy
		{
			get
			{
				unsafe
				{
					CopyBehavior value;
					CAPI_RESULT result = Module1.CAPI_InqAttributeBehaviorOnCopy(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in Attribute.get_BehaviorOnCopy");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
			set
			{
				GalbeRel.Internal.CAPI_RESULT cAPI_RESULT = global::Module1.CAPI_SetAttributeBehaviorOnCopy(getPartner(), (GalbeRel.Internal.CopyBehavior)value);
				if (cAPI_RESULT != 0)
				{
					global::Module1.RaiseOsdmError(cAPI_RESULT, "Attribute's copy behavior could not be set.");
				}
				System.GC.KeepAlive(this);
			}
		}

		public virtual unsafe GalbeRel.Osdm.SplitBehavior BehaviorOnSplit
		{
			get
			{
				unsafe
				{
					SplitBehavior value;
					CAPI_RESULT result = Module1.CAPI_InqAttributeBehaviorOnSplit(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in Attribute.get_BehaviorOnSplit");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
			set
			{
				GalbeRel.Internal.CAPI_RESULT cAPI_RESULT = global::Module1.CAPI_SetAttributeBehaviorOnSplit(getPartner(), (GalbeRel.Internal.SplitBehavior)value);
				if (cAPI_RESULT != 0)
				{
					global::Module1.RaiseOsdmError(cAPI_RESULT, "Attribute's split behavior could not be set.");
				}
				System.GC.KeepAlive(this);
			}
		}

		public virtual unsafe GalbeRel.Osdm.TransformBehavior BehaviorOnTransform
		{
			get
			{
				unsafe
				{
					TransformBehavior value;
					CAPI_RESULT result = Module1.CAPI_InqAttributeBehaviorOnTransform(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in Attribute.get_BehaviorOnTransform");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
			set
			{
				GalbeRel.Internal.CAPI_RESULT cAPI_RESULT = global::Module1.CAPI_SetAttributeBehaviorOnTransform(getPartner(), (GalbeRel.Internal.TransformBehavior)value);
				if (cAPI_RESULT != 0)
				{
					global::Module1.RaiseOsdmError(cAPI_RESULT, "Attribute's transform behavior could not be set.");
				}
				System.GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// The getter reads PersistenceBehavior directly, while the setter casts to the internal
		/// FilingBehavior by number. A value therefore round-trips only while the numbers of the
		/// two enums line up.
		/// </summary>
		public virtual unsafe GalbeRel.Osdm.PersistenceBehavior Persistence
		{
			get
			{
				unsafe
				{
					PersistenceBehavior value;
					CAPI_RESULT result = Module1.CAPI_InqAttributePersistence(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in Attribute.get_Persistence");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
			set
			{
				GalbeRel.Internal.CAPI_RESULT cAPI_RESULT = global::Module1.CAPI_SetAttributePersistence(getPartner(), (GalbeRel.Internal.FilingBehavior)value);
				if (cAPI_RESULT != 0)
				{
					global::Module1.RaiseOsdmError(cAPI_RESULT, "Attribute's persistence behavior could not be set.");
				}
				System.GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// The name is fixed when the attribute is added to its entity; there is no setter.
		/// </summary>
		[Description("Get the name of this attribute.")]
		public virtual string Name
		{
			get
			{
				unsafe
				{
					string value;
					CAPI_RESULT result = Module1.CAPI_InqAttributeName(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in Attribute.get_Name");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		/// <summary>
		/// Native code returns one pointer per parameter, and each is wrapped by createObject,
		/// which reuses a wrapper that already stands for that pointer. An entry becomes null if
		/// its wrapper is not an AttributeParameter. An attribute without parameters gives an empty
		/// array.
		/// </summary>
		public virtual unsafe AttributeParameterArray InqParameters()
		{
			IntPtr[] items;
			CAPI_RESULT result = Module1.CAPI_InqAttributeParameters(getPartner(), out items);
			if (result != CAPI_RESULT.CAPI_SUCCESS)
			{
				Module1.RaiseOsdmError(result, "Error in Attribute.InqParameters");
			}
			AttributeParameter[] wrapped = new AttributeParameter[items.Length];
			for (int i = 0; i < items.Length; i++)
			{
				wrapped[i] = UniqueBase.createObject((CAPI_UNIQUE_BASE*)items[i]) as AttributeParameter;
			}
			GC.KeepAlive(this);
			return new AttributeParameterArray(wrapped);
		}

		/// <summary>
		/// A zero owner pointer comes back as null, because createObject returns null for a null
		/// source. Destroy relies on this to skip unregistering.
		/// </summary>
		public virtual unsafe Entity InqOwner()
		{
			IntPtr item;
			CAPI_RESULT result = Module1.CAPI_InqAttributeOwner(getPartner(), out item);
			if (result != CAPI_RESULT.CAPI_SUCCESS)
			{
				Module1.RaiseOsdmError(result, "Error in Attribute.InqOwner");
			}
			GC.KeepAlive(this);
			return UniqueBase.createObject((CAPI_UNIQUE_BASE*)item) as Entity;
		}


		[Description("Parameter of that key, or null.")]
		public virtual unsafe AttributeParameter InqParameter(string key)
		{
			IntPtr item;
			CAPI_RESULT result = Module1.CAPI_InqAttributeParameter(getPartner(), key, out item);
			if (result != CAPI_RESULT.CAPI_SUCCESS)
			{
				Module1.RaiseOsdmError(result, "Error in Attribute.InqParameter");
			}
			// A zero pointer means no parameter has that key. That case yields null, not an error.
			AttributeParameter wrapped = item == IntPtr.Zero ? null : UniqueBase.createObject((CAPI_UNIQUE_BASE*)item) as AttributeParameter;
			GC.KeepAlive(this);
			return wrapped;
		}

		/// <summary>
		/// The new parameter has no value yet. Callers such as AttributeDefinition.CreateInstance
		/// set it afterwards.
		/// </summary>
		[Description("Add a parameter to the attribute.")]
		public virtual unsafe AttributeParameter AddParameter(string key)
		{
			IntPtr item;
			CAPI_RESULT result = Module1.CAPI_AttributeAddParameter(getPartner(), key, out item);
			if (result != CAPI_RESULT.CAPI_SUCCESS)
			{
				Module1.RaiseOsdmError(result, "Error in Attribute.AddParameter");
			}
			AttributeParameter wrapped = item == IntPtr.Zero ? null : UniqueBase.createObject((CAPI_UNIQUE_BASE*)item) as AttributeParameter;
			GC.KeepAlive(this);
			return wrapped;
		}
	}
}
