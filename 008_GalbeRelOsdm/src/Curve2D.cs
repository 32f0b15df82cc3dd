/*
 * Adds a 2D-specific type query to the curve wrapper, for curves whose native partner is a
 * CAPI_CURVE_2D. It follows the same sequence as Curve: native call, result check, RaiseOsdmError,
 * KeepAlive. It narrows the shared partner pointer through its own getPartner.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace GalbeRel.Osdm
{
    /// <summary>
    /// Base class for Curve2d entity classes
    /// </summary>
    [Guid("9B345D13-EA75-4433-B51B-0EC103114E82")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [Description ("Base object for 2D curve types.")]
    [ComVisible(true)]
    public class Curve2D : Curve, ICurve2D
    {
        private protected unsafe Curve2D (Internal.CAPI_CURVE_2D *partner) : base ((Internal.CAPI_CURVE *)partner)
        {
        }

        /// <summary>
        /// Hides Curve.getPartner; inherited members such as Type still see the CAPI_CURVE view,
        /// while Type2D sees CAPI_CURVE_2D.
        /// </summary>
        private unsafe protected Internal.CAPI_CURVE_2D *getPartner()
        {
            return (Internal.CAPI_CURVE_2D *) base.getPartner();
        }

        [Description("Gets the geometrical type of the 2D curve")]
        public virtual Curve2DType Type2D
        {
            get
            {
                unsafe
                {
                    Curve2DType value;
                    GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqCurve2DType2D(getPartner(), out value);
                    if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                    {
                        Module1.RaiseOsdmError(result, "Error in Curve2D.get_Type2D");
                    }
                    GC.KeepAlive(this);
                    return value;
                }
            }
        }
    }
}
