using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using GalbeRel.Osdm;

namespace GalbeRel.Osdm
{
/// <summary>
/// <para>Interface for circles.</para>
/// </summary>
[ Guid("C7305A5E-B408-43bf-A643-209507A8128D")]
[ ComVisible(true)]
[ Description("Interface for circles.")]
 public interface ICircle
{
  #region Properties
  /// <summary>
  /// <para>Circle Center as double[3] = {center.x, center.y, center.z}</para>
  /// </summary>
  [ Description("Circle Center as double[3] = {center.x, center.y, center.z}")]
  double[] Center
  {
    // The center is given as three values, x, y and z.
    get;
  }
  /// <summary>
  /// <para>Radius of the circle</para>
  /// </summary>
  [ Description("Radius of the circle")]
  double Radius
  {
    get;
  }
  /// <summary>
  /// <para>Circle axis as double[3] = {axis.x, axis.y, axis.z}</para>
  /// </summary>
  [ Description("Circle axis as double[3] = {axis.x, axis.y, axis.z}")]
  double[] Axis
  {
    get;
  }
  /// <summary>
  /// <para>Circle parameters as double[7] = {center.x, center.y,
  /// center.z, axis.x, axis.y, axis.z, radius}</para>
  /// </summary>
  [ Description("Circle parameters as double[7] = {center.x, center.y, center.z, axis.x, axis.y, axis.z, radius}")]
  double[] Params
  {
    // The values are packed in this order: center at indexes 0-2, axis at 3-5, radius at 6. Index
    // 6 equals Radius.
    get;
  }
  #endregion Properties
}
}
