using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using GalbeRel.Osdm;

namespace GalbeRel.Osdm
{
/// <summary>
/// A body exposes its faces, shells and wires. Resolution is its tolerance.
/// </summary>
[ Guid("F01BA36D-52F4-4e42-A617-50CDE5D41528")]
[ ComVisible(true)]
[ Description("Interface pointer to the body of a part")]
 public interface IBody
{
  #region Properties
  /// <summary>
  /// <para>Array of all faces of the body</para>
  /// </summary>
  [ Description("Array of all faces of the body")]
  IFaceArray InqIFaces();
  /// <summary>
  /// <para>Gets the type of the body</para>
  /// </summary>
  [ Description("Gets the type of the body")]
  BodyType Type
  {
    get;
  }
  /// <summary>
  /// <para>Inquire the resolution of the body.</para>
  /// </summary>
  [ Description("Inquire the resolution of the body.")]
  double Resolution
  {
    // This is the modeling resolution of the body. It is separate from the percentage tolerances
    // taken by the methods below.
    get;
  }
  /// <summary>
  /// <para>Array of all shells of the body</para>
  /// </summary>
  [ Description("Array of all shells of the body")]
  IShellArray InqIShells();
  /// <summary>
  /// <para>Array of all wires of the body</para>
  /// </summary>
  [ Description("Array of all wires of the body")]
  IWireArray InqIWires();
  #endregion Properties
  #region Methods
  /// <summary>
  /// The twelve values are packed as center of mass at indexes 0-2, then volume, area and mass at
  /// 3-5, then moments XX, YY, ZZ, XY, ZX and YZ at 6-11. tol_percent uses the same 0-100 scale as
  /// InqVolume.
  /// </summary>
  [ Description("Mass Properties as double[12]= {CenterOfMassX, CenterOfMassY, CenterofMassZ, Volume, Area, Mass, MomXX, MomYY, MomZZ, MomXY, MomZX, MomYZ}")]
  double[] InqMassProperties(double partDensity, double tol_percent);
  /// <summary>
  /// The tolerance is a percentage from 0 to 100, not a length.
  /// </summary>
  [ Description("Volume of the body calculated with a given tolerance (0-100)")]
  double InqVolume(double tol_percent);
  #endregion Methods
}
}
