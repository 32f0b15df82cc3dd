/*
 * Wraps a native sheet-advisor utilities object behind a COM-visible managed class. Each call
 * passes the native partner pointers of this object and its arguments to a Module1 CAPI function,
 * checks the result code, and converts the output into managed values.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace GalbeRel.Osdm
{
    [Description("A sheetadvisor utility class.")]
    [Guid("22D048FC-EB56-499b-895B-AF42CCC3D57F")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    public partial class SheetAdvisorUtilities : Base, ISheetAdvisorUtilities
    {

        /// <summary>
        /// The typed partner pointer is stored through the base class as a CAPI_BASE pointer, and
        /// getPartner casts it back.
        /// </summary>
        internal unsafe SheetAdvisorUtilities(Internal.CAPI_SHEETADVISOR_UTILITIES* partner) :
        base((Internal.CAPI_BASE*)partner) { }

        internal unsafe Internal.CAPI_SHEETADVISOR_UTILITIES* getPartner() { return (Internal.CAPI_SHEETADVISOR_UTILITIES*)base.getPartner(); }

        #region Duplicate Functions (i.e function with the same name but different signatures)
        [EditorBrowsable(EditorBrowsableState.Never)]
        virtual public IFaceArray InqIPlanarFacesHitByProfile(IPlanarProfile prof, ITransform3D prof_transform,
          IBody bdy, ITransform3D bdy_transform) {
            // The arguments are converted with as, so an interface argument whose object is not
            // the matching concrete type arrives as null.
            return InqPlanarFacesHitByProfile(prof as PlanarProfile,
                prof_transform as Transform3D, bdy as Body, bdy_transform as Transform3D);
        }
        #endregion


        [Description("Determine the intersection points between a (infinite) line described by 2 points and a planar face.")]
        public virtual unsafe double[] FindLinePlanarFaceIntersectionPoints(IFace planarface, ITransform3D face_transform, double x1, double y1, double z1, double x2, double y2, double z2)
        {
            // The face and the transform must be objects of this library; no transform leaves the
            // face where it is.
            Transform3D transform = face_transform as Transform3D;
            double[] points;
            // A null transform is passed as a null native pointer.
            Internal.CAPI_RESULT result = Module1.CAPI_LinePlanarFaceIntersection(getPartner(), (planarface as Face).getPartner(), transform != null ? transform.getPartner() : null, x1, y1, z1, x2, y2, z2, out points);
            if (result != Internal.CAPI_RESULT.CAPI_SUCCESS)
            {
                // Any result other than CAPI_SUCCESS is passed to Module1.RaiseOsdmError, together
                // with a message naming this method.
                Module1.RaiseOsdmError(result, "Error in SheetAdvisorUtilities.FindLinePlanarFaceIntersectionPoints");
            }
            // Keeps this wrapper reachable until after the native call has returned, so it is not
            // collected while its partner pointer is in use.
            GC.KeepAlive(this);
            return points;
        }


        [Description("Planar faces of the body that the profile hits.")]
        public virtual unsafe FaceArray InqPlanarFacesHitByProfile(PlanarProfile prof, Transform3D prof_transform, Body bdy, Transform3D bdy_transform)
        {
            IntPtr[] items;
            // Each null argument becomes a null native pointer. The native call returns the hit
            // faces as raw pointers in items.
            GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqPlanarFacesHitByProfile(getPartner(), prof == null ? null : ((Base)prof).getPartner(), prof_transform == null ? null : prof_transform.getPartner(), bdy == null ? null : ((Base)bdy).getPartner(), bdy_transform == null ? null : bdy_transform.getPartner(), out items);
            if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
            {
                Module1.RaiseOsdmError(result, "Error in SheetAdvisorUtilities.InqPlanarFacesHitByProfile");
            }
            Face[] wrapped = new Face[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                // Each pointer is resolved through UniqueBase.createObject. A resulting object
                // that is not a Face is stored as null. For example, three returned pointers
                // produce a three-element array in the same order.
                wrapped[i] = UniqueBase.createObject((GalbeRel.Internal.CAPI_UNIQUE_BASE*)items[i]) as Face;
            }
            GC.KeepAlive(this);
            return new FaceArray(wrapped);
        }
    }
}
