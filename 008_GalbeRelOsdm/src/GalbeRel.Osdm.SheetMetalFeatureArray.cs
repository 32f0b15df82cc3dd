namespace GalbeRel.Osdm
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Runtime.InteropServices;
  using System.ComponentModel;
  
  using GalbeRel.Internal;
  
  /// <summary>
  /// SheetMetalFeature array from class SheetMetalFeature
  /// </summary>
  [Guid("dffba1fa-2dba-4fe1-9b2e-ae56c8e43a30")]
  [ClassInterface(ClassInterfaceType.None)]
  [ComVisible(true)]
  public class SheetMetalFeatureArray : Array, ISheetMetalFeatureArray
  {
    /// <summary>
    /// Wraps the given SheetMetalFeature array; elements may be bend, punch, stamp or relief
    /// subclasses.
    /// </summary>
    internal SheetMetalFeatureArray(SheetMetalFeature[] Obj) : base(Obj) { }

    #region "internal"
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override IEnumerator GetEnumerator()
    {
      // BaseEnumerator walks this array, which lets COM and foreach clients enumerate it.
      return new BaseEnumerator(this);
    }

    public override int Count
    {
      get { return base.Count; }
    }

    #endregion

    #region ISheetMetalFeatureArray Members

    /// <summary>
    /// Get the object located at the specified index position
    /// </summary>
    /// <param name="index">
    ///  Position of the element within the array
    /// </param>
    /// <returns>Object</returns>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public virtual object Elem(int index)
    {
      // Untyped access for late-bound clients; the result is the same as the typed indexer.
      return this[index];
    }

    /// <summary>
    /// Interface of SheetMetalFeature item located at the specified index position
    /// </summary>
    /// <param name="index">
    ///  Position of the element within the array
    /// </param>
    /// <returns>ISheetMetalFeature interface</returns>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public virtual ISheetMetalFeature GetItem(int index)
    {
      // Subclass instances are returned through the ISheetMetalFeature interface.
      return this[index];
    }

    /// <summary>
    /// Array of SheetMetalFeature items
    /// </summary>
    /// <returns>ISheetMetalFeature[] array</returns>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public virtual ISheetMetalFeature[] GetItems()
    {
      // The "as" cast yields null unless _Objects converts to ISheetMetalFeature[]; array
      // covariance allows a SheetMetalFeature[].
      return _Objects as ISheetMetalFeature[];
    }

    /// <summary>
    /// Get the SheetMetalFeature located at the specified index position
    /// </summary>
    /// <param name="index"></param>
    /// <returns>SheetMetalFeature</returns>
    public new SheetMetalFeature this[int index]
    {
      // Hides the base indexer; an element that is not a SheetMetalFeature comes back as null.
      get { return base[index] as SheetMetalFeature; }
    }

    /// <summary>
    /// Array of SheetMetalFeature items
    /// </summary>
    /// <returns>SheetMetalFeature[] array</returns>
    public new SheetMetalFeature[] Items
    {
      // Returns the stored array itself, not a copy, so writes to it change this wrapper.
      get { return _Objects as SheetMetalFeature[]; }

    }

    #endregion
  }
}
