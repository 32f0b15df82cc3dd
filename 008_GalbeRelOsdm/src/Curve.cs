/*
 * Exposes native curve geometry as managed objects: Curve for curves in general and BSplineCurve
 * for B-splines. Each query passes the wrapper's native partner pointer to a Module1 or CAPI
 * function and sends any non-success result to Module1.RaiseOsdmError with a message naming the
 * member. It then calls GC.KeepAlive(this). Each class narrows the pointer through its own
 * getPartner, so BSplineCurve methods call native functions with CAPI_BSPLINE_CV pointers. Of the
 * two classes, only BSplineCurve registers a creation callback; Curve objects arise only as
 * instances of subclasses.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

using GalbeRel.Internal;

namespace GalbeRel.Osdm
{
    /// <summary>
    /// Base class for Curve entity classes
    /// </summary>
    [Guid("801FCC0D-012D-453f-9DE2-6F82365CAE1E")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [Description ("Base object for curve types.")]
    [ComVisible(true)]
    public class Curve : Entity, ICurve
    {
        /// <summary>
        /// The constructor is private protected, so only derived classes in this assembly can
        /// create Curve objects; the pointer is widened to CAPI_ENTITY for the Entity base.
        /// </summary>
        private protected unsafe Curve (CAPI_CURVE *partner) : base ((CAPI_ENTITY *)partner)
        {
        }

        /// <summary>
        /// Derived classes hide this with their own getPartner, but inside Curve's own methods the
        /// call binds here and yields CAPI_CURVE whatever the runtime type.
        /// </summary>
        internal unsafe CAPI_CURVE *getPartner()
        {
            return (CAPI_CURVE *) base.getPartner();            
        }

        [Description("Returns the period of the curve when it is periodic, 0.0 otherwise.")]
        public virtual double InqPeriod()
        {
            unsafe
            {
                double value;
                // BSplineCurve declares its own InqPeriod without override, so which query runs
                // depends on the static type of the reference: a BSplineCurve held as a Curve
                // still reaches this generic curve query.
                CAPI_RESULT result = Module1.CAPI_InqCurveInqPeriod(getPartner(), out value);
                if (result != CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in Curve.InqPeriod");
                }
                // KeepAlive comes after the native call so the wrapper, and with it the partner
                // pointer it holds, cannot be collected while the call is still using that
                // pointer.
                GC.KeepAlive(this);
                return value;
            }
        }

        [Description("Gets the geometrical type of the curve")]
        public virtual CurveType Type
        {
            get
            {
                unsafe
                {
                    CurveType value;
                    CAPI_RESULT result = Module1.CAPI_InqCurveType(getPartner(), out value);
                    if (result != CAPI_RESULT.CAPI_SUCCESS)
                    {
                        Module1.RaiseOsdmError(result, "Error in Curve.get_Type");
                    }
                    GC.KeepAlive(this);
                    return value;
                }
            }
        }

        [Description("Determines the closest point on this curve for a given point.")]
        public virtual double[] InqClosestPointOn(double x, double y, double z, out double u)
        {
            unsafe
            {
                double[] point;
                bool on;
                // One native call yields the parameter u, the closest point and an on-curve flag;
                // this method returns the point as a double[] and u through its out parameter, and
                // drops the flag.
                CAPI_RESULT result = Module1.CAPI_CurveClosestPoint(getPartner(), x, y, z, out u, out point, out on);
                if (result != CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in Curve.InqClosestPointOn");
                }
                GC.KeepAlive(this);
                return point;
            }
        }

        [Description("Determines whether or not the given point lies on this curve.")]
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsPointOn(double x, double y, double z, out double u)
        {
            unsafe
            {
                double[] point;
                bool on;
                // Same native query as InqClosestPointOn, but here the flag is returned and the
                // point is dropped, so both methods cost the same native work and both write u.
                CAPI_RESULT result = Module1.CAPI_CurveClosestPoint(getPartner(), x, y, z, out u, out point, out on);
                if (result != CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in Curve.IsPointOn");
                }
                GC.KeepAlive(this);
                return on;
            }
        }

        [Description("Length of the curve segment between StartParam and EndParam.")]
        public virtual double InqLength(double StartParam, double EndParam)
        {
            unsafe
            {
                double length;
                // StartParam and EndParam are curve parameters, not points, and are passed
                // unchanged to the native length query.
                CAPI_RESULT result = Module1.CAPI_CurveLength(getPartner(), StartParam, EndParam, out length);
                if (result != CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in Curve.InqLength");
                }
                GC.KeepAlive(this);
                return length;
            }
        }

    }

    [Guid("B5893835-F6C7-42cd-9972-427F0AC33D51")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [Description ("Object for BSpline curves.")]
    [ComVisible(true)]
    public class BSplineCurve : Curve, IBSplineCurve
    {
        /// <summary>
        /// Runs once, before BSplineCurve is first used, and registers the creation callback only
        /// when Base.RunningInServer() is true.
        /// </summary>
        static BSplineCurve()
        {
            if (Base.RunningInServer())
                init();
        }

        private static unsafe void init()
        {
             UniqueBase.virtual_ctor ap_init_method = new UniqueBase.virtual_ctor(create);
             // The value add_object_vctor returns for the create delegate is what the native
             // setter receives, which lets native code request a BSplineCurve wrapper for a new
             // partner.
             CAPI_BSplineCurve.CAPI_SetGalbeRelDotNetInteropFlagAndCreationCallbackForBSplineCurve(OsdmMgr.getInstance().add_object_vctor(ap_init_method));
        }

        private static unsafe UniqueBase create(CAPI_UNIQUE_BASE* arg_ptr)
        {
            // The native side passes its object as CAPI_UNIQUE_BASE; here it is reinterpreted as a
            // B-spline pointer and then widened again up the constructor chain.
            return new BSplineCurve((CAPI_BSPLINE_CV *) arg_ptr);
        }

        private protected unsafe BSplineCurve (CAPI_BSPLINE_CV *partner) : base ((CAPI_CURVE *)partner)
        {
        }

        /// <summary>
        /// Hides Curve.getPartner, so every method in this class passes the native functions a
        /// CAPI_BSPLINE_CV pointer.
        /// </summary>
        private protected unsafe CAPI_BSPLINE_CV *getPartner()
        {
            return (CAPI_BSPLINE_CV *) base.getPartner();
        }

        [Description("Control points of the BSpline curve as double [] = {x1, y1, z1, ..., xn, yn, zn}.")]
        public virtual double[] ControlPoints
        {
            get
            {
                unsafe
                {
                    double[] value;
                    // In the flat layout from the description, point k sits at indices 3k, 3k+1
                    // and 3k+2; with NumControlPoints 4 the array has 12 entries and the last
                    // point occupies 9 to 11.
                    CAPI_RESULT result = Module1.CAPI_InqBSplineCurveControlPoints(getPartner(), out value);
                    if (result != CAPI_RESULT.CAPI_SUCCESS)
                    {
                        Module1.RaiseOsdmError(result, "Error in BSplineCurve.get_ControlPoints");
                    }
                    GC.KeepAlive(this);
                    return value;
                }
            }
        }

        [Description("Returns the period of the curve when it is periodic, 0.0 otherwise.")]
        public virtual double InqPeriod()
        {
            unsafe
            {
                double value;
                CAPI_RESULT result = Module1.CAPI_InqBSplineCurveInqPeriod(getPartner(), out value);
                if (result != CAPI_RESULT.CAPI_SUCCESS)
                {
                    Module1.RaiseOsdmError(result, "Error in BSplineCurve.InqPeriod");
                }
                GC.KeepAlive(this);
                return value;
            }
        }

        [Description("Knot vector of the BSpline curve.")]
        public virtual double[] Knots
        {
            get
            {
                unsafe
                {
                    double[] value;
                    // Each read makes a fresh native call, so code that reads the knots in a loop
                    // can fetch them once and keep the array.
                    CAPI_RESULT result = Module1.CAPI_InqBSplineCurveKnots(getPartner(), out value);
                    if (result != CAPI_RESULT.CAPI_SUCCESS)
                    {
                        Module1.RaiseOsdmError(result, "Error in BSplineCurve.get_Knots");
                    }
                    GC.KeepAlive(this);
                    return value;
                }
            }
        }

        [Description("Number of control points of the BSpline curve.")]
        public virtual int NumControlPoints
        {
            get
            {
                unsafe
                {
                    int value;
                    // Pairs with ControlPoints: by that property's description, its array holds
                    // three values for each point counted here.
                    CAPI_RESULT result = Module1.CAPI_InqBSplineCurveNumControlPoints(getPartner(), out value);
                    if (result != CAPI_RESULT.CAPI_SUCCESS)
                    {
                        Module1.RaiseOsdmError(result, "Error in BSplineCurve.get_NumControlPoints");
                    }
                    GC.KeepAlive(this);
                    return value;
                }
            }
        }

        [Description("Order of the BSpline curve.")]
        public virtual int Order
        {
            get
            {
                unsafe
                {
                    int value;
                    CAPI_RESULT result = Module1.CAPI_InqBSplineCurveOrder(getPartner(), out value);
                    if (result != CAPI_RESULT.CAPI_SUCCESS)
                    {
                        Module1.RaiseOsdmError(result, "Error in BSplineCurve.get_Order");
                    }
                    GC.KeepAlive(this);
                    return value;
                }
            }
        }

        [Description("Indicating whether or not the BSpline curve is periodic.")]
        public virtual bool Periodic
        {
            get
            {
                unsafe
                {
                    bool value;
                    // Periodic and InqPeriod answer related questions; by their descriptions a
                    // non-periodic curve reports 0.0 from InqPeriod.
                    CAPI_RESULT result = Module1.CAPI_InqBSplineCurvePeriodic(getPartner(), out value);
                    if (result != CAPI_RESULT.CAPI_SUCCESS)
                    {
                        Module1.RaiseOsdmError(result, "Error in BSplineCurve.get_Periodic");
                    }
                    GC.KeepAlive(this);
                    return value;
                }
            }
        }

        [Description("Indicates if the BSpline curve is rational.")]
        public virtual bool Rational
        {
            get
            {
                unsafe
                {
                    bool value;
                    CAPI_RESULT result = Module1.CAPI_InqBSplineCurveRational(getPartner(), out value);
                    if (result != CAPI_RESULT.CAPI_SUCCESS)
                    {
                        Module1.RaiseOsdmError(result, "Error in BSplineCurve.get_Rational");
                    }
                    GC.KeepAlive(this);
                    return value;
                }
            }
        }

        [Description("Weights of the (rational) BSpline curve.")]
        public virtual double[] Weights
        {
            get
            {
                unsafe
                {
                    double[] value;
                    // Weights belong to rational curves, so callers can check Rational first; what
                    // comes back for a non-rational curve is up to the native side.
                    CAPI_RESULT result = Module1.CAPI_InqBSplineCurveWeights(getPartner(), out value);
                    if (result != CAPI_RESULT.CAPI_SUCCESS)
                    {
                        Module1.RaiseOsdmError(result, "Error in BSplineCurve.get_Weights");
                    }
                    GC.KeepAlive(this);
                    return value;
                }
            }
        }
    }
}
