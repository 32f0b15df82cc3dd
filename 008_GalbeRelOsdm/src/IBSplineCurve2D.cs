using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using GalbeRel.Osdm;

namespace GalbeRel.Osdm
{
/// <summary>
/// <para>Interface for 2D BSpline curves.</para>
/// </summary>
[ Guid("491636E3-5E9D-4a11-BE42-82BF1223FB11")]
[ ComVisible(true)]
[ Description("Interface for 2D BSpline curves.")]
 public interface IBSplineCurve2D
{
  #region Properties
  /// <summary>
  /// <para>Order of the 2D BSpline curve.</para>
  /// </summary>
  [ Description("Order of the 2D BSpline curve.")]
  int Order
  {
    // The order is the degree plus one, so a cubic spline reports 4.
    get;
  }
  /// <summary>
  /// <para>Number of control points of the 2D BSpline curve.</para>
  /// </summary>
  [ Description("Number of control points of the 2D BSpline curve.")]
  int NumControlPoints
  {
    // ControlPoints holds three doubles per point, so its length is 3 * NumControlPoints even for
    // this 2D curve.
    get;
  }
  /// <summary>
  /// <para>Knot vector of the 2D BSpline curve.</para>
  /// </summary>
  [ Description("Knot vector of the 2D BSpline curve.")]
  double[] Knots
  {
    // The knot count follows the spline rule. For example, order 4 with 5 control points gives 9
    // knots, unless the server reports periodic knots in another form.
    get;
  }
  /// <summary>
  /// <para>Control points of the 2D BSpline curve as double [] = {x1,
  /// y1, 0, ..., xn, yn, 0}.</para>
  /// </summary>
  [ Description("Control points of the 2D BSpline curve as double [] = {x1, y1, 0, ..., xn, yn, 0}.")]
  double[] ControlPoints
  {
    // Every point is padded with z = 0. This keeps the layout the same as
    // IBSplineCurve.ControlPoints, so both can be read by shared code.
    get;
  }
  /// <summary>
  /// <para>Control points of the 2D BSpline curve as double [] = {x1,
  /// y1, ..., xn, yn}.</para>
  /// </summary>
  [ Description("Control points of the 2D BSpline curve as double [] = {x1, y1, ..., xn, yn}.")]
  double[] ControlPoints2D
  {
    // This holds only x and y, so its length is 2 * NumControlPoints. Do not mix index arithmetic
    // between this array and ControlPoints.
    get;
  }
  /// <summary>
  /// <para>Indicates if the 2D BSpline curve is rational.</para>
  /// </summary>
  [ Description("Indicates if the 2D BSpline curve is rational.")]
  bool Rational
  {
    // U1 marshals the bool as one byte. The layout must stay as it is, or COM clients will read
    // the wrong value.
    [ return: MarshalAs(UnmanagedType.U1)] get;
  }
  /// <summary>
  /// <para>Weights of the rational BSpline curve.</para>
  /// </summary>
  [ Description("Weights of the rational 2D BSpline curve.")]
  double[] Weights
  {
    // The weights only carry meaning when Rational is true. When present there is one weight per
    // control point.
    get;
  }
  /// <summary>
  /// <para>Indicating whether or not the 2D BSpline curve is
  /// periodic.</para>
  /// </summary>
  [ Description("Indicating whether or not the 2D BSpline curve is periodic.")]
  bool Periodic
  {
    // When this is true, InqPeriod returns a non-zero period. When false it returns 0.0.
    [ return: MarshalAs(UnmanagedType.U1)] get;
  }
  #endregion Properties
  #region Methods
  /// <summary>
  /// <para>Returns the period of the curve when it is periodic, 0.0
  /// otherwise.</para>
  /// </summary>
  [ Description("Returns the period of the curve when it is periodic, 0.0 otherwise.")]
  double InqPeriod();
  #endregion Methods
}
}
