/*
 * COM collection of viewports. DispId -4 lets scripting clients iterate with For Each, DispId 0
 * makes Elem the default indexed member, and GetItem and GetItems return typed viewports.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace GalbeRel.Osdm
{
    [Guid("AC3C4581-76F8-475f-B3E2-545D7D4AAAFB")]
    [ComVisible(true)] 
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IViewportArray : IEnumerable
    {
        [DispId(-4)] [EditorBrowsable(EditorBrowsableState.Never)] new System.Collections.IEnumerator GetEnumerator();
        [DispId(0)] [EditorBrowsable(EditorBrowsableState.Never)] Object Elem(int index);
        int Count { get; }
        IViewport GetItem(int index);
        IViewport[] GetItems();
    }
}
