using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using GalbeRel.Osdm;

namespace GalbeRel.Osdm
{
/// <summary>
/// <para>Can be attached to IEntity objects and store custom data.</para>
/// </summary>
[ Guid("31137B8F-7A84-44b4-8F7C-D155280138FA")]
[ ComVisible(true)]
[ Description("Can be attached to IEntity objects and store custom data")]
 public interface IAttribute
{
  #region Properties
  /// <summary>
  /// <para>Get the name of this attribute.</para>
  /// </summary>
  [ Description("Get the name of this attribute.")]
  string Name
  {
    // The name was set when CreateIInstance was called on the definition.
    get;
  }
  /// <summary>
  /// <para>Get this attribute's behavior when the owning entity is
  /// merged.</para>
  /// </summary>
  MergeBehavior BehaviorOnMerge
  {
    // Here the Description attribute sits on each accessor because the getter and setter describe
    // different actions.
    [ Description("Get this attribute's behavior when the owning entity is merged.")]
    get;
    [ Description("Set this attribute's behavior when the owning entity is merged.")]
    set;
  }
  /// <summary>
  /// <para>Get this attribute's behavior when the owning entity is
  /// copied.</para>
  /// </summary>
  CopyBehavior BehaviorOnCopy
  {
    // This sets whether the attribute follows its owner when the owner is copied.
    [ Description("Get this attribute's behavior when the owning entity is copied.")]
    get;
    [ Description("Set this attribute's behavior when the owning entity is copied.")]
    set;
  }
  /// <summary>
  /// <para>Get this attribute's behavior when the owning entity is
  /// split.</para>
  /// </summary>
  SplitBehavior BehaviorOnSplit
  {
    // This sets what happens to the attribute when its owner entity is split.
    [ Description("Get this attribute's behavior when the owning entity is split.")]
    get;
    [ Description("Set this attribute's behavior when the owning entity is split.")]
    set;
  }
  /// <summary>
  /// <para>Get this attribute's behavior when the owning entity is
  /// transformed.</para>
  /// </summary>
  TransformBehavior BehaviorOnTransform
  {
    // This is applied when its owner entity is transformed.
    [ Description("Get this attribute's behavior when the owning entity is transformed.")]
    get;
    [ Description("Set this attribute's behavior when the owning entity is transformed.")]
    set;
  }
  /// <summary>
  /// <para>Get the persistence behavior of this attribute.</para>
  /// </summary>
  PersistenceBehavior Persistence
  {
    // This controls whether the attribute is kept with the model.
    [ Description("Get the persistence behavior of this attribute.")]
    get;
    [ Description("Set the persistence behavior of this attribute.")]
    set;
  }
  #endregion Properties
  #region Methods
  /// <summary>
  /// <para>Inquire the IAttributeDefinition used to create this
  /// attribute.</para>
  /// </summary>
  [ Description("Inquire the IAttributeDefinition used to create this attribute.")]
  IAttributeDefinition InqIDefinition();
  /// <summary>
  /// <para>Find an IAttributeParameter by its name.</para>
  /// </summary>
  [ Description("Find an IAttributeParameter by its name.")]
  IAttributeParameter InqIParameter(string key);
  /// <summary>
  /// <para>Create a new IAttributeParameter with specified unique key
  /// name.</para>
  /// </summary>
  [ Description("Create a new IAttributeParameter with specified unique key name.")]
  IAttributeParameter AddIParameter(string key);
  /// <summary>
  /// <para>Retrieve a list of all IAttributeParameters.</para>
  /// </summary>
  [ Description("Retrieve a list of all IAttributeParameters.")]
  IAttributeParameterArray InqIParameters();
  /// <summary>
  /// <para>Inquire the owning IEntity this attribute is attached to.</para>
  /// </summary>
  [ Description("Inquire the owning IEntity this attribute is attached to.")]
  IEntity InqIOwner();
  /// <summary>
  /// <para>Deletes the attribute from the model</para>
  /// </summary>
  [ Description("Deletes the attribute from the model")]
  void Destroy();
  #endregion Methods
}
}
