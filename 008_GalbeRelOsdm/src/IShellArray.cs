/*
 * COM collection of shells. DispId -4 supports For Each in scripting clients, DispId 0 marks Elem
 * as the default indexed member, and GetItem and GetItems return typed shells.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace GalbeRel.Osdm
{
  [Guid("463300A9-CBD5-4b1a-90CD-CAC2E0062C3B")]
  [ComVisible(true)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  public interface IShellArray : IEnumerable
  {
    [DispId(-4)] [EditorBrowsable(EditorBrowsableState.Never)] new System.Collections.IEnumerator GetEnumerator();
    [DispId(0)] [EditorBrowsable(EditorBrowsableState.Never)] Object Elem(int index);
    int Count { get; }
    IShell GetItem(int index);
    IShell[] GetItems();
  }
}
