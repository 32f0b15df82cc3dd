using System;
using System.Runtime.InteropServices;

namespace GalbeRel.Osdm
{
    /// <summary>
    /// Interface for lines.
    /// </summary>
    [System.Runtime.InteropServices.Guid("0F861528-8A46-43cc-A9C1-FBF00600BA90")]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.ComponentModel.Description("Interface for lines.")]
    public interface ILine
    {
        /// <summary>
        /// Origin as double[3] = {orig.x, orig.y, orig.z}
        /// </summary>
        [System.ComponentModel.Description("Origin as double[3] = {orig.x, orig.y, orig.z}")]
        double[] Origin
        {
            // Three components, x, y, z.
            get;
        }

        /// <summary>
        /// Direction as double[3] = {dir.x, dir.y, dir.z}
        /// </summary>
        [System.ComponentModel.Description("Direction as double[3] = {dir.x, dir.y, dir.z}")]
        double[] Direction
        {
            // Three components; the same values as Params[3] to Params[5].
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
    }
}
