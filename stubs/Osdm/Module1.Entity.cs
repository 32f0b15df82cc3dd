// Stand-in for the CAD system's native side: entities' identity, state and attributes, the
// document's viewports, tesselations, and the callbacks the API subscribes.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using GalbeRel.Internal;

namespace GalbeRel.Internal
{
	public partial struct CAPI_ENTITY
	{
		public enum UniqueIDMatch { IDsNotEqual = 0, IDsEqual = 1 }
	}

	/// <summary>A native array of viewports: it holds one reference on each.</summary>
	public unsafe partial struct CAPI_VIEWPORT_ARRAY
	{
		public static int size(CAPI_VIEWPORT_ARRAY* array) { return ((IntPtr[])NativeHeap.Get(array).Values["Items"]).Length; }
		public static CAPI_VIEWPORT* at(CAPI_VIEWPORT_ARRAY* array, int index) { return (CAPI_VIEWPORT*)((IntPtr[])NativeHeap.Get(array).Values["Items"])[index]; }
	}

	public static unsafe class Capi
	{
		public static CAPI_EDGE* CoEdgeInqEdge(CAPI_COEDGE* coedge)
		{
			IntPtr edge;
			Module1.CAPI_InqCoEdgeEdge(coedge, out edge);
			return (CAPI_EDGE*)edge;
		}
	}
}

internal partial class Module1
{
	// The API's callbacks that the native side holds.
	internal static GalbeRel.Osdm.triggerComponentChangedDelegate ComponentModified;
	internal static GalbeRel.Osdm.OsdmMgr.convertCAPItoCOMDelegate CAPItoCOM;
	internal static GalbeRel.Osdm.OsdmMgr.convertCOMtoCAPIDelegate COMtoCAPI;

	internal static void subscribeComponentModified(GalbeRel.Osdm.triggerComponentChangedDelegate callback) { ComponentModified = callback; }
	internal static void subscribeCAPItoCOM(GalbeRel.Osdm.OsdmMgr.convertCAPItoCOMDelegate callback) { CAPItoCOM = callback; }
	internal static void subscribeCOMtoCAPI(GalbeRel.Osdm.OsdmMgr.convertCOMtoCAPIDelegate callback) { COMtoCAPI = callback; }

	/// <summary>Adds a reference to a native object.</summary>
	internal static unsafe void CAPI_AddReference(CAPI_BASE_REFCOUNT* obj)
	{
		NativeObject record = NativeHeap.Get(obj);
		if (record != null) record.References++;
	}

	/// <summary>Whether the entity's native object is still there.</summary>
	internal static unsafe bool CAPI_IsEntityActive(CAPI_ENTITY* entity) { return NativeHeap.Get(entity) != null; }

	/// <summary>The entity's unique ID, given on first asking; a copy the caller frees.</summary>
	internal static unsafe char* CAPI_InqEntityUniqueID(CAPI_ENTITY* entity)
	{
		NativeObject record = NativeHeap.Get(entity);
		if (!record.Values.ContainsKey("UniqueID")) record.Values["UniqueID"] = Guid.NewGuid().ToString("N").ToUpperInvariant();
		return (char*)Marshal.StringToHGlobalUni((string)record.Values["UniqueID"]);
	}

	/// <summary>Compares the entity's ID with another, ignoring case.</summary>
	internal static unsafe CAPI_ENTITY.UniqueIDMatch CAPI_CompareEntityUniqueID(CAPI_ENTITY* entity, char* otherId)
	{
		char* own = CAPI_InqEntityUniqueID(entity);
		bool equal = string.Equals(new string(own), new string(otherId), StringComparison.OrdinalIgnoreCase);
		free(own);
		return equal ? CAPI_ENTITY.UniqueIDMatch.IDsEqual : CAPI_ENTITY.UniqueIDMatch.IDsNotEqual;
	}

	/// <summary>Removes the attribute of that name from the entity.</summary>
	internal static unsafe CAPI_RESULT CAPI_RemoveEntityAttribute(CAPI_ENTITY* entity, char* name)
	{
		NativeObject record = NativeHeap.Get(entity);
		if (record == null) return Fail(CAPI_RESULT.CAPI_ENTITY_NOT_AVAILABLE);
		string attributeName = new string(name);
		var kept = new List<IntPtr>(Kept(record, "Attributes", new IntPtr[0]));
		IntPtr found = kept.Find(a => NativeHeap.Get((void*)a) != null && attributeName.Equals(Kept(NativeHeap.Get((void*)a), "Name", (string)null)));
		if (found == IntPtr.Zero) return Fail(CAPI_RESULT.CAPI_INVALID_PARAMETER);
		kept.Remove(found);
		record.Values["Attributes"] = kept.ToArray();
		NativeHeap.Release((void*)found);
		return CAPI_RESULT.CAPI_SUCCESS;
	}

	internal static unsafe CAPI_RESULT CAPI_SetEntityModified(CAPI_ENTITY* entity, bool modified) { return Keep(entity, "Modified", modified); }

	/// <summary>A new native array of the document's viewports.</summary>
	internal static unsafe CAPI_VIEWPORT_ARRAY* CAPI_InqDocumentViewports(CAPI_3DDOCUMENT* document)
	{
		IntPtr[] viewports;
		if (Lead(document, "Viewports", out viewports) != CAPI_RESULT.CAPI_SUCCESS) return null;
		var array = new NativeObject { Kind = "ViewportArray" };
		array.Values["Items"] = viewports;
		return NativeHeap.New<CAPI_VIEWPORT_ARRAY>(array);
	}

	/// <summary>Releases the viewports the array holds.</summary>
	internal static unsafe void CAPI_ReleaseViewportArray(CAPI_VIEWPORT_ARRAY* array)
	{
		foreach (IntPtr viewport in (IntPtr[])NativeHeap.Get(array).Values["Items"]) NativeHeap.Release((void*)viewport);
	}

	internal static unsafe CAPI_VIEWPORT* CAPI_InqDocumentActiveViewport(CAPI_3DDOCUMENT* document)
	{
		IntPtr viewport;
		Lead(document, "ActiveViewport", out viewport);
		return (CAPI_VIEWPORT*)viewport;
	}
}

/// <summary>Triangles and normals of a face, nine floats a triangle, in memory the record owns.</summary>
public static unsafe class CAPI_Tesselation
{
	private static float* Inproc(CAPI_TESSELATION* tesselation, string name)
	{
		NativeObject record = NativeHeap.Get(tesselation);
		if (record == null) return null;
		object kept;
		if (!record.Values.TryGetValue(name + "Inproc", out kept))
		{
			float[] values;
			NativeHeap.Inq(tesselation, name, out values);
			values = values ?? new float[0];
			IntPtr memory = Marshal.AllocHGlobal(Math.Max(1, values.Length) * sizeof(float));
			Marshal.Copy(values, 0, memory, values.Length);
			record.Values[name + "Inproc"] = kept = memory;
		}
		return (float*)(IntPtr)kept;
	}

	public static float* CAPI_GetTrianglesInproc(CAPI_TESSELATION* tesselation) { return Inproc(tesselation, "Triangles"); }
	public static float* CAPI_GetNormalsInproc(CAPI_TESSELATION* tesselation) { return Inproc(tesselation, "Normals"); }

	public static int CAPI_GetTriangleCount(CAPI_TESSELATION* tesselation)
	{
		float[] triangles;
		NativeHeap.Inq(tesselation, "Triangles", out triangles);
		return triangles == null ? 0 : triangles.Length / 9;
	}
}
