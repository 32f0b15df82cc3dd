/*
 * Exposes a native 2D B-spline curve handle to COM and .NET callers as read-only queries. Inside
 * the server, the static constructor registers a factory so a native handle can be turned into a
 * BSplineCurve2D wrapper. After that, every property and InqPeriod follow the same steps. Each
 * takes the raw pointer from getPartner and calls the matching Module1 query. A non-success result
 * goes to Module1.RaiseOsdmError, and GC.KeepAlive holds the wrapper until the native call is
 * done. The only state used is the partner pointer held by the base classes.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using GalbeRel.Internal;

namespace GalbeRel.Osdm
{
	[ClassInterface(ClassInterfaceType.AutoDispatch)]
	[Guid("AABC8781-3785-4a56-AAF4-A3FECDB0D60B")]
	[Description("Object for BSpline curves.")]
	[ComVisible(true)]
	public class BSplineCurve2D : Curve2D, IBSplineCurve2D
	{
		// constructor
		static BSplineCurve2D()
		{
			// The factory is registered only when Base.RunningInServer() is true. Otherwise the
			// class loads without adding anything to the type store.
			if (Base.RunningInServer())
				init();
		}

		// called from static constructor, registers the virtual constructor
		private static unsafe void init()
		{
			// Wrapping create in a virtual_ctor delegate lets the native side build this wrapper
			// without reflection over constructors.
			UniqueBase.virtual_ctor e = new UniqueBase.virtual_ctor(create);
			// The id returned by add_object_vctor is stored under a literal type name. Renaming
			// the class does not change this string, so the registration would stay under the old
			// name.
			cdecl.add_object_vtor_in_type_store(OsdmMgr.getInstance().add_object_vctor(e), "BSplineCurve2D");
		}

		// called by vector at UniqueBase creation, replaces reflection check for constructor
		static unsafe UniqueBase create(CAPI_UNIQUE_BASE* handle)
		{
			// The common CAPI_UNIQUE_BASE pointer is reinterpreted as a CAPI_BSPLINE_CV_2D pointer
			// with no type check. The factory therefore depends on being called only for handles
			// of this kind.
			return new BSplineCurve2D((CAPI_BSPLINE_CV_2D*)handle);
		}

		// constructor called by managed runtime
		private protected unsafe BSplineCurve2D(CAPI_BSPLINE_CV_2D* partner) : base((CAPI_CURVE_2D*)partner)
		{
		}

#pragma warning disable 0108
		// return partner object
		private protected unsafe CAPI_BSPLINE_CV_2D* getPartner()
		{
			// The cast to Entity picks Entity's getPartner. Calling getPartner() here would bind
			// to this hiding method and recurse forever. The pointer is then reinterpreted as the
			// B-spline type.
			return (CAPI_BSPLINE_CV_2D*)((Entity)this).getPartner();
		}
#pragma warning restore 0108

		/// <summary>
		/// Each point takes three slots, with the third slot fixed at 0. For 4 control points this
		/// array has 12 entries, while ControlPoints2D has 8.
		/// </summary>
		[Description("Control points of the 2D BSpline curve as double [] = {x1, y1, 0, ..., xn, yn, 0}.")]
		public virtual double[] ControlPoints
		{
			get
			{
				unsafe
				{
					double[] value;
					CAPI_RESULT result = Module1.CAPI_InqBSplineCurve2DControlPoints(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in BSplineCurve2D.get_ControlPoints");
					}
					// Keeps this wrapper reachable until the native call has returned. Without it,
					// the collector could treat the object as dead once getPartner has handed out
					// the raw pointer.
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		[Description("Control points of the 2D BSpline curve as double [] = {x1, y1, ..., xn, yn}.")]
		public virtual double[] ControlPoints2D
		{
			get
			{
				unsafe
				{
					double[] value;
					CAPI_RESULT result = Module1.CAPI_InqBSplineCurve2DControlPoints2D(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in BSplineCurve2D.get_ControlPoints2D");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		/// <summary>
		/// This is a method, not a property. A non-periodic curve gives 0.0 rather than a failure
		/// result.
		/// </summary>
		[Description("Returns the period of the curve when it is periodic, 0.0 otherwise.")]
		public virtual double InqPeriod()
		{
			unsafe
			{
				double value;
				CAPI_RESULT result = Module1.CAPI_InqBSplineCurve2DInqPeriod(getPartner(), out value);
				if (result != CAPI_RESULT.CAPI_SUCCESS)
				{
					Module1.RaiseOsdmError(result, "Error in BSplineCurve2D.InqPeriod");
				}
				GC.KeepAlive(this);
				return value;
			}
		}

		[Description("Knot vector of the 2D BSpline curve.")]
		public virtual double[] Knots
		{
			get
			{
				unsafe
				{
					double[] value;
					CAPI_RESULT result = Module1.CAPI_InqBSplineCurve2DKnots(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in BSplineCurve2D.get_Knots");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		/// <summary>
		/// This counts points, not array entries. With n points, ControlPoints holds 3n doubles and
		/// ControlPoints2D holds 2n.
		/// </summary>
		[Description("Number of control points of the 2D BSpline curve.")]
		public virtual int NumControlPoints
		{
			get
			{
				unsafe
				{
					int value;
					CAPI_RESULT result = Module1.CAPI_InqBSplineCurve2DNumControlPoints(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in BSplineCurve2D.get_NumControlPoints");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		[Description("Order of the 2D BSpline curve.")]
		public virtual int Order
		{
			get
			{
				unsafe
				{
					int value;
					CAPI_RESULT result = Module1.CAPI_InqBSplineCurve2DOrder(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in BSplineCurve2D.get_Order");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		[Description("Indicating whether or not the 2D BSpline curve is periodic.")]
		public virtual bool Periodic
		{
			get
			{
				unsafe
				{
					bool value;
					CAPI_RESULT result = Module1.CAPI_InqBSplineCurve2DPeriodic(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in BSplineCurve2D.get_Periodic");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		[Description("Indicates if the 2D BSpline curve is rational.")]
		public virtual bool Rational
		{
			get
			{
				unsafe
				{
					bool value;
					CAPI_RESULT result = Module1.CAPI_InqBSplineCurve2DRational(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in BSplineCurve2D.get_Rational");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		/// <summary>
		/// This getter does not check Rational first. What comes back for a non-rational curve is
		/// decided by the native query.
		/// </summary>
		[Description("Weights of the rational 2D BSpline curve.")]
		public virtual double[] Weights
		{
			get
			{
				unsafe
				{
					double[] value;
					CAPI_RESULT result = Module1.CAPI_InqBSplineCurve2DWeights(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in BSplineCurve2D.get_Weights");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}
	}
}
