/*
 * Wraps a native wire handle. It lists the wire's edges and finds its owning body. Editor-hidden
 * I-prefixed forwarders return these through COM interfaces. Both typed members call Module1 with
 * the partner pointer, report failures via Module1.RaiseOsdmError and keep the wrapper alive with
 * GC.KeepAlive until the native call has returned.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using GalbeRel.Internal;

namespace GalbeRel.Osdm
{
	[ClassInterface(ClassInterfaceType.AutoDispatch)]
	[Description("Class providing access to the wires of a body.")]
	[Guid("A321D115-DE74-443d-B88F-617E97909DD2")]
	[ComVisible(true)]
	public partial class Wire : Entity, IWire
	{
		// constructor
		static Wire()
		{
			// The "Wire" factory is registered only when running in the server.
			if (Base.RunningInServer())
				init();
		}

		// called from static constructor, registers the virtual constructor
		private static unsafe void init()
		{
			UniqueBase.virtual_ctor e = new UniqueBase.virtual_ctor(create);
			cdecl.add_object_vtor_in_type_store(OsdmMgr.getInstance().add_object_vctor(e), "Wire");
		}

		// called by vector at UniqueBase creation, replaces reflection check for constructor
		static unsafe UniqueBase create(CAPI_UNIQUE_BASE* handle)
		{
			// The handle is reinterpreted as CAPI_WIRE with no check of its actual kind.
			return new Wire((CAPI_WIRE*)handle);
		}

		// constructor called by managed runtime
		private protected unsafe Wire(CAPI_WIRE* partner) : base((CAPI_ENTITY*)partner)
		{
		}

#pragma warning disable 0108
		// return partner object
		private protected unsafe CAPI_WIRE* getPartner()
		{
			return (CAPI_WIRE*)base.getPartner();
		}
#pragma warning restore 0108

		[Description("Array of edge interfaces.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual IEdgeArray InqIEdges()
		{
			return InqEdges();
		}

		[Description("Interface pointer to the owning body of the wire")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual IBody InqIBody()
		{
			return InqBody();
		}

		/// <summary>
		/// Edge handles are wrapped in native order into an EdgeArray. An empty native result gives
		/// an empty array.
		/// </summary>
		public virtual unsafe EdgeArray InqEdges()
		{
			IntPtr[] items;
			CAPI_RESULT result = Module1.CAPI_InqWireEdges(getPartner(), out items);
			if (result != CAPI_RESULT.CAPI_SUCCESS)
			{
				Module1.RaiseOsdmError(result, "Error in Wire.InqEdges");
			}
			Edge[] wrapped = new Edge[items.Length];
			for (int i = 0; i < items.Length; i++)
			{
				// A wrapper that is not an Edge leaves a null slot.
				wrapped[i] = UniqueBase.createObject((CAPI_UNIQUE_BASE*)items[i]) as Edge;
			}
			GC.KeepAlive(this);
			return new EdgeArray(wrapped);
		}

		public virtual unsafe Body InqBody()
		{
			IntPtr item;
			CAPI_RESULT result = Module1.CAPI_InqWireBody(getPartner(), out item);
			if (result != CAPI_RESULT.CAPI_SUCCESS)
			{
				Module1.RaiseOsdmError(result, "Error in Wire.InqBody");
			}
			// KeepAlive comes before createObject, since the wire's pointer is only needed for the
			// native query. A wrapper that is not a Body gives null.
			GC.KeepAlive(this);
			return UniqueBase.createObject((CAPI_UNIQUE_BASE*)item) as Body;
		}

	}
}
