/*
 * Wraps a native 2D circle handle for read-only queries. Each value comes in two shapes: a
 * 3D-style form (Axis, Center, Params) and a planar form (Center2D, Params2D) plus an Orientation
 * flag. A factory keyed by "Circle2D" is registered at type load when running in the server. Every
 * getter calls one Module1 query with the partner pointer, routes failures to
 * Module1.RaiseOsdmError and keeps the wrapper alive with GC.KeepAlive.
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
	[Description("Object for circles.")]
	[Guid("70DF9767-7BEA-435a-9242-4DA581F858C6")]
	[ComVisible(true)]
	public class Circle2D : Curve2D, ICircle2D
	{
		// constructor
		static Circle2D()
		{
			// Registration is skipped unless Base.RunningInServer() is true.
			if (Base.RunningInServer())
				init();
		}
		
		// called from static constructor, registers the virtual constructor
		private static unsafe void init()
		{
			UniqueBase.virtual_ctor e = new UniqueBase.virtual_ctor(create);
			cdecl.add_object_vtor_in_type_store(OsdmMgr.getInstance().add_object_vctor(e), "Circle2D");
		}
		
		// called by vector at UniqueBase creation, replaces reflection check for constructor
		static unsafe UniqueBase create(CAPI_UNIQUE_BASE* handle)
		{
			// The generic handle is reinterpreted as CAPI_CIRCLE_2D. The factory does not check
			// that the handle really is a 2D circle.
			return new Circle2D((CAPI_CIRCLE_2D*)handle);
		}
		
		// constructor called by managed runtime
		private protected unsafe Circle2D(CAPI_CIRCLE_2D* partner) : base((CAPI_CURVE_2D*)partner)
		{
		}

#pragma warning disable 0108
		// return partner object
		private protected unsafe CAPI_CIRCLE_2D* getPartner()
		{
			// The Entity cast avoids calling this hiding method recursively. The result is
			// reinterpreted as the 2D circle type.
			return (CAPI_CIRCLE_2D*)((Entity)this).getPartner();
		}
#pragma warning restore 0108

		/// <summary>
		/// Even for a planar circle, the axis is returned as three components.
		/// </summary>
		[Description("Circle axis as double[3] = {axis.x, axis.y, axis.z}")]
		public virtual double[] Axis
		{
			get
			{
				unsafe
				{
					double[] value;
					CAPI_RESULT result = Module1.CAPI_InqCircle2DAxis(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in Circle2D.get_Axis");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		/// <summary>
		/// The 3-element form carries a z coordinate alongside x and y. Center2D returns just the
		/// two planar coordinates.
		/// </summary>
		[Description("Circle Center as double[3] = {center.x, center.y, center.z}")]
		public virtual double[] Center
		{
			get
			{
				unsafe
				{
					double[] value;
					CAPI_RESULT result = Module1.CAPI_InqCircle2DCenter(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in Circle2D.get_Center");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		/// <summary>
		/// A circle centered at (1, 2) gives {1, 2} here, while Center has three entries.
		/// </summary>
		[Description("Circle Center as double[2] = {center.x, center.y}")]
		public virtual double[] Center2D
		{
			get
			{
				unsafe
				{
					double[] value;
					CAPI_RESULT result = Module1.CAPI_InqCircle2DCenter2D(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in Circle2D.get_Center2D");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		/// <summary>
		/// The sense is returned as a bool. Params2D carries it again as its fourth entry, stored
		/// as a double.
		/// </summary>
		[Description("Orientation of circle")]
		public virtual bool Orientation
		{
			get
			{
				unsafe
				{
					bool value;
					CAPI_RESULT result = Module1.CAPI_InqCircle2DOrientation(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in Circle2D.get_Orientation");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		/// <summary>
		/// Seven entries: center at 0–2, axis at 3–5, radius at 6.
		/// </summary>
		[Description("Circle parameters as double[7] = {center.x, center.y, center.z, axis.x, axis.y, axis.z, radius}")]
		public virtual double[] Params
		{
			get
			{
				unsafe
				{
					double[] value;
					CAPI_RESULT result = Module1.CAPI_InqCircle2DParams(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in Circle2D.get_Params");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		/// <summary>
		/// Four entries: center x and y, radius, then orientation. A circle at (1, 2) with radius 3
		/// puts 3 at index 2 and the orientation value at index 3.
		/// </summary>
		[Description("Circle parameters as double[4] = {center.x, center.y, radius, orientation}")]
		public virtual double[] Params2D
		{
			get
			{
				unsafe
				{
					double[] value;
					CAPI_RESULT result = Module1.CAPI_InqCircle2DParams2D(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in Circle2D.get_Params2D");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		[Description("Radius of the circle")]
		public virtual double Radius
		{
			get
			{
				unsafe
				{
					double value;
					CAPI_RESULT result = Module1.CAPI_InqCircle2DRadius(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in Circle2D.get_Radius");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}
	}
}
