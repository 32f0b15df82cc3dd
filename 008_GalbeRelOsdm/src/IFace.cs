using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace GalbeRel.Osdm
{
    /// <summary>
    /// Interface pointer to the face
    /// </summary>
    [Guid("594C09BB-6427-472c-83CE-DE14EA5E5000")]
    [ComVisible(true)]
    [Description("Interface pointer to the face")]
    public interface IFace
    {
        /// <summary>
        /// Array of all loops of the face
        /// </summary>
        [Description("Array of all loops of the face")]
        ILoopArray InqILoops();
        /// <summary>
        /// Returns the underlying trimmed surface.
        /// </summary>
        [Description("Returns the underlying trimmed surface.")]
        ITrimmedSurface InqITrimmedSurface(SurfaceRepresentation representation);
        /// <summary>
        /// Type of the shell this face belongs to.
        /// </summary>
        [Description("Type of the shell this face belongs to.")]
        ShellType InqShellType();
        /// <summary>
        /// Sense of the face compared to the surface sense
        /// </summary>
        [Description("Sense of the face compared to the surface sense")]
        FaceSurfaceSense SurfaceSense
        {
            // Tells whether the face's orientation runs with or against the underlying surface's
            // orientation; take it into account before treating surface normals as face normals.
            get;
        }
        /// <summary>
        /// Returns an interface to the tesselation data of the face.
        /// </summary>
        [Description("Returns an interface to the tesselation data of the face.")]
        ITesselation InqITesselation();
        /// <summary>
        /// Gets the native type of the underlying surface
        /// </summary>
        [Description("Gets the native type of the underlying surface")]
        SurfaceType InqNativeSurfaceType();
        /// <summary>
        /// Inquire the axis-parallel bounding box of this face (in LCS).
        /// </summary>
        [Description("Inquire the axis-parallel bounding box of this face (in LCS).")]
        IBox3D IBoundingBox { get; }
        /// <summary>
        /// Inquire the resolution of the face.
        /// </summary>
        [Description("Inquire the resolution of the face.")]
        double Resolution { get; }
        /// <summary>
        /// Gets the interface pointer to the owning shell of the face.
        /// </summary>
        [Description("Gets the interface pointer to the owning shell of the face.")]
        IShell InqIShell();
    }
    /// <summary>
    /// Interface pointer to an array of faces
    /// </summary>
    [Guid("04B39BCA-5327-4c6d-986E-CA458FC0CBB8")]
    [ComVisible(true)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IFaceArray : System.Collections.IEnumerable
    {
        /// <summary>
        /// Retrieve the enumerator for the face array
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(-4)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        new System.Collections.IEnumerator GetEnumerator();
        /// <summary>
        /// The element of face array
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(0)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        object Elem(int index);
        /// <summary>
        /// The number of faces
        /// </summary>
        int Count
        {
            // Number of faces in the array.
            get;
        }
        /// <summary>
        /// Get the face object at the specified index
        /// </summary>
        IFace GetItem(int index);
        /// <summary>
        /// Get all face objects as an static array
        /// </summary>
        IFace[] GetItems();
    }
}
