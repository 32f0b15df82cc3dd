using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using GalbeRel.Osdm;

namespace GalbeRel.Osdm
{
/// <summary>
/// <para>Key-Value pair contained in an IAttribute.</para>
/// </summary>
[ Guid("90995214-109B-4eca-994B-30E31EE02B1A")]
[ ComVisible(true)]
[ Description("Key-Value pair contained in an IAttribute.")]
 public interface IAttributeParameter
{
  #region Properties
  /// <summary>
  /// <para>Key name of this key-value pair.</para>
  /// </summary>
  [ Description("Key name of this key-value pair.")]
  string KeyName
  {
    // Keys are unique within their attribute, as AddIParameter promises.
    get;
  }
  #endregion Properties
  #region Methods
  /// <summary>
  /// <para>Set the value to the specified string.</para>
  /// </summary>
  [ Description("Set the value to the specified string.")]
  void SetStringValue(string value);
  /// <summary>
  /// <para>Set the value to the specified double value.</para>
  /// </summary>
  [ Description("Set the value to the specified double value.")]
  void SetDoubleValue(double value);
  /// <summary>
  /// <para>Set the value to the specified integer value.</para>
  /// </summary>
  [ Description("Set the value to the specified integer value.")]
  void SetIntegerValue(int value);
  /// <summary>
  /// <para>Set the value to the specified 3D vector value.</para>
  /// </summary>
  [ Description("Set the value to the specified 3D vector value.")]
  void SetVectorValue(double x_val, double y_val, double z_val);
  /// <summary>
  /// <para>Read the value as a string.</para>
  /// </summary>
  [ Description("Read the value as a string.")]
  string GetStringValue();
  /// <summary>
  /// <para>Read the value as a double-precision floating-point.</para>
  /// </summary>
  [ Description("Read the value as a double-precision floating-point.")]
  double GetDoubleValue();
  /// <summary>
  /// <para>Read the value as an integer.</para>
  /// </summary>
  [ Description("Read the value as an integer.")]
  int GetIntegerValue();
  /// <summary>
  /// <para>Read the value as a 3D vector of double-precision
  /// floating-points.</para>
  /// </summary>
  [ Description("Read the value as a 3D vector of double-precision floating-points.")]
  double[] GetVectorValue();
  #endregion Methods
}
}
