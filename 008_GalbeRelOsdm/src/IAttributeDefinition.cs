using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using GalbeRel.Osdm;

namespace GalbeRel.Osdm
{
/// <summary>
/// <para>Template for creating new attributes.</para>
/// </summary>
[ Guid("4F7A5EB7-EA8F-4772-8A51-7FE53C554983")]
[ ComVisible(true)]
[ Description("Template for creating new attributes.")]
 public interface IAttributeDefinition
{
  #region Methods
  /// <summary>
  /// <para>Add a parameter to the attribute definition.</para>
  /// </summary>
  [ Description("Add a parameter to the attribute definition.")]
  void AddParameter(string paramName, AttributeParameterType paramType);
  /// <summary>
  /// <para>Complete an attribute definition and register it.</para>
  /// </summary>
  [ Description("Complete an attribute definition and register it.")]
  void Register();
  /// <summary>
  /// <para>Create a new IAttribute instance from this definition.</para>
  /// </summary>
  [ Description("Create a new IAttribute instance from this definition.")]
  IAttribute CreateIInstance(object owner, string attributeName);
  #endregion Methods
}
}
