using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace GalbeRel.Osdm
{
    /// <summary>
    /// Interface pointer to the edge
    /// </summary>
    [System.Runtime.InteropServices.Guid("A897A599-7536-42e8-8A3F-9AD730F668FE")]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.ComponentModel.Description("Interface pointer to the edge")]
    public interface IEdge
    {
        /// <summary>
        /// Start vertex of an edge
        /// </summary>
        [System.ComponentModel.Description("Start vertex of an edge")]
        IVertex InqStartIVertex();
        /// <summary>
        /// End vertex of an edge
        /// </summary>
        [System.ComponentModel.Description("End vertex of an edge")]
        IVertex InqEndIVertex();
        /// <summary>
        /// Interface pointer to the underlying trimmed curve
        /// </summary>
        [System.ComponentModel.Description("Interface pointer to the underlying trimmed curve")]
        ITrimmedCurve InqITrimmedCurve(CurveRepresentation representation);
        /// <summary>
        /// Length of edge
        /// </summary>
        double Length
        {
            // No Description attribute here, unlike the other members, so attribute-driven tools
            // show no text for it.
            get;
        }
        /// <summary>
        /// Gets the native type of the underlying curve
        /// </summary>
        [System.ComponentModel.Description("Gets the native type of the underlying curve")]
        CurveType InqNativeCurveType();
        /// <summary>
        /// Inquire the axis-parallel bounding box of this edge (in LCS).
        /// </summary>
        [System.ComponentModel.Description("Inquire the axis-parallel bounding box of this edge (in LCS).")]
        IBox3D IBoundingBox { get; }
        /// <summary>
        /// Inquire the resolution of the edge.
        /// </summary>
        [System.ComponentModel.Description("Inquire the resolution of the edge.")]
        double Resolution { get; }

        /// <summary>
        /// Gets the interface pointer to the owning coedge of the edge.
        /// </summary>
        [System.ComponentModel.Description("Gets the interface pointer to the owning coedge of the edge.")]
        ICoEdge InqICoEdge();
        /// <summary>
        /// Returns true if the edge is owned by a wire, false otherwise.
        /// </summary>
        [System.ComponentModel.Description("Returns true if the edge is owned by a wire, false otherwise.")]
        [return: MarshalAs(UnmanagedType.U1)]
        bool IsWire();
        /// <summary>
        /// Gets the interface pointer to the owning wire of the edge.
        /// </summary>
        [System.ComponentModel.Description("Gets the interface pointer to the owning wire of the edge.")]
        IWire InqIWire();
    }
    /// <summary>
    /// Interface pointer to an array of 2D edges
    /// </summary>
    [ComVisible(true)]
    [Guid("FA1F4C75-314A-4d18-9982-25546A419E49")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IEdge2DArray : System.Collections.IEnumerable
    {
        /// <summary>
        /// Retrieve the enumerator for the 2D edge array
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(-4)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        new System.Collections.IEnumerator GetEnumerator();
        /// <summary>
        /// The element of 2D edge array
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [System.Runtime.InteropServices.DispIdAttribute(0)]
        object Elem(int index);
        /// <summary>
        /// The number of 2D edges
        /// </summary>
        int Count
        {
            // Number of 2D edges; valid indices for GetItem run from 0 to Count minus 1.
            get;
        }
        /// <summary>
        /// Get the 2D edge object at the specified index
        /// </summary>
        IEdge2D GetItem(int index);
        /// <summary>
        /// Get all 2D edge objects as a static array
        /// </summary>
        IEdge2D[] GetItems();
    }
    /// <summary>
    /// Interface pointer to an array of edges
    /// </summary>
    [Guid("61598091-CE05-4029-A3A4-A867280969C7")]
    [ComVisible(true)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IEdgeArray : System.Collections.IEnumerable
    {
        /// <summary>
        /// Retrieve the enumerator for the edge array
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(-4)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        new System.Collections.IEnumerator GetEnumerator();
        /// <summary>
        /// The element of edge array
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(0)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        object Elem(int index);
        /// <summary>
        /// The number of edges
        /// </summary>
        int Count
        {
            // Number of edges in the array.
            get;
        }
        /// <summary>
        /// Get the edge object at the specified index
        /// </summary>
        IEdge GetItem(int index);
        /// <summary>
        /// Get all edge objects as an static array
        /// </summary>
        IEdge[] GetItems();
    }
}
