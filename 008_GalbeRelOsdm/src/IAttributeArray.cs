/*
 * Read-only COM collection of IAttribute objects, reachable by late-bound enumeration and indexing
 * or by typed GetItem and GetItems.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.ComponentModel;
using GalbeRel.Osdm;

namespace GalbeRel.Osdm
{
[ Guid("CAD485D8-4DD0-4dd7-AE62-852FDFECE897")]
[ ComVisible(true)]
[EditorBrowsable(EditorBrowsableState.Never)]
 public interface IAttributeArray : IEnumerable
{
  #region Properties
  /// <summary>
  /// DispId -4 is the COM enumerator slot that lets For Each loops in scripting clients iterate
  /// over the items.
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
  IAttribute GetItem(int index);
  IAttribute[] GetItems();
  #endregion Methods
}
}
