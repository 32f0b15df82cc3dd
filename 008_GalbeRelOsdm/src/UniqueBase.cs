using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using GalbeRel.Internal;
using vc.cppcli.attributes.ag;
namespace GalbeRel.Osdm
{
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	[Guid("982AB031-62C2-4231-8194-8742A1FACE4D")]
	public partial class UniqueBase : GalbeRel.Osdm.Base, GalbeRel.Osdm.IUniqueBase
	{
		/// <summary>
		/// A unique base is also a base, so the pointer is passed up the chain unchanged.
		/// </summary>
		private protected unsafe UniqueBase(GalbeRel.Internal.CAPI_UNIQUE_BASE* partner)
			: base((GalbeRel.Internal.CAPI_BASE*)partner)
		{
		}
		internal static unsafe GalbeRel.Osdm.UniqueBase createObject(GalbeRel.Internal.CAPI_UNIQUE_BASE* src)
		{
			// Always calls the overload with the flag set to true.
			return createObject(src, true);
		}
		/// <summary>
		/// The wrapper of each native object, by its address, while it lives: one native object
		/// has one wrapper.
		/// </summary>
		private static readonly System.Collections.Generic.Dictionary<long, System.WeakReference> wrappers = new System.Collections.Generic.Dictionary<long, System.WeakReference>();

		/// <summary>
		/// The wrapper of src: the one that already stands for it, or a new one made by the factory
		/// its class registered for src's native type. With addToTable false the new wrapper is not
		/// kept for later searches.
		/// </summary>
		internal static unsafe GalbeRel.Osdm.UniqueBase createObject(GalbeRel.Internal.CAPI_UNIQUE_BASE* src, [MarshalAs(UnmanagedType.U1)] bool addToTable)
		{
			if (src == null)
			{
				return null;
			}
			lock (wrappers)
			{
				GalbeRel.Osdm.UniqueBase existing = searchObject(src);
				if (existing != null)
				{
					// The native object already has its wrapper, which holds the reference.
					GalbeRel.Internal.CAPI_BASE_REFCOUNT.release((GalbeRel.Internal.CAPI_BASE_REFCOUNT*)src);
					return existing;
				}
				void* vctor = GalbeRel.Internal.CAPI_UNIQUE_BASE.inq_object_vctor(src);
				if (vctor == null)
				{
					global::Module1.RaiseOsdmError(GalbeRel.Internal.CAPI_RESULT.CAPI_INTERNAL, "No wrapper class registered for this native object");
				}
				virtual_ctor ctor = (virtual_ctor)OsdmMgr.getInstance().get_object_vctor(vctor);
				GalbeRel.Osdm.UniqueBase created = ctor(src);
				if (addToTable)
				{
					wrappers[(long)src] = new System.WeakReference(created);
				}
				return created;
			}
		}

		/// <summary>
		/// The living wrapper of src, or null.
		/// </summary>
		internal static unsafe GalbeRel.Osdm.UniqueBase searchObject(GalbeRel.Internal.CAPI_UNIQUE_BASE* src)
		{
			lock (wrappers)
			{
				System.WeakReference reference;
				if (src != null && wrappers.TryGetValue((long)src, out reference))
				{
					return reference.Target as GalbeRel.Osdm.UniqueBase;
				}
				return null;
			}
		}

		/// <summary>
		/// Forgets this wrapper, so the native object gets a new one when it is met again.
		/// </summary>
		private unsafe void forgetWrapper()
		{
			long key = getPartnerKey();
			lock (wrappers)
			{
				System.WeakReference reference;
				if (wrappers.TryGetValue(key, out reference) && (reference.Target == null || reference.Target == this))
				{
					wrappers.Remove(key);
				}
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (!disposing)
			{
				// The finally block makes sure base cleanup runs even when this level's cleanup
				// throws.
				try
				{
					forgetWrapper();
				}
				finally
				{
					base.Dispose(false);
				}
			}
		}
		/// <summary>
		/// Factory signature the server uses to wrap a native object in the right managed subclass.
		/// </summary>
		public unsafe delegate GalbeRel.Osdm.UniqueBase virtual_ctor(GalbeRel.Internal.CAPI_UNIQUE_BASE* partner);
	}
}
