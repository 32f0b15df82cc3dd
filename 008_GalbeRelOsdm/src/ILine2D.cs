using System;
using System.Runtime.InteropServices;

namespace GalbeRel.Osdm
{
    /// <summary>
    /// Interface for 2D lines.
    /// </summary>
    [System.Runtime.InteropServices.Guid("1BA2C427-761F-4ce3-8EDA-9A20A9B566A4")]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.ComponentModel.Description("Interface for 2D lines.")]
    public interface ILine2D
    {
        /// <summary>
        /// Origin as double[3] = {orig.x, orig.y, orig.z}
        /// </summary>
        [System.ComponentModel.Description("Origin as double[3] = {orig.x, orig.y, orig.z}")]
        double[] Origin
        {
            // Three components even for a 2D line; Origin2D gives only x and y.
            get;
        }

        /// <summary>
        /// Origin as double[2] = {orig.x, orig.y}
        /// </summary>
        [System.ComponentModel.Description("Origin as double[2] = {orig.x, orig.y}")]
        double[] Origin2D
        {
            // Two values, x and y, for use in the 2D plane.
            get;
        }

        /// <summary>
        /// Direction as double[3] = {dir.x, dir.y, dir.z}
        /// </summary>
        [System.ComponentModel.Description("Direction as double[3] = {dir.x, dir.y, dir.z}")]
        double[] Direction
        {
            // Three components; Direction2D gives only x and y.
            get;
        }

        /// <summary>
        /// Direction as double[2] = {dir.x, dir.y}
        /// </summary>
        [System.ComponentModel.Description("Direction as double[2] = {dir.x, dir.y}")]
        double[] Direction2D
        {
            // Two values, x and y.
            get;
        }

        /// <summary>
        /// Parameters as doubles[6] = {orig.x, orig.y, orig.z, dir.x, dir.y, dir.z}
        /// </summary>
        [System.ComponentModel.Description("Parameters as doubles[6] = {orig.x, orig.y, orig.z, dir.x, dir.y, dir.z}")]
        double[] Params
        {
            // Six values: origin at 0 to 2, direction at 3 to 5.
            get;
        }

        /// <summary>
        /// Parameters as doubles[4] = {orig.x, orig.y, dir.x, dir.y}
        /// </summary>
        [System.ComponentModel.Description("Parameters as doubles[4] = {orig.x, orig.y, dir.x, dir.y}")]
        double[] Params2D
        {
            // Four values: origin x and y at 0 and 1, direction x and y at 2 and 3.
            get;
        }
    }
}
