/*
 * Wraps a native 3D document handle as a COM-visible managed object. In a server process the
 * static constructor registers create with OsdmMgr, so that native handles can be turned into
 * Document3D instances. The methods query the native side through Module1 for the viewports, the
 * active viewport and the root component, and they create selection items. The I-prefixed members
 * forward to the typed methods for interface callers. Each native call is followed by
 * GC.KeepAlive(this), so the wrapper stays reachable until the call that used its partner pointer
 * has returned.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using GalbeRel.Osdm;
using System.ComponentModel;

#pragma warning disable 1591

namespace GalbeRel.Osdm
{
	/// <summary>
	/// GalbeRel Modeling 3D Document class.
	/// </summary>
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.AutoDispatch)]
	[Guid("EB8D269A-116A-41f0-8455-73D21E90DEDE")]
	[Description(@"3D model document in GalbeRel Modeling.")]
	public partial class Document3D : Document, IDocument3D
	{
		static GCHandle pinnedTriggerComponentChangedreference;
		private static Document3D singleDoc;

		/// <summary>
		/// Runs once before Document3D is first used; the factory is registered only when
		/// Base.RunningInServer reports true.
		/// </summary>
		static Document3D()
		{
			singleDoc = null;
			// activate only for OsdmServer processes
			if (Base.RunningInServer())
			{
				init();
			}
		}

		static unsafe void init()
		{
			// The delegate lets OsdmMgr build a Document3D around a native partner; the value that
			// add_object_vctor returns is passed to Module1.set_Document3D_constructor.
			GalbeRel.Osdm.UniqueBase.virtual_ctor cons = new GalbeRel.Osdm.UniqueBase.virtual_ctor(create);
			Module1.set_Document3D_constructor(OsdmMgr.getInstance().add_object_vctor(cons));

            try
            {
             }
             catch (System.Exception ) // MaxMem-Exception
             {
                Module1.RaiseLastOsdmError("Exception while initializing Document3D events.");
             }

		}

		/// <summary>
		/// Factory behind the registered delegate; the incoming partner is cast without a check, so
		/// the caller must pass a 3D document handle.
		/// </summary>
		unsafe static UniqueBase create(GalbeRel.Internal.CAPI_UNIQUE_BASE* partner)
		{
			return new Document3D((GalbeRel.Internal.CAPI_3DDOCUMENT*)partner);
		}

		void ClearSingleDoc()
		{
			if (singleDoc != null)
				singleDoc = null;
		}

		// to connect to Triggers:
		unsafe internal static void triggerComponentChanged(GalbeRel.Internal.CAPI_COMPONENT* component) { }

		unsafe private protected Document3D(GalbeRel.Internal.CAPI_3DDOCUMENT * partner)
			: base((GalbeRel.Internal.CAPI_DOCUMENT *)partner) 
		{ singleDoc = null; }

		/// <summary>
		/// Typed view of the partner pointer, valid because the constructor passed a
		/// CAPI_3DDOCUMENT up through the base chain.
		/// </summary>
		unsafe private protected new GalbeRel.Internal.CAPI_3DDOCUMENT* getPartner()
		{
			return (GalbeRel.Internal.CAPI_3DDOCUMENT *)base.getPartner();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Description(@"Inquire the root component of the 3D model structure.")]
        public virtual IComponent InqIRootComponent()
        {
            return InqRootComponent();
        }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual ISelectionItem CreateISelectionItem(string pathString)
		{
			return CreateSelectionItem(pathString);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Description(@"ViewportArray of viewports")]
		public virtual IViewportArray InqIViewports()
		{
			return InqViewports();
		}

		[Description(@"ViewportArray of viewports")]
		unsafe public new ViewportArray InqViewports()
		{
			// A null array from the native side gives a null result rather than an empty
			// ViewportArray.
			GalbeRel.Internal.CAPI_VIEWPORT_ARRAY* viewports = Module1.CAPI_InqDocumentViewports(getPartner());
			if (viewports==null)
			{
				GC.KeepAlive(this);
				return null;
			}
			// The managed array is built before the native one is released and deleted, so the
			// wrap must stay ahead of those two calls.
			ViewportArray vpArray = Module1.WrapViewportArray(viewports);
			Module1.CAPI_ReleaseViewportArray (viewports);
			Module1.delete (viewports );
			GC.KeepAlive(this);
			return vpArray;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Description(@"Current active viewport")]
		public virtual IViewport IActiveViewport
		{
			get { return ActiveViewport; }
		}

		[Description(@"Current active Viewport.")]
		unsafe public new Viewport ActiveViewport
		{
			get
			{
				GalbeRel.Internal.CAPI_VIEWPORT* vp = Module1.CAPI_InqDocumentActiveViewport(getPartner());
				Viewport res = null;
				if (vp != null)
				{
					// The as cast gives null when the object created for the handle is not a
					// Viewport.
					res = UniqueBase.createObject((GalbeRel.Internal.CAPI_UNIQUE_BASE*)vp) as Viewport;
				}
				GC.KeepAlive(this);
                return res;
            }
        }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual ISelectionItem CreateISelectionItem2(string pathString, ISelectable selectableEntity)
		{
			return CreateSelectionItem(pathString, selectableEntity);
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose ([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (false==disposing)
			{
				try
				{
				ClearSingleDoc ();
				}
				finally
				{
					// The finally makes the base release run even if clearing the shared field
					// throws.
					base.Dispose ( false );
				}
			}
		}

		public virtual unsafe Component InqRootComponent()
		{
			IntPtr item;
			GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqDocument3DRootComponent(getPartner(), out item);
			if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
			{
				// Any result other than CAPI_SUCCESS is reported through RaiseOsdmError under this
				// method's name.
				Module1.RaiseOsdmError(result, "Error in Document3D.InqRootComponent");
			}
			GC.KeepAlive(this);
			return UniqueBase.createObject((GalbeRel.Internal.CAPI_UNIQUE_BASE*)item) as Component;
		}


		[Description("Create a selection item from its path string.")]
		public virtual unsafe SelectionItem CreateSelectionItem(string pathString)
		{
			IntPtr item;
			GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_Document3DCreateSelectionItem(getPartner(), pathString, null, out item);
			if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
			{
				Module1.RaiseOsdmError(result, "Error in Document3D.CreateSelectionItem");
			}
			// A success with a zero handle gives null instead of a wrapper around nothing.
			SelectionItem wrapped = item == IntPtr.Zero ? null : new SelectionItem((GalbeRel.Internal.CAPI_SELECTION_ITEM*)item);
			GC.KeepAlive(this);
			return wrapped;
		}

		[Description("Create a selection item for an entity on a component path.")]
		public virtual unsafe SelectionItem CreateSelectionItem(string pathString, ISelectable selectableEntity)
		{
			IntPtr item;
			// A null selectable passes a null partner, as the one-argument overload does; any
			// other value must derive from Base for the cast.
			GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_Document3DCreateSelectionItem(getPartner(), pathString, selectableEntity == null ? null : ((Base)selectableEntity).getPartner(), out item);
			if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
			{
				Module1.RaiseOsdmError(result, "Error in Document3D.CreateSelectionItem");
			}
			SelectionItem wrapped = item == IntPtr.Zero ? null : new SelectionItem((GalbeRel.Internal.CAPI_SELECTION_ITEM*)item);
			GC.KeepAlive(this);
			return wrapped;
		}
	}
}
