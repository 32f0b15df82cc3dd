/*
 * Triangle mesh data for a face. Vertex coordinates and normals each come in two forms: managed
 * float arrays, or raw pointers for callers in the same process. TriangleCount gives how many
 * triangles the data describes.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace GalbeRel.Osdm
{
  [Guid("BCA7BD81-551E-4b70-932F-FF2676871DCF")]
  [ComVisible(true)]
  [Description("Interface for face tesselation data.")]
  public interface ITesselation
  {
    [Description("Array of float values representing triangle vertex coordinates.")]
    float[] Triangles { get; }
    [Description("Pointer to C-style array of float values representing triangle vertex coordinates.")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    IntPtr TrianglesInproc { get; }

    [Description("Array of float values representing triangle vertex normals.")]
    float[] Normals { get; }
    [Description("Pointer to C-style array of float values representing triangle vertex normals.")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    IntPtr NormalsInproc { get; }

    int TriangleCount { get; }
  }
}
