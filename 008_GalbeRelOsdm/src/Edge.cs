/*
 * Wraps a native edge handle. It links the edge to its topology (start and end vertex, coedge,
 * owning wire) and to its geometry (trimmed curve, bounding box), plus length, resolution and
 * native curve type. The I-prefixed members are forwarders hidden from the editor that return the
 * typed results as interfaces. The typed members do the native work. Each one calls a Module1
 * query with the partner pointer, reports failures through Module1.RaiseOsdmError and keeps the
 * wrapper alive with GC.KeepAlive. Related handles returned by the native side are wrapped again
 * through UniqueBase.createObject.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using GalbeRel.Internal;

namespace GalbeRel.Osdm
{
	[Guid("E96A31CC-3850-4005-974D-B11629B5A84A")]
	[ComVisible(true)]
	[Description("Base object for an edge.")]
	[ClassInterface(ClassInterfaceType.AutoDispatch)]
	public partial class Edge : Entity, IEdge, ISelectable
	{
		// constructor
		static Edge()
		{
			// The "Edge" factory is registered only when running in the server.
			if (Base.RunningInServer())
				init();
		}

		// called from static constructor, registers the virtual constructor
		private static unsafe void init()
		{
			UniqueBase.virtual_ctor e = new UniqueBase.virtual_ctor(create);
			cdecl.add_object_vtor_in_type_store(OsdmMgr.getInstance().add_object_vctor(e), "Edge");
		}

		// called by vector at UniqueBase creation, replaces reflection check for constructor
		static unsafe UniqueBase create(CAPI_UNIQUE_BASE* handle)
		{
			// The handle is reinterpreted as CAPI_EDGE with no check of its actual kind.
			return new Edge((CAPI_EDGE*)handle);
		}

		// constructor called by managed runtime
		private protected unsafe Edge(CAPI_EDGE* partner) : base((CAPI_ENTITY*)partner)
		{
		}

#pragma warning disable 0108
		// return partner object
		internal unsafe CAPI_EDGE* getPartner()
		{
			// Edge derives directly from Entity, so base.getPartner already reaches the Entity
			// method. This version is internal, so other classes in the assembly can take the
			// edge's native pointer.
			return (CAPI_EDGE*)base.getPartner();
		}
#pragma warning restore 0108

		/// <summary>
		/// The forwarders return the same object the typed method builds, seen through its COM
		/// interface.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual IVertex InqStartIVertex()
		{
			return InqStartVertex();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual IVertex InqEndIVertex()
		{
			return InqEndVertex();
		}

		/// <summary>
		/// The representation argument is passed through unchanged to InqTrimmedCurve.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual ITrimmedCurve InqITrimmedCurve(CurveRepresentation representation)
		{
			return InqTrimmedCurve(representation);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual IBox3D IBoundingBox
		{
			get
			{
				return BoundingBox;
			}
		}

		[Description("Interface pointer to the owning coedge of the edge")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual ICoEdge InqICoEdge()
		{
			return InqCoEdge();
		}

		[Description("Interface pointer to the owning wire of the edge")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual IWire InqIWire()
		{
			return InqWire();
		}

		/// <summary>
		/// This reports the type of the native curve underneath, which may differ from the wrapper
		/// type that InqTrimmedCurve returns.
		/// </summary>
		[Description("Gets the native type of the underlying curve")]
		public virtual CurveType InqNativeCurveType()
		{
			unsafe
			{
				CurveType value;
				CAPI_RESULT result = Module1.CAPI_InqEdgeInqNativeCurveType(getPartner(), out value);
				if (result != CAPI_RESULT.CAPI_SUCCESS)
				{
					Module1.RaiseOsdmError(result, "Error in Edge.InqNativeCurveType");
				}
				GC.KeepAlive(this);
				return value;
			}
		}

		[Description("Returns true if the edge is owned by a wire, false otherwise.")]
		public virtual bool IsWire()
		{
			unsafe
			{
				bool value;
				CAPI_RESULT result = Module1.CAPI_InqEdgeIsWire(getPartner(), out value);
				if (result != CAPI_RESULT.CAPI_SUCCESS)
				{
					Module1.RaiseOsdmError(result, "Error in Edge.IsWire");
				}
				GC.KeepAlive(this);
				return value;
			}
		}

		public virtual double Length
		{
			get
			{
				unsafe
				{
					double value;
					CAPI_RESULT result = Module1.CAPI_InqEdgeLength(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in Edge.get_Length");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		[Description("Inquire the resolution of the edge.")]
		public virtual double Resolution
		{
			get
			{
				unsafe
				{
					double value;
					CAPI_RESULT result = Module1.CAPI_InqEdgeResolution(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in Edge.get_Resolution");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		/// <summary>
		/// The owning-wire handle is wrapped by UniqueBase.createObject. The as cast yields null if
		/// that wrapper is not a Wire.
		/// </summary>
		public virtual unsafe Wire InqWire()
		{
			IntPtr item;
			CAPI_RESULT result = Module1.CAPI_InqEdgeWire(getPartner(), out item);
			if (result != CAPI_RESULT.CAPI_SUCCESS)
			{
				Module1.RaiseOsdmError(result, "Error in Edge.InqWire");
			}
			// KeepAlive runs before createObject, because the edge's partner pointer is no longer
			// used after the native query.
			GC.KeepAlive(this);
			return UniqueBase.createObject((CAPI_UNIQUE_BASE*)item) as Wire;
		}

		public virtual unsafe Vertex InqStartVertex()
		{
			IntPtr item;
			CAPI_RESULT result = Module1.CAPI_InqEdgeStartVertex(getPartner(), out item);
			if (result != CAPI_RESULT.CAPI_SUCCESS)
			{
				Module1.RaiseOsdmError(result, "Error in Edge.InqStartVertex");
			}
			GC.KeepAlive(this);
			return UniqueBase.createObject((CAPI_UNIQUE_BASE*)item) as Vertex;
		}

		/// <summary>
		/// Works like InqStartVertex, but asks for the vertex at the other end.
		/// </summary>
		public virtual unsafe Vertex InqEndVertex()
		{
			IntPtr item;
			CAPI_RESULT result = Module1.CAPI_InqEdgeEndVertex(getPartner(), out item);
			if (result != CAPI_RESULT.CAPI_SUCCESS)
			{
				Module1.RaiseOsdmError(result, "Error in Edge.InqEndVertex");
			}
			GC.KeepAlive(this);
			return UniqueBase.createObject((CAPI_UNIQUE_BASE*)item) as Vertex;
		}

		public virtual unsafe CoEdge InqCoEdge()
		{
			IntPtr item;
			CAPI_RESULT result = Module1.CAPI_InqEdgeCoEdge(getPartner(), out item);
			if (result != CAPI_RESULT.CAPI_SUCCESS)
			{
				Module1.RaiseOsdmError(result, "Error in Edge.InqCoEdge");
			}
			GC.KeepAlive(this);
			return UniqueBase.createObject((CAPI_UNIQUE_BASE*)item) as CoEdge;
		}


		/// <summary>
		/// A zero handle gives null. Any other handle is wrapped directly in a new Box3D rather
		/// than through the createObject factory.
		/// </summary>
		[Description("Bounding box of the edge.")]
		public virtual unsafe Box3D BoundingBox
		{
			get
			{
				IntPtr item;
				CAPI_RESULT result = Module1.CAPI_InqEdgeBoundingBox(getPartner(), out item);
				if (result != CAPI_RESULT.CAPI_SUCCESS)
				{
					Module1.RaiseOsdmError(result, "Error in Edge.BoundingBox");
				}
				// The wrapper is built before KeepAlive, so the edge stays reachable until the box
				// exists.
				Box3D wrapped = item == IntPtr.Zero ? null : new Box3D((CAPI_BOX3D*)item);
				GC.KeepAlive(this);
				return wrapped;
			}
		}

		/// <summary>
		/// A zero handle means no curve and returns null. Otherwise createObject picks the wrapper,
		/// and the as cast returns null if that wrapper is not a TrimmedCurve.
		/// </summary>
		[Description("Returns the curve (geometry) referenced by this edge.")]
		public virtual unsafe TrimmedCurve InqTrimmedCurve(CurveRepresentation representation)
		{
			IntPtr item;
			CAPI_RESULT result = Module1.CAPI_InqEdgeTrimmedCurve(getPartner(), representation, out item);
			if (result != CAPI_RESULT.CAPI_SUCCESS)
			{
				Module1.RaiseOsdmError(result, "Error in Edge.InqTrimmedCurve");
			}
			TrimmedCurve wrapped = item == IntPtr.Zero ? null : UniqueBase.createObject((CAPI_UNIQUE_BASE*)item) as TrimmedCurve;
			GC.KeepAlive(this);
			return wrapped;
		}
	}
}
