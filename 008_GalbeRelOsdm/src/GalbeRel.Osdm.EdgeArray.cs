namespace GalbeRel.Osdm
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Runtime.InteropServices;
  using System.ComponentModel;
  
  using GalbeRel.Internal;
  
  /// <summary>
  /// Edge array from class Edge
  /// </summary>
  [Guid("23C9CB4C-CF20-4462-B4C1-C5CC37F44BA8")]
  [ClassInterface(ClassInterfaceType.None)]
  [ComVisible(true)]
  public class EdgeArray : Array, IEdgeArray
  {
    /// <summary>
    /// Wraps the given Edge array; the base Array keeps it as _Objects.
    /// </summary>
    internal EdgeArray(Edge[] Obj) : base(Obj) { }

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

    #region IEdgeArray Members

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
    /// Interface of Edge item located at the specified index position
    /// </summary>
    /// <param name="index">
    ///  Position of the element within the array
    /// </param>
    /// <returns>IEdge interface</returns>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public virtual IEdge GetItem(int index)
    {
      // The indexer's "as" cast yields null when the element is not an Edge.
      return this[index];
    }

    /// <summary>
    /// Array of Edge items
    /// </summary>
    /// <returns>IEdge[] array</returns>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public virtual IEdge[] GetItems()
    {
      // The "as" cast yields null unless _Objects converts to IEdge[]; array covariance allows an
      // Edge[].
      return _Objects as IEdge[];
    }

    /// <summary>
    /// Get the Edge located at the specified index position
    /// </summary>
    /// <param name="index"></param>
    /// <returns>Edge</returns>
    public new Edge this[int index]
    {
      // Hides the base indexer; an element that is not an Edge comes back as null.
      get { return base[index] as Edge; }
    }

    /// <summary>
    /// Array of Edge items
    /// </summary>
    /// <returns>Edge[] array</returns>
    public new Edge[] Items
    {
      // Returns the stored array itself, not a copy, so writes to it change this wrapper.
      get { return _Objects as Edge[]; }

    }
    #endregion
  }
}
