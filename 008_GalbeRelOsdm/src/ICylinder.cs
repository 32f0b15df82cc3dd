using System;
using System.Runtime.InteropServices;

namespace GalbeRel.Osdm
{
    /// <summary>
    /// Interface for cylindrical surfaces.
    /// </summary>
    [System.Runtime.InteropServices.Guid("70A55AF2-DD06-4813-B884-112DE0502F2F")]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.ComponentModel.Description("Interface for cylindrical surfaces.")]
    public interface ICylinder
    {
        /// <summary>
        /// Origin as double[3] = {orig.x, orig.y, orig.z}
        /// </summary>
        [System.ComponentModel.Description("Origin as double[3] = {orig.x, orig.y, orig.z}")]
        double[] Origin
        {
            // Three components of a point on the cylinder axis.
            get;
        }
        /// <summary>
        /// Axis as double[3] = {axis.x, axis.y, axis.z}
        /// </summary>
        [System.ComponentModel.Description("Axis as double[3] = {axis.x, axis.y, axis.z}")]
        double[] Axis
        {
            // Three components of the axis direction.
            get;
        }
        /// <summary>
        /// Radius
        /// </summary>
        [System.ComponentModel.Description("Radius")]
        double Radius
        {
            // Scalar; the same value as Params[6].
            get;
        }
        /// <summary>
        /// Parameters as double[7] = {orig.x, orig.y, orig.z, axis.x, axis.y, axis.z, rad}
        /// </summary>
        [System.ComponentModel.Description("Parameters as double[7] = {orig.x, orig.y, orig.z, axis.x, axis.y, axis.z, rad}")]
        double[] Params
        {
            // Seven values: origin at 0 to 2, axis at 3 to 5, radius at 6.
            get;
        }
    }
}
