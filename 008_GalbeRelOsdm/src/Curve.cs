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
        /// Intermediate base for curves; it has no creation callback, so only derived types
        /// register wrappers.
        /// </summary>
        private protected unsafe Curve (CAPI_CURVE *partner) : base ((CAPI_ENTITY *)partner)
        {
        }

        internal unsafe CAPI_CURVE *getPartner()
        {
            return (CAPI_CURVE *) base.getPartner();            
        }
    }

    [Guid("B5893835-F6C7-42cd-9972-427F0AC33D51")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [Description ("Object for BSpline curves.")]
    [ComVisible(true)]
    public class BSplineCurve : Curve, IBSplineCurve
    {
        /// <summary>
        /// Registers the B-spline factory only in the server so native B-spline curves get wrapped
        /// as BSplineCurve.
        /// </summary>
        static BSplineCurve()
        {
            if (Base.RunningInServer())
                init();
        }

        private static unsafe void init()
        {
             UniqueBase.virtual_ctor ap_init_method = new UniqueBase.virtual_ctor(create);
             CAPI_BSplineCurve.CAPI_SetGalbeRelDotNetInteropFlagAndCreationCallbackForBSplineCurve(OsdmMgr.getInstance().add_object_vctor(ap_init_method));
        }

        private static unsafe UniqueBase create(CAPI_UNIQUE_BASE* arg_ptr)
        {
            return new BSplineCurve((CAPI_BSPLINE_CV *) arg_ptr);
        }

        private protected unsafe BSplineCurve (CAPI_BSPLINE_CV *partner) : base ((CAPI_CURVE *)partner)
        {
        }

        /// <summary>
        /// Hides Curve.getPartner and narrows the same partner pointer to the B-spline native type.
        /// </summary>
        private protected unsafe CAPI_BSPLINE_CV *getPartner()
        {
            return (CAPI_BSPLINE_CV *) base.getPartner();
        }
    }
}
