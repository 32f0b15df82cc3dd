/*
 * Collection of IComponent objects exposed to COM, supporting late-bound iteration and indexing as
 * well as typed retrieval.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.ComponentModel;
using GalbeRel.Osdm;

namespace GalbeRel.Osdm
{
[ Guid("74869327-DD0E-4d56-ABEB-12A2E523DC8F")]
[ ComVisible(true)]
[EditorBrowsable(EditorBrowsableState.Never)]
 public interface IComponentArray : IEnumerable
{
  #region Properties
  [ DispId(-4)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  new IEnumerator GetEnumerator();
  [ DispId(0)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  object Elem(int index);
  int Count
  {
    get;
  }
  #endregion Properties
  #region Methods
  IComponent GetItem(int index);
  /// <summary>
  /// Returns every item at once as a typed array, avoiding one GetItem call per index.
  /// </summary>
  IComponent[] GetItems();
  #endregion Methods
}
}
