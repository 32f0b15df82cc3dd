using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using GalbeRel.Osdm;

namespace GalbeRel.Osdm
{
/// <summary>
/// This is an axis-parallel box. Unite, Intersect, Resize and Transform all change the box in
/// place, so call IClone first if the original box must stay unchanged.
/// </summary>
[ Guid("04807f26-3da0-4c48-a3d1-3dbbf82f669e")]
[ ComVisible(true)]
[ Description("")]
 public interface IBox3D
{
  /// <summary>
  /// <para>Create a copy of this box.</para>
  /// </summary>
  [ Description("Create a copy of this box.")]
  IBox3D IClone();
  /// <summary>
  /// <para>Scale the box by a given factor.</para>
  /// </summary>
  [ Description("Scale the box by a given factor.")]
  void ResizeByFactor(double factor);
  /// <summary>
  /// <para>Resize the box by a given absolute value.</para>
  /// </summary>
  [ Description("Resize the box by a given absolute value.")]
  void ResizeByValue(double value);
  /// <summary>
  /// <para>Unite another box to this box.</para>
  /// </summary>
  [ Description("Unite another box to this box.")]
  void Unite(IBox3D box);
  /// <summary>
  /// <para>Intersect this box with another box.</para>
  /// </summary>
  [ Description("Intersect this box with another box.")]
  void Intersect(IBox3D box);
  /// <summary>
  /// <para>Determine the minimal distance between this and another box. </para>
  /// </summary>
  [ Description("Determine the minimal distance between this and another box. ")]
  double CalcMinimalDistance(IBox3D box);
  /// <summary>
  /// <para>Determine the maximal distance between this and another box. </para>
  /// </summary>
  [ Description("Determine the maximal distance between this and another box. ")]
  double CalcMaximalDistance(IBox3D box);
  /// <summary>
  /// <para>Test if this box is completely contained by another box.</para>
  /// </summary>
  [ Description("Test if this box is completely contained by another box.")]
  [ return: MarshalAs(UnmanagedType.U1)] bool IsContainedBy(IBox3D box);
  /// <summary>
  /// <para>Test if this box intersects with another box.</para>
  /// </summary>
  [ Description("Test if this box intersects with another box.")]
  [ return: MarshalAs(UnmanagedType.U1)] bool IsIntersecting(IBox3D box);
  /// <summary>
  /// <para>Apply a transformation to the box.</para>
  /// </summary>
  [ Description("Apply a transformation to the box.")]
  void Transform(ITransform3D tm);
  /// <summary>
  /// The corners come back through ref parameters. The caller must initialize x, y and z, because
  /// C# requires that before passing them.
  /// </summary>
  void InqLowerLeftCorner(ref double x, ref double y, ref double z);
  /// <summary>
  /// Together with the lower-left corner this gives the box's extent along each axis.
  /// </summary>
  void InqUpperRightCorner(ref double x, ref double y, ref double z);
}
}
