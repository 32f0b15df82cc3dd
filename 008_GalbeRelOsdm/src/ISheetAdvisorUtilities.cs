/*
 * Helper geometry queries for sheet-metal checks. Each query takes a transform next to every face,
 * body or profile it tests. That lets geometry placed in different coordinate systems be compared
 * in a single call.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace GalbeRel.Osdm
{
    [ComVisible(true),
    Guid(@"2951796F-C7D5-456d-A177-D0AD32F36BB9"),
    Description(@"Sheet Advisor utility class.")]
    public interface ISheetAdvisorUtilities
    {
        /// <summary>
        /// The two points only fix the line's position and direction; hits beyond either point
        /// count as well.
        /// </summary>
        [Description("Determine the intersection points between a (infinite) line described by 2 points and a planar face.")]
        double[] FindLinePlanarFaceIntersectionPoints(IFace planarface, ITransform3D face_transform, double x1, double y1, double z1, double x2, double y2, double z2);
        [Description("Catch planar body faces by 2D profile.")]
        IFaceArray InqIPlanarFacesHitByProfile(IPlanarProfile prof, ITransform3D prof_transform, IBody bdy, ITransform3D bdy_transform);
    }
}
