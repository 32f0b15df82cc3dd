/*
 * Wraps a native B-spline surface handle and exposes read-only queries on its control net, knots,
 * weights, order, periodicity and rationality. It follows the same pattern as the other wrappers.
 * A factory is registered at type load when running in the server. Each member fetches the partner
 * pointer, calls one Module1 query and routes failures to Module1.RaiseOsdmError. GC.KeepAlive
 * keeps the wrapper alive through the call. Most per-direction members return two-element arrays
 * with the u direction first and the v direction second.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using GalbeRel.Internal;

namespace GalbeRel.Osdm
{
	[ClassInterface(ClassInterfaceType.AutoDispatch)]
	[Description("Object for BSpline surfaces.")]
	[ComVisible(true)]
	[Guid("647C7F08-8A9E-41f8-B176-3CC89385FBA8")]
	public class BSplineSurface : Surface, IBSplineSurface
	{
		// constructor
		static BSplineSurface()
		{
			// Registration happens only inside the server, so loading this type elsewhere adds no
			// factory.
			if (Base.RunningInServer())
				init();
		}

		// called from static constructor, registers the virtual constructor
		private static unsafe void init()
		{
			UniqueBase.virtual_ctor e = new UniqueBase.virtual_ctor(create);
			// The literal "BSplineSurface" is the key for this factory in the type store, and it
			// does not follow a class rename.
			cdecl.add_object_vtor_in_type_store(OsdmMgr.getInstance().add_object_vctor(e), "BSplineSurface");
		}

		// called by vector at UniqueBase creation, replaces reflection check for constructor
		static unsafe UniqueBase create(CAPI_UNIQUE_BASE* handle)
		{
			// The generic handle is reinterpreted as CAPI_BSPLINE_SF without any check. Only
			// handles of this native kind should reach this factory.
			return new BSplineSurface((CAPI_BSPLINE_SF*)handle);
		}

		// constructor called by managed runtime
		private protected unsafe BSplineSurface(CAPI_BSPLINE_SF* partner) : base((CAPI_SURFACE*)partner)
		{
		}

#pragma warning disable 0108
		// return partner object
		private protected unsafe CAPI_BSPLINE_SF* getPartner()
		{
			// Entity's getPartner is called through a cast so it does not bind to this hiding
			// method. This method is private protected, so subclasses can reach the typed pointer
			// but other classes cannot.
			return (CAPI_BSPLINE_SF*)((Entity)this).getPartner();
		}
#pragma warning restore 0108

		/// <summary>
		/// Points are stored row by row, with u as the row direction and three doubles per point. A
		/// net of 4 points in u and 3 in v gives 4·3·3 = 36 values.
		/// </summary>
		[Description("BSpline control points as 1-dimensional double array {X11, Y11, Z11, ..., Xnunv, Ynunv, Znunv} where u direction is row direction.")]
		public virtual double[] ControlPoints
		{
			get
			{
				unsafe
				{
					double[] value;
					CAPI_RESULT result = Module1.CAPI_InqBSplineSurfaceControlPoints(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in BSplineSurface.get_ControlPoints");
					}
					// The wrapper must stay reachable until after the native call, because only
					// the raw partner pointer is in use during it.
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		[Description("Geometrical type of BSpline surface.")]
		public virtual BSplineSurfaceType GeoType
		{
			get
			{
				unsafe
				{
					BSplineSurfaceType value;
					CAPI_RESULT result = Module1.CAPI_InqBSplineSurfaceGeoType(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in BSplineSurface.get_GeoType");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		/// <summary>
		/// The two entries come straight from the native query, u period first, then v period.
		/// </summary>
		[Description("Returns the period in u and v as double[2] if it is periodic, else 0.0.")]
		public virtual double[] InqPeriod()
		{
			unsafe
			{
				double[] value;
				CAPI_RESULT result = Module1.CAPI_InqBSplineSurfaceInqPeriod(getPartner(), out value);
				if (result != CAPI_RESULT.CAPI_SUCCESS)
				{
					Module1.RaiseOsdmError(result, "Error in BSplineSurface.InqPeriod");
				}
				GC.KeepAlive(this);
				return value;
			}
		}

		/// <summary>
		/// Element 0 is the u count and element 1 is the v count. For the 4 by 3 net above, this
		/// returns {4, 3} and Weights holds 12 values.
		/// </summary>
		[Description("Number of control points of the BSpline surface in u and v direction.")]
		public virtual int[] NumControlPoints
		{
			get
			{
				unsafe
				{
					int[] value;
					CAPI_RESULT result = Module1.CAPI_InqBSplineSurfaceNumControlPoints(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in BSplineSurface.get_NumControlPoints");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		[Description("Order of the BSpline surface in u and v direction.")]
		public virtual int[] Order
		{
			get
			{
				unsafe
				{
					int[] value;
					CAPI_RESULT result = Module1.CAPI_InqBSplineSurfaceOrder(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in BSplineSurface.get_Order");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		/// <summary>
		/// The flags come back as ints, one per direction, rather than as bool values.
		/// </summary>
		[Description("Indicating whether or not the BSpline surface is periodic in u or v direction, resp.")]
		public virtual int[] Periodic
		{
			get
			{
				unsafe
				{
					int[] value;
					CAPI_RESULT result = Module1.CAPI_InqBSplineSurfacePeriodic(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in BSplineSurface.get_Periodic");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		[Description("Indicating whether or not the BSpline surface is rational in u or v direction.")]
		public virtual int[] Rational
		{
			get
			{
				unsafe
				{
					int[] value;
					CAPI_RESULT result = Module1.CAPI_InqBSplineSurfaceRational(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in BSplineSurface.get_Rational");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		/// <summary>
		/// RationalInU and RationalInV each make their own native query and return a bool for one
		/// direction. They do not read the Rational array.
		/// </summary>
		[Description("Indicates if the BSpline surface is rational in u direction (read-only).")]
		public virtual bool RationalInU
		{
			get
			{
				unsafe
				{
					bool value;
					CAPI_RESULT result = Module1.CAPI_InqBSplineSurfaceRationalInU(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in BSplineSurface.get_RationalInU");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		[Description("Indicates if the BSpline surface is rational in v direction (read-only).")]
		public virtual bool RationalInV
		{
			get
			{
				unsafe
				{
					bool value;
					CAPI_RESULT result = Module1.CAPI_InqBSplineSurfaceRationalInV(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in BSplineSurface.get_RationalInV");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		/// <summary>
		/// The u and v knot vectors are fetched separately. Nothing here checks their lengths
		/// against Order or NumControlPoints.
		/// </summary>
		[Description("Knot vector of the BSpline surface in u direction.")]
		public virtual double[] UKnots
		{
			get
			{
				unsafe
				{
					double[] value;
					CAPI_RESULT result = Module1.CAPI_InqBSplineSurfaceUKnots(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in BSplineSurface.get_UKnots");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		[Description("Knot vector of the BSpline surface in v direction.")]
		public virtual double[] VKnots
		{
			get
			{
				unsafe
				{
					double[] value;
					CAPI_RESULT result = Module1.CAPI_InqBSplineSurfaceVKnots(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in BSplineSurface.get_VKnots");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		/// <summary>
		/// Weights use the same row layout as ControlPoints, one value per control point instead of
		/// three.
		/// </summary>
		[Description("Weights of the (rational) BSpline surface, where u direction is row direction.")]
		public virtual double[] Weights
		{
			get
			{
				unsafe
				{
					double[] value;
					CAPI_RESULT result = Module1.CAPI_InqBSplineSurfaceWeights(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in BSplineSurface.get_Weights");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}
	}
}
