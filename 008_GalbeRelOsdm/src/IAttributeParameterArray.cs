/*
 * Collection of IAttributeParameter objects exposed to COM; the untyped members serve late-bound
 * callers and the typed ones serve .NET callers.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.ComponentModel;
using GalbeRel.Osdm;

namespace GalbeRel.Osdm
{
[ Guid("A9567B46-58F3-42bd-BE15-732B2B8C705F")]
[ ComVisible(true)]
[EditorBrowsable(EditorBrowsableState.Never)]
 public interface IAttributeParameterArray : IEnumerable
{
  #region Properties
  [ DispId(-4)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  new IEnumerator GetEnumerator();
  /// <summary>
  /// DispId 0 makes Elem the default member, so late-bound code can index the collection directly
  /// and receives each item as object.
  /// </summary>
  [ DispId(0)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  object Elem(int index);
  int Count
  {
    get;
  }
  #endregion Properties
  #region Methods
  IAttributeParameter GetItem(int index);
  IAttributeParameter[] GetItems();
  #endregion Methods
}
}
