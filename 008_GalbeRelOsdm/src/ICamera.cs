using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using GalbeRel.Osdm;

namespace GalbeRel.Osdm
{
/// <summary>
/// <para>Interface for Camera Object.</para>
/// </summary>
[ Guid("5CFFEE0A-E723-403d-AFD1-D49955C85CAE")]
[ ComVisible(true)]
[ Description("Interface for Camera Object")]
 public interface ICamera
{
  #region Properties
  /// <summary>
  /// <para>Inquire the projection type for the camera.</para>
  /// </summary>
  [ Description("Inquire the projection type for the camera")]
  ProjectionType ProjectionMode
  {
    // Position and Reference together give the viewing direction.
    get;
  }
  /// <summary>
  /// <para>Camera position as double[3] = {camera.x, camera.y,
  /// camera.z}</para>
  /// </summary>
  [ Description("Camera position as double[3] = {camera.x, camera.y, camera.z}")]
  double[] Position
  {
    get;
  }
  /// <summary>
  /// <para>Camera reference point as double[3] = {ref.x, ref.y,
  /// ref.z}</para>
  /// </summary>
  [ Description("Camera reference point as double[3] = {ref.x, ref.y, ref.z}")]
  double[] Reference
  {
    get;
  }
  /// <summary>
  /// <para>Angular field of view in degrees.</para>
  /// </summary>
  [ Description("Angular field of view in degrees.")]
  double FieldOfView
  {
    // The field of view is in degrees, not radians.
    get;
  }
  /// <summary>
  /// <para>Camera UpVector as double[3] = {up.x, up.y, up.z}</para>
  /// </summary>
  [ Description("Camera UpVector as double[3] = {up.x, up.y, up.z}")]
  double[] UpVector
  {
    // UpVector orients the view around the axis from Position to Reference.
    get;
  }
  #endregion Properties
}
}
