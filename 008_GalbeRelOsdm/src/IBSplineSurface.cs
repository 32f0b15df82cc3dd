using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using GalbeRel.Osdm;

namespace GalbeRel.Osdm
{
/// <summary>
/// <para>Interface for BSpline surfaces.</para>
/// </summary>
[ Guid("E1B73B75-0D9C-47b3-AC79-BE84BE931830")]
[ ComVisible(true)]
[ Description("Interface for BSpline surfaces.")]
 public interface IBSplineSurface
{
  #region Properties
  /// <summary>
  /// <para>Order of the BSpline surface in u and v direction.</para>
  /// </summary>
  [ Description("Order of the BSpline surface in u and v direction.")]
  int[] Order
  {
    // This returns two values, the order in u at index 0 and in v at index 1. The same [u, v]
    // layout applies to NumControlPoints, Rational and Periodic.
    get;
  }
  /// <summary>
  /// <para>Number of control points of the BSpline surface in u and v
  /// direction.</para>
  /// </summary>
  [ Description("Number of control points of the BSpline surface in u and v direction.")]
  int[] NumControlPoints
  {
    // For nu by nv control points, ControlPoints has 3 * nu * nv doubles.
    get;
  }
  /// <summary>
  /// <para>Knot vector of the BSpline surface in u direction.</para>
  /// </summary>
  [ Description("Knot vector of the BSpline surface in u direction.")]
  double[] UKnots
  {
    // The u knots follow the u order and the u control point count.
    get;
  }
  /// <summary>
  /// <para>Knot vector of the BSpline surface in v direction.</para>
  /// </summary>
  [ Description("Knot vector of the BSpline surface in v direction.")]
  double[] VKnots
  {
    get;
  }
  /// <summary>
  /// <para>BSpline control points as 1-dimensional double array {X11,
  /// Y11, Z11, ..., Xnunv, Ynunv, Znunv} where u direction is row
  /// direction.</para>
  /// </summary>
  [ Description("BSpline control points as 1-dimensional double array {X11, Y11, Z11, ..., Xnunv, Ynunv, Znunv} where u direction is row direction.")]
  double[] ControlPoints
  {
    // u is the row direction. For example, with nu = 3 the point at (u = 2, v = 1) starts at index
    // 3 * (0 * 3 + 1) = 3, if rows are counted in v. Check the layout against NumControlPoints
    // before relying on it.
    get;
  }
  /// <summary>
  /// <para>Indicating whether or not the BSpline surface is rational in
  /// u or v direction.</para>
  /// </summary>
  [ Description("Indicating whether or not the BSpline surface is rational in u or v direction.")]
  int[] Rational
  {
    // This returns two ints, one flag for u and one for v, because the COM array type cannot hold
    // bools. RationalInU and RationalInV give the same values as bools.
    get;
  }
  /// <summary>
  /// <para>Weights of the (rational) BSpline surface, where u direction
  /// is row direction.</para>
  /// </summary>
  [ Description("Weights of the (rational) BSpline surface, where u direction is row direction.")]
  double[] Weights
  {
    // The weights follow the same row layout as ControlPoints.
    get;
  }
  /// <summary>
  /// <para>Indicating whether or not the BSpline surface is periodic in
  /// u or v direction, resp.</para>
  /// </summary>
  [ Description("Indicating whether or not the BSpline surface is periodic in u or v direction, resp.")]
  int[] Periodic
  {
    // The [u, v] flags are given as ints. A non-zero flag means periodic in that direction.
    get;
  }
  /// <summary>
  /// <para>Geometrical type of BSpline surface.</para>
  /// </summary>
  [ Description("Geometrical type of BSpline surface.")]
  BSplineSurfaceType GeoType
  {
    get;
  }
  /// <summary>
  /// <para>Indicates if the BSpline surface is rational in u direction
  /// (read-only).</para>
  /// </summary>
  [ Description("Indicates if the BSpline surface is rational in u direction (read-only).")]
  bool RationalInU
  {
    // This is a one-byte (U1) bool that matches Rational[0].
    [ return: MarshalAs(UnmanagedType.U1)] get;
  }
  /// <summary>
  /// <para>Indicates if the BSpline surface is rational in v direction
  /// (read-only).</para>
  /// </summary>
  [ Description("Indicates if the BSpline surface is rational in v direction (read-only).")]
  bool RationalInV
  {
    // This is a one-byte (U1) bool that matches Rational[1].
    [ return: MarshalAs(UnmanagedType.U1)] get;
  }
  #endregion Properties
  #region Methods
  /// <summary>
  /// <para>Returns the period in u and v as double[2] if it is periodic,
  /// else 0.0.</para>
  /// </summary>
  [ Description("Returns the period in u and v as double[2] if it is periodic, else 0.0.")]
  double[] InqPeriod();
  #endregion Methods
}
}
