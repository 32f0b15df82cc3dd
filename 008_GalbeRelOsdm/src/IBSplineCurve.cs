using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using GalbeRel.Osdm;

namespace GalbeRel.Osdm
{
/// <summary>
/// <para>Interface for BSpline curves.</para>
/// </summary>
[ Guid("CBDF2868-5C64-42e1-A3F7-5CDCE2FA7CF5")]
[ ComVisible(true)]
[ Description("Interface for BSpline curves.")]
 public interface IBSplineCurve
{
  #region Properties
  /// <summary>
  /// <para>Order of the BSpline curve.</para>
  /// </summary>
  [ Description("Order of the BSpline curve.")]
  int Order
  {
    // The order is the degree plus one.
    get;
  }
  /// <summary>
  /// <para>Number of control points of the BSpline curve.</para>
  /// </summary>
  [ Description("Number of control points of the BSpline curve.")]
  int NumControlPoints
  {
    // ControlPoints has a length of 3 * NumControlPoints.
    get;
  }
  /// <summary>
  /// <para>Knot vector of the BSpline curve.</para>
  /// </summary>
  [ Description("Knot vector of the BSpline curve.")]
  double[] Knots
  {
    get;
  }
  /// <summary>
  /// <para>Control points of the BSpline curve as double [] = {x1, y1,
  /// z1, ..., xn, yn, zn}.</para>
  /// </summary>
  [ Description("Control points of the BSpline curve as double [] = {x1, y1, z1, ..., xn, yn, zn}.")]
  double[] ControlPoints
  {
    // The points are packed flat as x, y, z triples. Point i starts at index 3 * i.
    get;
  }
  /// <summary>
  /// <para>Indicates if the BSpline curve is rational.</para>
  /// </summary>
  [ Description("Indicates if the BSpline curve is rational.")]
  bool Rational
  {
    // This bool is marshalled as one byte (U1) for COM. Keep the attribute.
    [ return: MarshalAs(UnmanagedType.U1)] get;
  }
  /// <summary>
  /// <para>Weights of the (rational) BSpline curve.</para>
  /// </summary>
  [ Description("Weights of the (rational) BSpline curve.")]
  double[] Weights
  {
    // The weights matter only when Rational is true, and then there is one per control point.
    get;
  }
  /// <summary>
  /// <para>Indicating whether or not the BSpline curve is periodic.</para>
  /// </summary>
  [ Description("Indicating whether or not the BSpline curve is periodic.")]
  bool Periodic
  {
    // A periodic curve reports its period through InqPeriod. A non-periodic curve reports 0.0.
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
