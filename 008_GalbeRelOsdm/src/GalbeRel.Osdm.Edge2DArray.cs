namespace GalbeRel.Osdm
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Runtime.InteropServices;
  using System.ComponentModel;
  
  using GalbeRel.Internal;

  /// <summary>
  /// 2D edges array from class Edge2D
  /// </summary>
  [Guid("CD4B054F-D979-4e53-8E69-EF801586B335")]
  [ClassInterface(ClassInterfaceType.None)]
  [ComVisible(true)]
  public class Edge2DArray : Array, IEdge2DArray
  {
    /// <summary>
    /// Wraps the given Edge2D array; the base Array keeps it as _Objects.
    /// </summary>
    internal Edge2DArray(Edge2D[] Obj) : base(Obj) { }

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

    #region IEdge2DArray Members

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
    /// Interface of Edge2D item located at the specified index position
    /// </summary>
    /// <param name="index">
    ///  Position of the element within the array
    /// </param>
    /// <returns>IEdge2D interface</returns>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public virtual IEdge2D GetItem(int index)
    {
      // The indexer's "as" cast yields null when the element is not an Edge2D.
      return this[index];
    }

    /// <summary>
    /// Array of Edge2D items
    /// </summary>
    /// <returns>IEdge2D[] array</returns>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public virtual IEdge2D[] GetItems()
    {
      // The "as" cast yields null unless _Objects is an array convertible to IEdge2D[]; array
      // covariance allows an Edge2D[].
      return _Objects as IEdge2D[];
    }



    /// <summary>
    /// Get the Edge2D located at the specified index position
    /// </summary>
    /// <param name="index"></param>
    /// <returns>Edge2D</returns>
    public new Edge2D this[int index]
    {
      // Hides the base indexer; an element that is not an Edge2D comes back as null.
      get { return base[index] as Edge2D; }
    }

    /// <summary>
    /// Array of Edge2D items
    /// </summary>
    /// <returns>Edge2D[] array</returns>
    public new Edge2D[] Items
    {
      // Returns the stored array itself, not a copy, so writes to it change this wrapper.
      get { return _Objects as Edge2D[]; }

    }
    #endregion
  }
}
