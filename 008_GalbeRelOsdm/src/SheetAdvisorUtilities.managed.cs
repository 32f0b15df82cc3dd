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
        /// The partner pointer is stored by the base class as a CAPI_BASE pointer; getPartner casts
        /// it back to the specific type.
        /// </summary>
        internal unsafe SheetAdvisorUtilities(Internal.CAPI_SHEETADVISOR_UTILITIES* partner) :
        base((Internal.CAPI_BASE*)partner) { }

        internal unsafe Internal.CAPI_SHEETADVISOR_UTILITIES* getPartner() { return (Internal.CAPI_SHEETADVISOR_UTILITIES*)base.getPartner(); }

        #region Duplicate Functions (i.e function with the same name but different signatures)
        [EditorBrowsable(EditorBrowsableState.Never)]
        virtual public IFaceArray InqIPlanarFacesHitByProfile(IPlanarProfile prof, ITransform3D prof_transform,
          IBody bdy, ITransform3D bdy_transform) {
            // Each argument is cast with "as", so an interface implementation that is not the
            // matching concrete class arrives as null rather than throwing here.
            return InqPlanarFacesHitByProfile(prof as PlanarProfile,
                prof_transform as Transform3D, bdy as Body, bdy_transform as Transform3D);
        }
        #endregion

    }
}
