using System;
using System.Runtime.InteropServices;

namespace GalbeRel.Osdm
{
    /// <summary>
    /// Interface pointer to the loop
    /// </summary>
    [Guid("92FF00EC-FF0F-4ee3-A31C-4A42BC7A0376")]
    [ComVisible(true)]
    [System.ComponentModel.Description("Interface pointer to the loop")]
    public interface ILoop
    {
        /// <summary>
        /// Array of all coedges of a loop
        /// </summary>
        [System.ComponentModel.Description("Array of all coedges of a loop")]
        ICoEdgeArray InqICoEdges();
        /// <summary>
        /// Gets the type of loop
        /// </summary>
        [System.ComponentModel.Description("Gets the type of loop")]
        LoopType Type
        {
            // Read-only classification of the loop, returned as a LoopType value.
            get;
        }
        /// <summary>
        /// Inquire the axis-parallel bounding box of this loop (in LCS).
        /// </summary>
        [System.ComponentModel.Description("Inquire the axis-parallel bounding box of this loop (in LCS).")]
        IBox3D IBoundingBox { get; }
        /// <summary>
        /// Determines whether or not the given point lies in/on the loop.
        /// </summary>
        [System.ComponentModel.Description("Determines whether or not the given point lies in/on the loop.")]
        [return: MarshalAs(UnmanagedType.U1)]
        bool IsPointIn(double x, double y, double z);
        /// <summary>
        /// Inquire the resolution of the loop.
        /// </summary>
        [System.ComponentModel.Description("Inquire the resolution of the loop.")]
        double Resolution { get; }
        /// <summary>
        /// Gets the interface pointer to the owning face of the loop.
        /// </summary>
        [System.ComponentModel.Description("Gets the interface pointer to the owning face of the loop.")]
        IFace InqIFace();
    }
}
