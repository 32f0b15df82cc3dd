using System;
using GalbeRel.Osdm;

namespace GalbeRel.Osdm
{
  /// <summary>
  /// <para>Shortest distance between two faces of an assembly.</para>
  /// </summary>
  [Serializable]
  public struct FaceFaceClearance
  {
    /// <summary>
    /// first face
    /// </summary>
    public IFace face1;
    /// <summary>
    /// second face
    /// </summary>
    public IFace face2;
    /// <summary>
    /// minimum distance between face1 and face2
    /// </summary>
    public double min_dist;
    /// <summary>
    /// x-value of face1 point that determines min-distance
    /// </summary>
    public double face1_xpos;
    /// <summary>
    /// y-value of face1 point that determines min-distance
    /// </summary>
    public double face1_ypos;
    /// <summary>
    /// z-value of face1 point that determines min-distance
    /// </summary>
    public double face1_zpos;
    /// <summary>
    /// x-value of face2 point that determines min-distance
    /// </summary>
    public double face2_xpos;
    /// <summary>
    /// y-value of face2 point that determines min-distance
    /// </summary>
    public double face2_ypos;
    /// <summary>
    /// z-value of face2 point that determines min-distance
    /// </summary>
    public double face2_zpos;
  }
}
