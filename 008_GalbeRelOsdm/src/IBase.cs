using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using GalbeRel.Osdm;

namespace GalbeRel.Osdm
{
/// <summary>
/// <para>Internal usage only.</para>
/// </summary>
[ Guid("B498893B-1481-4248-B221-4FABB58C5F77")]
[EditorBrowsable(EditorBrowsableState.Never)]
[ ComVisible(true)]
[ Description("Internal usage only.")]
 public interface IBase
{
  #region Methods
  /// <summary>
  /// <para>Check if the object implements the given interface.</para>
  /// </summary>
  [ Description("Check if the object implements the given interface")]
  [ return: MarshalAs(UnmanagedType.U1)] bool ImplementsInterface(string inf);
  #endregion Methods
}
}
