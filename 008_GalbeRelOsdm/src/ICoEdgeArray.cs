/*
 * COM-visible collection of ICoEdge objects, hidden from IntelliSense, with a Count and typed
 * access to one item or the whole array.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.ComponentModel;
using GalbeRel.Osdm;

namespace GalbeRel.Osdm
{
[ Guid("38CE737D-07DC-4e3b-B381-9DFC34CCA0BF")]
[ ComVisible(true)]
[EditorBrowsable(EditorBrowsableState.Never)]
 public interface ICoEdgeArray : IEnumerable
{
  #region Properties
  /// <summary>
  /// Re-declared with new so that the COM enumerator DispId -4 attaches to the method inherited
  /// from IEnumerable.
  /// </summary>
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
  ICoEdge GetItem(int index);
  ICoEdge[] GetItems();
  #endregion Methods
}
}
