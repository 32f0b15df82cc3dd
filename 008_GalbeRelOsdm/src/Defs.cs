using GalbeRel.Osdm;

namespace GalbeRel.Osdm
{
  /// <summary>
  /// <para>This defines in which sense a surface can be used in the final body.</para>
  /// </summary>
  /// <remarks>At a face the sense is given with respect to the associated surface 
  /// (u and v axes); at an edge it is by the parameter t.</remarks>
  public enum FaceSurfaceSense
  {
    /// <summary>
    /// used in same sense
    /// </summary>
    Forward,
    /// <summary>
    /// used in reverse sense
    /// </summary>
    Reverse,
  }
  /// <summary>
  /// <para>Geometry types for model entities.</para>
  /// </summary>
  /// <remarks>Points, Edges and Faces may either represent real model geometry 
  /// or construction geometry used to help in the definition of real geometry.  
  /// Real geometry participates in model properties such as volume and mass 
  /// whereas construction geometry does not.</remarks>
  public enum GeometryType
  {
    /// <summary>
    /// real geometry
    /// </summary>
    Real,
    /// <summary>
    /// construction geometry
    /// </summary>
    Construction,
  }
}
