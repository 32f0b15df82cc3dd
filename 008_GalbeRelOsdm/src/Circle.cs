/*
 * Wraps a native 3D circle handle and offers read-only access to its axis, center, radius and the
 * packed parameter array. When running in the server, the static constructor registers a factory
 * keyed by "Circle" so native handles can be wrapped. Each getter passes the partner pointer to
 * one Module1 query and sends non-success results to Module1.RaiseOsdmError. GC.KeepAlive keeps
 * the wrapper alive until the call returns.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using GalbeRel.Internal;

namespace GalbeRel.Osdm
{
	/// <summary>
	/// Object for circle.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDispatch)]
	[Guid("318230A6-A4F2-4e3b-B5E6-EA7D4D4EA8D4")]
	[ComVisible(true)]
	[Description("Object for circles.")]
	public class Circle : Curve, ICircle
	{
		// constructor
		static Circle()
		{
			// The factory is added to the type store only in the server process.
			if (Base.RunningInServer())
				init();
		}
		
		// called from static constructor, registers the virtual constructor
		private static unsafe void init()
		{
			UniqueBase.virtual_ctor e = new UniqueBase.virtual_ctor(create);
			cdecl.add_object_vtor_in_type_store(OsdmMgr.getInstance().add_object_vctor(e), "Circle");
		}
		
		// called by vector at UniqueBase creation, replaces reflection check for constructor
		static unsafe UniqueBase create(CAPI_UNIQUE_BASE* handle)
		{
			// The handle is reinterpreted as CAPI_CIRCLE with no check of its real kind.
			return new Circle((CAPI_CIRCLE*)handle);
		}
		
		// constructor called by managed runtime
		private protected unsafe Circle(CAPI_CIRCLE* partner) : base((CAPI_CURVE*)partner)
		{
		}

#pragma warning disable 0108
		// return partner object
		private protected unsafe CAPI_CIRCLE* getPartner()
		{
			// Casting to Entity reaches the base getPartner. A plain call would resolve to this
			// hiding method and recurse.
			return (CAPI_CIRCLE*)((Entity)this).getPartner();
		}
#pragma warning restore 0108

		[Description("Circle axis as double[3] = {axis.x, axis.y, axis.z}")]
		public virtual double[] Axis
		{
			get
			{
				unsafe
				{
					double[] value;
					CAPI_RESULT result = Module1.CAPI_InqCircleAxis(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in Circle.get_Axis");
					}
					// The wrapper must not be collected while the native query is still using its
					// raw partner pointer.
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		[Description("Circle Center as double[3] = {center.x, center.y, center.z}")]
		public virtual double[] Center
		{
			get
			{
				unsafe
				{
					double[] value;
					CAPI_RESULT result = Module1.CAPI_InqCircleCenter(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in Circle.get_Center");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		/// <summary>
		/// Center, axis and radius come back in one native call, so callers needing all three avoid
		/// three round trips. A circle of radius 2 centered at the origin with axis along z reads
		/// {0, 0, 0, 0, 0, 1, 2}.
		/// </summary>
		[Description("Circle parameters as double[7] = {center.x, center.y, center.z, axis.x, axis.y, axis.z, radius}")]
		public virtual double[] Params
		{
			get
			{
				unsafe
				{
					double[] value;
					CAPI_RESULT result = Module1.CAPI_InqCircleParams(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in Circle.get_Params");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		/// <summary>
		/// This equals element 6 of Params, but it is fetched by a separate native query.
		/// </summary>
		[Description("Radius of the circle")]
		public virtual double Radius
		{
			get
			{
				unsafe
				{
					double value;
					CAPI_RESULT result = Module1.CAPI_InqCircleRadius(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in Circle.get_Radius");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}
	}
}
