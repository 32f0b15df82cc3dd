using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using GalbeRel.Osdm;

namespace GalbeRel.Osdm
{
/// <summary>
/// <para>Interface for conical surfaces.</para>
/// </summary>
[ Guid("DF171831-0043-4e8e-B21C-9B6ABB73FA1B")]
[ ComVisible(true)]
[ Description("Interface for conical surfaces.")]
 public interface ICone
{
  #region Properties
  /// <summary>
  /// <para>Origin as double[3] = {orig.x, orig.y, orig.z}</para>
  /// </summary>
  [ Description("Origin as double[3] = {orig.x, orig.y, orig.z}")]
  double[] Origin
  {
    // The origin is given as three values.
    get;
  }
  /// <summary>
  /// <para>Axis as double[3] = {axis.x, axis.y, axis.z}</para>
  /// </summary>
  [ Description("Axis as double[3] = {axis.x, axis.y, axis.z}")]
  double[] Axis
  {
    get;
  }
  /// <summary>
  /// <para>Radius</para>
  /// </summary>
  [ Description("Radius")]
  double Radius
  {
    // Radius is the radius at Origin. Together with HalfAngle it fixes the cone.
    get;
  }
  /// <summary>
  /// <para>Half angle</para>
  /// </summary>
  [ Description("Half angle")]
  double HalfAngle
  {
    // HalfAngle is stored at index 7 of Params.
    get;
  }
  /// <summary>
  /// <para>Parameters as double[8] = {orig.x, orig.y, orig.z, axis.x, 
  /// axis.y, axis.z, rad, half_angle}</para>
  /// </summary>
  [ Description("Parameters as double[8] = {orig.x, orig.y, orig.z, axis.x, axis.y, axis.z, rad, half_angle}")]
  double[] Params
  {
    // The values are packed as origin at indexes 0-2, axis at 3-5, radius at 6 and half angle at
    // 7.
    get;
  }
  #endregion Properties
}
}
