/*
 * Wraps a native surface handle and serves as the base for specific surface wrappers such as
 * BSplineSurface. It answers period and type queries, finds the closest point and tests whether a
 * point lies on the surface. Unlike the specific wrappers, it does not register itself in the type
 * store. It keeps its factory delegate in a static field and hands it out through getVctor. Each
 * query calls Module1 with the partner pointer, reports failures via Module1.RaiseOsdmError and
 * keeps the wrapper alive with GC.KeepAlive.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using GalbeRel.Internal;

namespace GalbeRel.Osdm
{
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.AutoDispatch)]
	[Guid("83314CDC-767C-40e1-9D5A-8A0E9969737A")]
	[Description("Base object for surface types.")]
	public class Surface : Entity, ISurface
	{
		/// <summary>
		/// Holds the factory delegate for the lifetime of the type, so every getVctor call returns
		/// the same instance.
		/// </summary>
		private static UniqueBase.virtual_ctor _vctor;

		// constructor
		static unsafe Surface()
		{
			// Only creates the delegate. There is no RunningInServer check and no registration
			// here.
			_vctor = new UniqueBase.virtual_ctor(create);
		}

		// called by vector at UniqueBase creation, replaces reflection check for constructor
		static unsafe UniqueBase create(CAPI_UNIQUE_BASE* handle)
		{
			// The handle is reinterpreted as CAPI_SURFACE. The wrapper built here is a plain
			// Surface, not a subclass.
			return new Surface((CAPI_SURFACE*)handle);
		}

		// virtual constructor of this type
		internal static UniqueBase.virtual_ctor getVctor()
		{
			return _vctor;
		}

		// constructor called by managed runtime
		private protected unsafe Surface(CAPI_SURFACE* partner) : base((CAPI_ENTITY*)partner)
		{
		}

#pragma warning disable 0108
		// return partner object
		internal unsafe CAPI_SURFACE* getPartner()
		{
			// Internal, so other classes in the assembly can take the surface's native pointer.
			return (CAPI_SURFACE*)base.getPartner();
		}
#pragma warning restore 0108

		/// <summary>
		/// Returns the u period first, then the v period, as the native query supplies them.
		/// </summary>
		[Description("Returns the period in u and v as double[2] of the surface if it is periodic, else 0.0.")]
		public virtual double[] InqPeriod()
		{
			unsafe
			{
				double[] value;
				CAPI_RESULT result = Module1.CAPI_InqSurfaceInqPeriod(getPartner(), out value);
				if (result != CAPI_RESULT.CAPI_SUCCESS)
				{
					Module1.RaiseOsdmError(result, "Error in Surface.InqPeriod");
				}
				GC.KeepAlive(this);
				return value;
			}
		}

		[Description("Gets the geometrical type of the surface")]
		public virtual SurfaceType Type
		{
			get
			{
				unsafe
				{
					SurfaceType value;
					CAPI_RESULT result = Module1.CAPI_InqSurfaceType(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in Surface.get_Type");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		/// <summary>
		/// One native call gives the parameters u and v, the closest point and an on-surface flag.
		/// This method returns only the point and discards the flag.
		/// </summary>
		[Description("Determines the closest point on this surface for a given point.")]
		public virtual double[] InqClosestPointOn(double x, double y, double z, out double u, out double v)
		{
			unsafe
			{
				double[] point;
				bool on;
				CAPI_RESULT result = Module1.CAPI_SurfaceClosestPoint(getPartner(), x, y, z, out u, out v, out point, out on);
				if (result != CAPI_RESULT.CAPI_SUCCESS)
				{
					Module1.RaiseOsdmError(result, "Error in Surface.InqClosestPointOn");
				}
				GC.KeepAlive(this);
				return point;
			}
		}

		[Description("Determines whether or not the given point lies on this surface.")]
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool IsPointOn(double x, double y, double z, out double u, out double v)
		{
			unsafe
			{
				double[] point;
				bool on;
				// This is the same native query as InqClosestPointOn, but only the flag is
				// returned and the point is dropped. Callers needing both should use one call and
				// read the out u and v values.
				CAPI_RESULT result = Module1.CAPI_SurfaceClosestPoint(getPartner(), x, y, z, out u, out v, out point, out on);
				if (result != CAPI_RESULT.CAPI_SUCCESS)
				{
					Module1.RaiseOsdmError(result, "Error in Surface.IsPointOn");
				}
				GC.KeepAlive(this);
				return on;
			}
		}

	}
}
