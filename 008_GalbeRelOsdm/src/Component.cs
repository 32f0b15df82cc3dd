/*
 * Wraps a native component, a node of a part/assembly tree, and exposes its children, parents,
 * instances, content, coordinate systems, bounding box, transform and lookup by unique ID. Native
 * pointers from these queries become wrappers through UniqueBase.createObject; the box and the
 * transform are the exceptions and are wrapped directly. The I-prefixed members return the same
 * objects typed as interfaces for COM. Native change notifications arrive through a static
 * callback registered in the static constructor. That callback finds the component's wrapper and
 * raises ComponentChangedEvent on it.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using GalbeRel.Internal;

namespace GalbeRel.Osdm
{
	//
	// Base object to built part/assembly structures.
	//
	[ComVisible(true)]
	[ComSourceInterfaces(typeof(IComponentEvents))]
	[ClassInterface(ClassInterfaceType.AutoDispatch)]
	[Description("Base object for part/assembly structure.")]
	[Guid("AA47D552-75D5-470d-A47D-15A3C3A2A1CC")]
	public partial class Component : Entity, IComponent, ISelectable
	{
		/// <summary>
		/// Holds the registered callback delegate so it stays alive while native code may still
		/// call it.
		/// </summary>
		private static GCHandle triggerComponentChangedreference 
						= new GCHandle();

		#region Constructors, Destructor
		static Component()
		{
			triggerComponentChangedreference = new GCHandle();
			// The native change callback is registered only when RunningInServer returns true.
			if (RunningInServer())
			{
				init();
			}
		}

		private static unsafe void init()
		{
			triggerComponentChangedDelegate ComponentChanged_delegate = new triggerComponentChangedDelegate(triggerComponentChanged);
			// The delegate is held in a GCHandle before it is handed to native code; otherwise
			// only the native side would refer to it, and the garbage collector could reclaim it
			// and leave a dangling callback.
			triggerComponentChangedreference = GCHandle.Alloc(ComponentChanged_delegate);	
			Module1.subscribeComponentModified(ComponentChanged_delegate);

		}

		/// <summary>
		/// Called from native code with the pointer of the component that changed.
		/// </summary>
		private static unsafe void triggerComponentChanged(CAPI_COMPONENT* comp)
		{

            // Counted before the lookup, so the counter also includes notifications for components
            // that have no Component wrapper.
            Module1.componentChangedCount++;
			// Uses searchObject rather than createObject; when this yields nothing that is a
			// Component, the notification is dropped without raising an event.
			Component my_owner = UniqueBase.searchObject((CAPI_UNIQUE_BASE*)comp) as Component;

			// Exceptions thrown by event handlers are swallowed here so they do not travel back
			// through the native callback.
			try
			{
				if (my_owner != null)
				{
					my_owner.raise_ComponentChangedEvent(my_owner);
				}
			}
			catch (Exception)
			{
			}

		}


		private protected unsafe Component(CAPI_COMPONENT *partner)
			: base((CAPI_ENTITY*)partner)
		{
		}
		#endregion

		private protected unsafe CAPI_COMPONENT* getPartner()
		{
			return (CAPI_COMPONENT*)(void*)base.getPartner();
		}



		#region Events

		private ComponentChangedEventDelegate componentChangedEvent;

		public event ComponentChangedEventDelegate ComponentChangedEvent
		{
			// Synchronized locks on this instance, so concurrent subscribe and unsubscribe calls
			// cannot lose each other's delegates while combining.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				componentChangedEvent = (ComponentChangedEventDelegate) System.Delegate.Combine(componentChangedEvent, value);
				GC.KeepAlive(this);
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				componentChangedEvent = (ComponentChangedEventDelegate)
					System.Delegate.Remove(componentChangedEvent, value);
				GC.KeepAlive(this);
			}
		}

		[SpecialName]
		protected void raise_ComponentChangedEvent(object value0)
		{

            // The field is copied to a local first, so a handler removed on another thread between
            // the null check and the call cannot turn the call into a null dereference.
            ComponentChangedEventDelegate _eventHandler = componentChangedEvent;
			if (_eventHandler != null)
			{
				_eventHandler(value0);
			}
		}
		#endregion



		/// <summary>
		/// The I-prefixed members serve COM clients and forward to the strongly typed members
		/// below; they are hidden from editor browsing.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual IComponentArray InqIChildren()
		{

			return InqChildren();
		}


		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual ITransform3D ITransform
		{
			get
			{

				return Transform;
			}
		}


		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual IEntity InqIEntityByUniqueID([MarshalAs(UnmanagedType.BStr)] String ID, [MarshalAs(UnmanagedType.U1)]Boolean contents)
		{

			IEntity _retval = InqEntityByUniqueID(ID, contents);
			return _retval;
		}

		[Description("CoordinateSystemArray of coordinate systems")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual ICoordinateSystemArray InqICoordinateSystems()
		{			
			ICoordinateSystemArray _retval = InqCoordinateSystems();
			return _retval;
		}


		[EditorBrowsable(EditorBrowsableState.Never)]
		[Description("ComponentArray of parent components")]
		public virtual IComponentArray InqIParents()
		{

			return InqParents();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
        [Description("Inquire a list of all component instances.")]
		public virtual IComponentArray InqIInstances()
		{

			IComponentArray _retval = InqInstances();
			return _retval;
		}

        [Description("Inquire a list of all component instances.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
        public virtual IComponentContent InqIContent()
        {

			IComponentContent _retval = InqContent();
			return _retval;
		}


		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual IBox3D IBoundingBox
		{
			get
			{
				return BoundingBox;
			}
		}

		public virtual LoadStatus InqLoadStatus()
		{
			unsafe
			{
				LoadStatus value;
				CAPI_RESULT result = Module1.CAPI_InqComponentInqLoadStatus(getPartner(), out value);
				if (result != CAPI_RESULT.CAPI_SUCCESS)
				{
					Module1.RaiseOsdmError(result, "Error in Component.InqLoadStatus");
				}
				GC.KeepAlive(this);
				return value;
			}
		}

		public virtual bool IsSelective()
		{
			unsafe
			{
				bool value;
				CAPI_RESULT result = Module1.CAPI_InqComponentIsSelective(getPartner(), out value);
				if (result != CAPI_RESULT.CAPI_SUCCESS)
				{
					Module1.RaiseOsdmError(result, "Error in Component.IsSelective");
				}
				GC.KeepAlive(this);
				return value;
			}
		}

		public virtual bool IsShared()
		{
			unsafe
			{
				bool value;
				CAPI_RESULT result = Module1.CAPI_InqComponentIsShared(getPartner(), out value);
				if (result != CAPI_RESULT.CAPI_SUCCESS)
				{
					Module1.RaiseOsdmError(result, "Error in Component.IsShared");
				}
				GC.KeepAlive(this);
				return value;
			}
		}

		[Description("Component name")]
		public virtual string Name
		{
			get
			{
				unsafe
				{
					string value;
					// The name is read from the native component on every access and is not
					// cached.
					CAPI_RESULT result = Module1.CAPI_InqComponentName(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in Component.get_Name");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		/// <summary>
		/// Each raw pointer is wrapped through createObject, and the as-cast leaves a null slot for
		/// any pointer that does not produce a Component; an empty native list gives an empty
		/// ComponentArray.
		/// </summary>
		public virtual unsafe ComponentArray InqChildren()
		{
			IntPtr[] items;
			CAPI_RESULT result = Module1.CAPI_InqComponentChildren(getPartner(), out items);
			if (result != CAPI_RESULT.CAPI_SUCCESS)
			{
				Module1.RaiseOsdmError(result, "Error in Component.InqChildren");
			}
			Component[] wrapped = new Component[items.Length];
			for (int i = 0; i < items.Length; i++)
			{
				wrapped[i] = UniqueBase.createObject((CAPI_UNIQUE_BASE*)items[i]) as Component;
			}
			// KeepAlive comes after the wrapping loop, so this wrapper stays reachable through the
			// loop as well as the native call.
			GC.KeepAlive(this);
			return new ComponentArray(wrapped);
		}

		public virtual unsafe CoordinateSystemArray InqCoordinateSystems()
		{
			IntPtr[] items;
			CAPI_RESULT result = Module1.CAPI_InqComponentCoordinateSystems(getPartner(), out items);
			if (result != CAPI_RESULT.CAPI_SUCCESS)
			{
				Module1.RaiseOsdmError(result, "Error in Component.InqCoordinateSystems");
			}
			CoordinateSystem[] wrapped = new CoordinateSystem[items.Length];
			for (int i = 0; i < items.Length; i++)
			{
				wrapped[i] = UniqueBase.createObject((CAPI_UNIQUE_BASE*)items[i]) as CoordinateSystem;
			}
			GC.KeepAlive(this);
			return new CoordinateSystemArray(wrapped);
		}

		/// <summary>
		/// Parents and instances follow the same wrap-and-cast pattern as InqChildren.
		/// </summary>
		public virtual unsafe ComponentArray InqParents()
		{
			IntPtr[] items;
			CAPI_RESULT result = Module1.CAPI_InqComponentParents(getPartner(), out items);
			if (result != CAPI_RESULT.CAPI_SUCCESS)
			{
				Module1.RaiseOsdmError(result, "Error in Component.InqParents");
			}
			Component[] wrapped = new Component[items.Length];
			for (int i = 0; i < items.Length; i++)
			{
				wrapped[i] = UniqueBase.createObject((CAPI_UNIQUE_BASE*)items[i]) as Component;
			}
			GC.KeepAlive(this);
			return new ComponentArray(wrapped);
		}

		public virtual unsafe ComponentArray InqInstances()
		{
			IntPtr[] items;
			CAPI_RESULT result = Module1.CAPI_InqComponentInstances(getPartner(), out items);
			if (result != CAPI_RESULT.CAPI_SUCCESS)
			{
				Module1.RaiseOsdmError(result, "Error in Component.InqInstances");
			}
			Component[] wrapped = new Component[items.Length];
			for (int i = 0; i < items.Length; i++)
			{
				wrapped[i] = UniqueBase.createObject((CAPI_UNIQUE_BASE*)items[i]) as Component;
			}
			GC.KeepAlive(this);
			return new ComponentArray(wrapped);
		}

		/// <summary>
		/// Unlike the other single-object queries here, the pointer is passed straight to
		/// createObject without first being checked against zero.
		/// </summary>
		public virtual unsafe ComponentContent InqContent()
		{
			IntPtr item;
			CAPI_RESULT result = Module1.CAPI_InqComponentContent(getPartner(), out item);
			if (result != CAPI_RESULT.CAPI_SUCCESS)
			{
				Module1.RaiseOsdmError(result, "Error in Component.InqContent");
			}
			GC.KeepAlive(this);
			return UniqueBase.createObject((CAPI_UNIQUE_BASE*)item) as ComponentContent;
		}


		[Description("Bounding box of the component.")]
		public virtual unsafe Box3D BoundingBox
		{
			get
			{
				IntPtr item;
				CAPI_RESULT result = Module1.CAPI_InqComponentBoundingBox(getPartner(), out item);
				if (result != CAPI_RESULT.CAPI_SUCCESS)
				{
					Module1.RaiseOsdmError(result, "Error in Component.BoundingBox");
				}
				// A zero pointer gives null; otherwise a new Box3D is built directly around the
				// pointer rather than through createObject, so each read produces a separate
				// wrapper.
				Box3D wrapped = item == IntPtr.Zero ? null : new Box3D((CAPI_BOX3D*)item);
				GC.KeepAlive(this);
				return wrapped;
			}
		}

		[Description("Transformation of the component relative to its parent.")]
		public virtual unsafe Transform3D Transform
		{
			get
			{
				IntPtr item;
				CAPI_RESULT result = Module1.CAPI_InqComponentTransform(getPartner(), out item);
				if (result != CAPI_RESULT.CAPI_SUCCESS)
				{
					Module1.RaiseOsdmError(result, "Error in Component.Transform");
				}
				// Same as the bounding box: null for a zero pointer, otherwise a new Transform3D
				// around the returned pointer on every read.
				Transform3D wrapped = item == IntPtr.Zero ? null : new Transform3D((CAPI_TRANSFORM3D*)item);
				GC.KeepAlive(this);
				return wrapped;
			}
		}

		[Description("Find an entity of the component by its unique ID.")]
		public virtual unsafe Entity InqEntityByUniqueID(String ID, [MarshalAs(UnmanagedType.U1)] Boolean contents)
		{
			IntPtr item;
			// The contents flag is forwarded unchanged to the native search; a zero result pointer
			// yields null.
			CAPI_RESULT result = Module1.CAPI_InqComponentEntityByUniqueID(getPartner(), ID, contents, out item);
			if (result != CAPI_RESULT.CAPI_SUCCESS)
			{
				Module1.RaiseOsdmError(result, "Error in Component.InqEntityByUniqueID");
			}
			Entity wrapped = item == IntPtr.Zero ? null : UniqueBase.createObject((CAPI_UNIQUE_BASE*)item) as Entity;
			GC.KeepAlive(this);
			return wrapped;
		}
	}
}
