/*
 * Read-only COM collection of ICoordinateSystem objects, following the same enumerable,
 * default-member and typed-access pattern as the other array interfaces.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.ComponentModel;
using GalbeRel.Osdm;

namespace GalbeRel.Osdm
{
[ Guid("6F6ABB36-F3A8-4abe-89C9-0F42907F1FB1")]
[ ComVisible(true)]
[EditorBrowsable(EditorBrowsableState.Never)]
 public interface ICoordinateSystemArray : IEnumerable
{
  #region Properties
  [ DispId(-4)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  new IEnumerator GetEnumerator();
  [ DispId(0)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  object Elem(int index);
  /// <summary>
  /// Count is the number of elements held, and callers pair it with Elem or GetItem when indexing.
  /// </summary>
  int Count
  {
    get;
  }
  #endregion Properties
  #region Methods
  ICoordinateSystem GetItem(int index);
  ICoordinateSystem[] GetItems();
  #endregion Methods
}
}
