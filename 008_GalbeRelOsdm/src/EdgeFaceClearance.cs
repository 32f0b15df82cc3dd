using System;
using GalbeRel.Osdm;

namespace GalbeRel.Osdm
{
  /// <summary>
  /// <para>Shortest distance between an edge and a face of an assembly.</para>
  /// </summary>
  [Serializable]
  public struct EdgeFaceClearance
  {
    /// <summary>
    /// edge
    /// </summary>
    public IEdge edge;
    /// <summary>
    /// face
    /// </summary>
    public IFace face;
    /// <summary>
    /// minimum distance between edge and face
    /// </summary>
    public double min_dist;
    /// <summary>
    /// x-value of edge point that determines min-distance
    /// </summary>
    public double edge_xpos;
    /// <summary>
    /// y-value of edge point that determines min-distance
    /// </summary>
    public double edge_ypos;
    /// <summary>
    /// z-value of edge point that determines min-distance
    /// </summary>
    public double edge_zpos;
    /// <summary>
    /// x-value of face point that determines min-distance
    /// </summary>
    public double face_xpos;
    /// <summary>
    /// y-value of face point that determines min-distance
    /// </summary>
    public double face_ypos;
    /// <summary>
    /// z-value of face point that determines min-distance
    /// </summary>
    public double face_zpos;
  }
}
