using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using GalbeRel.Osdm;

namespace GalbeRel.Osdm
{
/// <summary>
/// <para>Base object for part/assembly structure.</para>
/// </summary>
[ Guid("2E4C12B5-E520-4544-B654-7A86081D6340")]
[ ComVisible(true)]
[ Description("Base object for part/assembly structure.")]
 public interface IComponent
{
  #region Properties
  /// <summary>
  /// <para>Component name</para>
  /// </summary>
  [ Description("Component name")]
  string Name
  {
    // A component can have more than one parent, as InqIParents and InqIInstances show. Do not
    // assume the name is unique in the tree.
    get;
  }
  /// <summary>
  /// <para>ComponentArray of child components, excluding CoordinateSystems</para>
  /// </summary>
  [ Description("ComponentArray of child components, excluding CoordinateSystems.")]
  IComponentArray InqIChildren();
  /// <summary>
  /// <para>Transformation relative to its parent component(s).</para>
  /// </summary>
  [ Description("Transformation relative to its parent component(s).")]
  ITransform3D ITransform
  {
    // The transform is relative to the parent component. To reach world coordinates, combine the
    // transforms up the parent chain.
    get;
  }
  /// <summary>
  /// <para>CoordinateSystemArray of coordinate systems</para>
  /// </summary>
  [ Description("CoordinateSystemArray of coordinate systems")]
  ICoordinateSystemArray InqICoordinateSystems();
  /// <summary>
  /// <para>ComponentArray of parent components.</para>
  /// </summary>
  [ Description("ComponentArray of parent components.")]
  IComponentArray InqIParents();
  /// <summary>
  /// <para>ComponentArray of parent components.</para>
  /// </summary>
  [ Description("ComponentArray of parent components.")]
  IComponentArray InqIInstances();
  /// <summary>
  /// <para>Inquire the axis-parallel bounding box of this component (in 
  /// LCS).</para>
  /// </summary>
  [ Description("Inquire the axis-parallel bounding box of this component (in  LCS).")]
  IBox3D IBoundingBox
  {
    // The box is given in the component's local coordinate system. Apply ITransform before
    // comparing it with boxes from other components.
    get;
  }
  #endregion Properties
  #region Methods
  /// <summary>
  /// <para>Finds entity with matching ID in component.</para>
  /// </summary>
  [ Description("Finds entity with matching ID in component.")]
  IEntity InqIEntityByUniqueID(string ID
    , [ MarshalAs(UnmanagedType.U1)] bool contents);
  /// <summary>
  /// This returns a one-byte (U1) bool, like the other flag queries here.
  /// </summary>
  [ return: MarshalAs(UnmanagedType.U1)] bool IsShared();
  [ return: MarshalAs(UnmanagedType.U1)] bool IsSelective();
  /// <summary>
  /// The content can only be used according to InqLoadStatus, so check that status before reading
  /// the content.
  /// </summary>
  IComponentContent InqIContent();
  LoadStatus InqLoadStatus();
  #endregion Methods
}
}
