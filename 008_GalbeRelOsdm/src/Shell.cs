/*
 * Wraps a native shell handle. It lists the shell's faces, finds its owning body and gets its
 * bounding box. Editor-hidden I-prefixed forwarders return these through COM interfaces. Each
 * typed member makes one Module1 call with the partner pointer, reports failures via
 * Module1.RaiseOsdmError and keeps the wrapper alive with GC.KeepAlive.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using GalbeRel.Internal;

namespace GalbeRel.Osdm
{
	[ClassInterface(ClassInterfaceType.AutoDispatch)]
	[ComVisible(true)]
	[Description("Class to access the shells of a body.")]
	[Guid("6D1BFF64-7B54-42b4-AEF3-315BECED27AF")]
	public partial class Shell : Entity, IShell
	{
		// constructor
		static Shell()
		{
			// The shell factory is added only inside the server.
			if (Base.RunningInServer())
				init();
		}

		// called from static constructor, registers the virtual constructor
		private static unsafe void init()
		{
			UniqueBase.virtual_ctor e = new UniqueBase.virtual_ctor(create);
			cdecl.add_object_vtor_in_type_store(OsdmMgr.getInstance().add_object_vctor(e), "Shell");
		}

		// called by vector at UniqueBase creation, replaces reflection check for constructor
		static unsafe UniqueBase create(CAPI_UNIQUE_BASE* handle)
		{
			// The generic handle is taken to be a CAPI_SHELL. No kind check is made.
			return new Shell((CAPI_SHELL*)handle);
		}

		// constructor called by managed runtime
		private protected unsafe Shell(CAPI_SHELL* partner) : base((CAPI_ENTITY*)partner)
		{
		}

#pragma warning disable 0108
		// return partner object
		private protected unsafe CAPI_SHELL* getPartner()
		{
			// Entity is the direct base, so base.getPartner reaches it without a cast.
			return (CAPI_SHELL*)base.getPartner();
		}
#pragma warning restore 0108

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Description("Array of face interfaces.")]
		public virtual IFaceArray InqIFaces()
		{
			return InqFaces();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Description("Interface pointer to the owning body of the shell")]
		public virtual IBody InqIBody()
		{
			return InqBody();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual IBox3D IBoundingBox
		{
			get
			{
				return BoundingBox;
			}
		}

		/// <summary>
		/// Face handles are wrapped in native order into a FaceArray. An empty native result gives
		/// an empty array.
		/// </summary>
		public virtual unsafe FaceArray InqFaces()
		{
			IntPtr[] items;
			CAPI_RESULT result = Module1.CAPI_InqShellFaces(getPartner(), out items);
			if (result != CAPI_RESULT.CAPI_SUCCESS)
			{
				Module1.RaiseOsdmError(result, "Error in Shell.InqFaces");
			}
			Face[] wrapped = new Face[items.Length];
			for (int i = 0; i < items.Length; i++)
			{
				// A wrapper that is not a Face leaves null in that slot.
				wrapped[i] = UniqueBase.createObject((CAPI_UNIQUE_BASE*)items[i]) as Face;
			}
			GC.KeepAlive(this);
			return new FaceArray(wrapped);
		}

		public virtual unsafe Body InqBody()
		{
			IntPtr item;
			CAPI_RESULT result = Module1.CAPI_InqShellBody(getPartner(), out item);
			if (result != CAPI_RESULT.CAPI_SUCCESS)
			{
				Module1.RaiseOsdmError(result, "Error in Shell.InqBody");
			}
			GC.KeepAlive(this);
			// The as cast returns null if the wrapped owner is not a Body.
			return UniqueBase.createObject((CAPI_UNIQUE_BASE*)item) as Body;
		}


		[Description("Bounding box of the shell.")]
		public virtual unsafe Box3D BoundingBox
		{
			get
			{
				IntPtr item;
				CAPI_RESULT result = Module1.CAPI_InqShellBoundingBox(getPartner(), out item);
				if (result != CAPI_RESULT.CAPI_SUCCESS)
				{
					Module1.RaiseOsdmError(result, "Error in Shell.BoundingBox");
				}
				// A zero handle gives null. Any other handle becomes a Box3D without going through
				// createObject.
				Box3D wrapped = item == IntPtr.Zero ? null : new Box3D((CAPI_BOX3D*)item);
				GC.KeepAlive(this);
				return wrapped;
			}
		}
	}
}
