/*
 * Wraps a native face-loop handle. It gives the loop's coedges, owning face, bounding box,
 * resolution and type, and a point containment test. Editor-hidden I-prefixed forwarders return
 * the typed results as COM interfaces. The typed members each make one Module1 call with the
 * partner pointer, pass failures to Module1.RaiseOsdmError and keep the wrapper reachable with
 * GC.KeepAlive until the call returns.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using GalbeRel.Internal;

namespace GalbeRel.Osdm
{
	[Description("Base object for a face loop.")]
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.AutoDispatch)]
	[Guid("9ADAE128-5260-4905-B13D-EABFA2B31817")]
	public partial class Loop : Entity, ILoop
	{
		// constructor
		static Loop()
		{
			// The "Loop" factory is registered only when running in the server.
			if (Base.RunningInServer())
				init();
		}

		// called from static constructor, registers the virtual constructor
		private static unsafe void init()
		{
			UniqueBase.virtual_ctor e = new UniqueBase.virtual_ctor(create);
			cdecl.add_object_vtor_in_type_store(OsdmMgr.getInstance().add_object_vctor(e), "Loop");
		}

		// called by vector at UniqueBase creation, replaces reflection check for constructor
		static unsafe UniqueBase create(CAPI_UNIQUE_BASE* handle)
		{
			// The handle is reinterpreted as CAPI_LOOP with no check of its actual kind.
			return new Loop((CAPI_LOOP*)handle);
		}

		// constructor called by managed runtime
		private protected unsafe Loop(CAPI_LOOP* partner) : base((CAPI_ENTITY*)partner)
		{
		}

#pragma warning disable 0108
		// return partner object
		internal unsafe CAPI_LOOP* getPartner()
		{
			// Internal, so other classes in the assembly can reach the loop's native pointer.
			return (CAPI_LOOP*)base.getPartner();
		}
#pragma warning restore 0108

		/// <summary>
		/// The forwarders only upcast the typed results to their COM interfaces.
		/// </summary>
		[Description("Array of coedge interfaces")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual ICoEdgeArray InqICoEdges()
		{
			return InqCoEdges();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual IBox3D IBoundingBox
		{
			get
			{
				return BoundingBox;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Description("Interface pointer to the owning face of the loop")]
		public virtual IFace InqIFace()
		{
			return InqFace();
		}

		[Description("Inquire the resolution of the loop.")]
		public virtual double Resolution
		{
			get
			{
				unsafe
				{
					double value;
					CAPI_RESULT result = Module1.CAPI_InqLoopResolution(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in Loop.get_Resolution");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		[Description("Gets the type of loop")]
		public virtual LoopType Type
		{
			get
			{
				unsafe
				{
					LoopType value;
					CAPI_RESULT result = Module1.CAPI_InqLoopType(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in Loop.get_Type");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		/// <summary>
		/// The bool is marshalled as a single byte, which fixes its size for interop callers. The
		/// x, y and z values are passed unchanged, and the native side decides whether a point on
		/// the loop counts as inside.
		/// </summary>
		[Description("Determines whether or not the given point lies in/on the loop.")]
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual unsafe bool IsPointIn(double x, double y, double z)
		{
			bool inside;
			CAPI_RESULT result = Module1.CAPI_LoopIsPointIn(getPartner(), x, y, z, out inside);
			if (result != CAPI_RESULT.CAPI_SUCCESS)
			{
				Module1.RaiseOsdmError(result, "Error in Loop.IsPointIn");
			}
			GC.KeepAlive(this);
			return inside;
		}


		/// <summary>
		/// Coedges are wrapped one by one in native order. An empty native array gives an empty
		/// CoEdgeArray.
		/// </summary>
		public virtual unsafe CoEdgeArray InqCoEdges()
		{
			IntPtr[] items;
			CAPI_RESULT result = Module1.CAPI_InqLoopCoEdges(getPartner(), out items);
			if (result != CAPI_RESULT.CAPI_SUCCESS)
			{
				Module1.RaiseOsdmError(result, "Error in Loop.InqCoEdges");
			}
			CoEdge[] wrapped = new CoEdge[items.Length];
			for (int i = 0; i < items.Length; i++)
			{
				// Any wrapper that is not a CoEdge leaves a null slot.
				wrapped[i] = UniqueBase.createObject((CAPI_UNIQUE_BASE*)items[i]) as CoEdge;
			}
			GC.KeepAlive(this);
			return new CoEdgeArray(wrapped);
		}

		public virtual unsafe Face InqFace()
		{
			IntPtr item;
			CAPI_RESULT result = Module1.CAPI_InqLoopFace(getPartner(), out item);
			if (result != CAPI_RESULT.CAPI_SUCCESS)
			{
				Module1.RaiseOsdmError(result, "Error in Loop.InqFace");
			}
			// KeepAlive runs before createObject, because the loop's pointer is only needed for
			// the native query.
			GC.KeepAlive(this);
			return UniqueBase.createObject((CAPI_UNIQUE_BASE*)item) as Face;
		}


		[Description("Bounding box of the loop.")]
		public virtual unsafe Box3D BoundingBox
		{
			get
			{
				IntPtr item;
				CAPI_RESULT result = Module1.CAPI_InqLoopBoundingBox(getPartner(), out item);
				if (result != CAPI_RESULT.CAPI_SUCCESS)
				{
					Module1.RaiseOsdmError(result, "Error in Loop.BoundingBox");
				}
				// A zero handle gives null. Any other handle is wrapped directly in Box3D.
				Box3D wrapped = item == IntPtr.Zero ? null : new Box3D((CAPI_BOX3D*)item);
				GC.KeepAlive(this);
				return wrapped;
			}
		}
	}
}
