/*
 * COM collection of sheet-metal features returned by ISheetMetalPart searches. DispId -4
 * (DISPID_NEWENUM) lets scripting clients loop over it with For Each. DispId 0 makes Elem the
 * default member, returning object, where GetItem returns the typed feature.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace GalbeRel.Osdm
{
	[Guid("483ba5ad-48fb-4a51-aae9-1e1d2e9cebc5")]
	[ComVisible(true)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface ISheetMetalFeatureArray : IEnumerable
	{
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DispId(-4)] new System.Collections.IEnumerator GetEnumerator();
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DispId(0)] Object Elem(int index);
		int Count { get; }
		ISheetMetalFeature GetItem(int index);
		ISheetMetalFeature[] GetItems();
	}
}
