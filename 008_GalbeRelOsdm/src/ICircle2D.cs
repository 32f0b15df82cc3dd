using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using GalbeRel.Osdm;

namespace GalbeRel.Osdm
{
/// <summary>
/// <para>Interface for 2D circles.</para>
/// </summary>
[ Guid("676C9925-283D-4a39-8FDA-49775FAE30A3")]
[ ComVisible(true)]
[ Description("Interface for 2D circles.")]
 public interface ICircle2D
{
  #region Properties
  /// <summary>
  /// <para>Circle Center as double[3] = {center.x, center.y, center.z}</para>
  /// </summary>
  [ Description("Circle Center as double[3] = {center.x, center.y, center.z}")]
  double[] Center
  {
    // This returns three values even for a 2D circle. Use Center2D for x and y alone.
    get;
  }
  /// <summary>
  /// <para>Circle Center as double[2] = {center.x, center.y}</para>
  /// </summary>
  [ Description("Circle Center as double[2] = {center.x, center.y}")]
  double[] Center2D
  {
    get;
  }
  /// <summary>
  /// <para>Radius of the circle</para>
  /// </summary>
  [ Description("Radius of the circle")]
  double Radius
  {
    // Params and Params2D also carry this radius value.
    get;
  }
  /// <summary>
  /// <para>Circle axis as double[3] = {axis.x, axis.y, axis.z}</para>
  /// </summary>
  [ Description("Circle axis as double[3] = {axis.x, axis.y, axis.z}")]
  double[] Axis
  {
    // For a 2D circle the axis is normal to the sketch plane. Its sign relates to Orientation.
    get;
  }
  /// <summary>
  /// <para>Orientation of circle</para>
  /// </summary>
  [ Description("Orientation of circle")]
  bool Orientation
  {
    // This bool is marshalled as one byte (U1). Params2D also exposes it, but there as a double.
    [ return: MarshalAs(UnmanagedType.U1)] get;
  }
  /// <summary>
  /// <para>Circle parameters as double[7] = {center.x, center.y,
  /// center.z, axis.x, axis.y, axis.z, radius}</para>
  /// </summary>
  [ Description("Circle parameters as double[7] = {center.x, center.y, center.z, axis.x, axis.y, axis.z, radius}")]
  double[] Params
  {
    // The seven values are packed in this order: center at indexes 0-2, axis at 3-5, radius at 6.
    get;
  }
  /// <summary>
  /// <para>Circle parameters as double[4] = {center.x, center.y, radius,
  /// orientation}</para>
  /// </summary>
  [ Description("Circle parameters as double[4] = {center.x, center.y, radius, orientation}")]
  double[] Params2D
  {
    // The orientation is stored as a double at index 3, because the array can only hold doubles.
    get;
  }
  #endregion Properties
}
}
