using System;
using GalbeRel.Osdm;

namespace GalbeRel.Osdm
{
  /// <summary>
  /// <para>Shortest distance between two edges of an assembly.</para>
  /// </summary>
  [Serializable]
  public struct EdgeEdgeClearance
  {
    /// <summary>
    /// first edge
    /// </summary>
    public IEdge edge1;
    /// <summary>
    /// second edge
    /// </summary>
    public IEdge edge2;
    /// <summary>
    /// minimum distance between edge1 and edge2
    /// </summary>
    public double min_dist;
    /// <summary>
    /// x-value of edge1 point that determines min-distance
    /// </summary>
    public double edge1_xpos;
    /// <summary>
    /// y-value of edge1 point that determines min-distance
    /// </summary>
    public double edge1_ypos;
    /// <summary>
    /// z-value of edge1 point that determines min-distance
    /// </summary>
    public double edge1_zpos;
    /// <summary>
    /// x-value of edge2 point that determines min-distance
    /// </summary>
    public double edge2_xpos;
    /// <summary>
    /// y-value of edge2 point that determines min-distance
    /// </summary>
    public double edge2_ypos;
    /// <summary>
    /// z-value of edge2 point that determines min-distance
    /// </summary>
    public double edge2_zpos;
  }
}
