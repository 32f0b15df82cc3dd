/*
 * COM collection of wires. DispId -4 supports For Each, DispId 0 marks Elem as the default member,
 * and GetItem and GetItems return typed wires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ComponentModel;


namespace GalbeRel.Osdm
{
  [Guid("586DEAF5-1D4E-4288-ADB2-0052AA1C10EB")] 
  [ComVisible(true)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  public interface IWireArray : IEnumerable
  {
    [DispId(-4)] [EditorBrowsable(EditorBrowsableState.Never)] new System.Collections.IEnumerator GetEnumerator();
    [DispId(0)] [EditorBrowsable(EditorBrowsableState.Never)] Object Elem(int index);
    int Count { get; }
    IWire GetItem(int index);
    IWire[] GetItems();
  }
}
