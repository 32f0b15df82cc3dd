namespace GalbeRel.Osdm
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Runtime.InteropServices;
  using System.ComponentModel;
  
  using GalbeRel.Internal;
  
  /// <summary>
  /// 2D loop array from class Loop2D
  /// </summary>
  [Guid("56969B0F-0A87-4c07-AEF8-F9CDC8231E03")]
  [ClassInterface(ClassInterfaceType.None)]
  [ComVisible(true)]
  public class Loop2DArray : Array, ILoop2DArray
  {
    /// <summary>
    /// Wraps the given Loop2D array; the base Array keeps it as _Objects.
    /// </summary>
    internal Loop2DArray(Loop2D[] Obj) : base(Obj) { }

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

    #region ILoop2DArray Members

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
    /// Interface of Loop2D item located at the specified index position
    /// </summary>
    /// <param name="index">
    ///  Position of the element within the array
    /// </param>
    /// <returns>ILoop2D interface</returns>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public virtual ILoop2D GetItem(int index)
    {
      // The indexer's "as" cast yields null when the element is not a Loop2D.
      return this[index];
    }

    /// <summary>
    /// Array of Loop2D items
    /// </summary>
    /// <returns>ILoop2D[] array</returns>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public virtual ILoop2D[] GetItems()
    {
      // The "as" cast yields null unless _Objects is an array convertible to ILoop2D[]; array
      // covariance allows a Loop2D[].
      return _Objects as ILoop2D[];
    }

    /// <summary>
    /// Get the Loop2D located at the specified index position
    /// </summary>
    /// <param name="index"></param>
    /// <returns>Loop2D</returns>
    public new Loop2D this[int index]
    {
      // Hides the base indexer; an element that is not a Loop2D comes back as null, not as an
      // exception.
      get { return base[index] as Loop2D; }
    }

    /// <summary>
    /// Array of Loop2D items
    /// </summary>
    /// <returns>Loop2D[] array</returns>
    public new Loop2D[] Items
    {
      // Returns the stored array itself, not a copy, so writes to it change this wrapper.
      get { return _Objects as Loop2D[]; }

    }

    #endregion
  }
}
