using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace GalbeRel.Osdm
{
    /// <summary>
    /// Interface for ellipses.
    /// </summary>
    [Guid("EDE65CAE-5575-4750-9335-25BA2B80557F")]
    [Description("Interface for ellipses.")]
    [ComVisible(true)]
    public interface IEllipse
    {
        /// <summary>
        /// Ellipse Center as double[3] = {center.x, center.y, center.z}
        /// </summary>
        [Description("Ellipse Center as double[3] = {center.x, center.y, center.z}")]
        double[] Center
        {
            // Three components, x, y, z; index 0 is x.
            get;
        }
        /// <summary>
        /// Major axis as double[3] = {majorAxis.x, majorAxis.y, majorAxis.z}
        /// </summary>
        [Description("Major axis as double[3] = {majorAxis.x, majorAxis.y, majorAxis.z}")]
        double[] MajorAxis
        {
            // Direction of the major axis as three components; its length is given separately by
            // MajorRadius.
            get;
        }
        /// <summary>
        /// Major radius as double
        /// </summary>
        [Description("Major radius as double")]
        double MajorRadius
        {
            // Scalar; the same value as Params[3].
            get;
        }
        /// <summary>
        /// Minor axis as double[3] = {minorAxis.x, minorAxis.y, minorAxis.z}
        /// </summary>
        [Description("Minor axis as double[3] = {minorAxis.x, minorAxis.y, minorAxis.z}")]
        double[] MinorAxis
        {
            // Direction of the minor axis as three components; its length is given separately by
            // MinorRadius.
            get;
        }
        /// <summary>
        /// Minor radius as double
        /// </summary>
        [Description("Minor radius as double")]
        double MinorRadius
        {
            // Scalar; the same value as Params[7].
            get;
        }
        /// <summary>
        /// Ellipse params as double[11] = {center.x, center.y, center.z, majorRad, majorAxis.x, majorAxis.y, majorAxis.z, minorRad, minorAxis.x, minorAxis.y, minorAxis.z }
        /// </summary>
        [Description("Ellipse params as double[11] = {center.x, center.y, center.z, majorRad, majorAxis.x, majorAxis.y, majorAxis.z, minorRad, minorAxis.x, minorAxis.y, minorAxis.z }")]
        double[] Params
        {
            // Eleven values in a fixed order: center at 0 to 2, major radius at 3, major axis at 4
            // to 6, minor radius at 7, minor axis at 8 to 10.
            get;
        }
        /// <summary>
        /// Normal as double[3] = {norm.x, norm.y, norm.z}
        /// </summary>
        [Description("Normal as double[3] = {norm.x, norm.y, norm.z}")]
        double[] Normal
        {
            // Three components of the ellipse plane normal.
            get;
        }
    }
}
