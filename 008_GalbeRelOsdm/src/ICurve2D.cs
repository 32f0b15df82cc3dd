using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using GalbeRel.Osdm;

namespace GalbeRel.Osdm
{
/// <summary>
/// <para>Type of 2D curves supported by GalbeRel Modeling</para>
/// </summary>
public  enum Curve2DType
{
  /// <summary>
  /// undefined
  /// </summary>
  NoGeometry,
  /// <summary>
  /// line
  /// </summary>
  Line,
  /// <summary>
  /// circle
  /// </summary>
  Circle,
  /// <summary>
  /// ellipse
  /// </summary>
  Ellipse,
  /// <summary>
  /// BSpline
  /// </summary>
  BSpline,
  /// <summary>
  /// procedural
  /// </summary>
  Procedural,
}
/// <summary>
/// <para>Base interface for all 2D curve types providing methods common to all curves.</para>
/// </summary>
[ Guid("26BBEA6B-FE43-4341-8F25-5AAF5BC27D4E")]
[ ComVisible(true)]
[ Description("Base interface for all 2D curve types providing methods common to all curves.")]
 public interface ICurve2D
{
  #region Properties
  /// <summary>
  /// <para>Gets the geometrical type of the 2D curve.</para>
  /// </summary>
  [ Description("Gets the geometrical type of the 2D curve")]
  Curve2DType Type2D
  {
    // The value comes from Curve2DType, not CurveType. The two enums share their first six names,
    // but only CurveType has Curve2D, so do not cast between them without checking the value.
    get;
  }
  #endregion Properties
}
}
