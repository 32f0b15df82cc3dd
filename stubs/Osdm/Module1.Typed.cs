// Stand-in for the CAD system's native side: what the API's typed members ask for. Objects found
// through a record are handed out as the navigation does (one reference for the caller); the
// modeler's new geometry is a new record of its kind with the Params that Module1.Geometry reads.
using System;
using System.Collections.Generic;
using GalbeRel.Internal;

internal partial class Module1
{
	internal static unsafe CAPI_RESULT CAPI_InqEdgeBoundingBox(CAPI_EDGE* entity, out IntPtr item) { return Lead(entity, "BoundingBox", out item); }
	internal static unsafe CAPI_RESULT CAPI_InqFaceBoundingBox(CAPI_FACE* entity, out IntPtr item) { return Lead(entity, "BoundingBox", out item); }
	internal static unsafe CAPI_RESULT CAPI_InqLoopBoundingBox(CAPI_LOOP* entity, out IntPtr item) { return Lead(entity, "BoundingBox", out item); }
	internal static unsafe CAPI_RESULT CAPI_InqShellBoundingBox(CAPI_SHELL* entity, out IntPtr item) { return Lead(entity, "BoundingBox", out item); }
	internal static unsafe CAPI_RESULT CAPI_InqComponentBoundingBox(CAPI_COMPONENT* entity, out IntPtr item) { return Lead(entity, "BoundingBox", out item); }
	internal static unsafe CAPI_RESULT CAPI_InqComponentTransform(CAPI_COMPONENT* entity, out IntPtr item) { return Lead(entity, "Transform", out item); }
	internal static unsafe CAPI_RESULT CAPI_InqSelectionItemGlobalTransform(CAPI_SELECTION_ITEM* entity, out IntPtr item) { return Lead(entity, "GlobalTransform", out item); }
	internal static unsafe CAPI_RESULT CAPI_InqSelectionItemReferencedComponent(CAPI_SELECTION_ITEM* entity, out IntPtr item) { return Lead(entity, "ReferencedComponent", out item); }
	internal static unsafe CAPI_RESULT CAPI_InqSelectionItemReferencedEntity(CAPI_SELECTION_ITEM* entity, out IntPtr item) { return Lead(entity, "ReferencedEntity", out item); }
	internal static unsafe CAPI_RESULT CAPI_InqEdgeTrimmedCurve(CAPI_EDGE* entity, GalbeRel.Osdm.CurveRepresentation representation, out IntPtr item) { return Lead(entity, "TrimmedCurve", out item); }
	internal static unsafe CAPI_RESULT CAPI_InqFaceTrimmedSurface(CAPI_FACE* entity, GalbeRel.Osdm.SurfaceRepresentation representation, out IntPtr item) { return Lead(entity, "TrimmedSurface", out item); }
	internal static unsafe CAPI_RESULT CAPI_InqSheetMetalPartSideFaces(CAPI_SHEET_METAL_PART* entity, CAPI_BASE* face, CAPI_BASE* box, out IntPtr[] items) { return Lead(entity, "SideFaces", out items); }

	/// <summary>The items that match; the others' references are given back.</summary>
	private static unsafe IntPtr[] Matching(IntPtr[] items, Func<NativeObject, bool> match)
	{
		var kept = new List<IntPtr>();
		foreach (IntPtr item in items)
		{
			if (match(NativeHeap.Get((void*)item))) kept.Add(item); else NativeHeap.Release((void*)item);
		}
		return kept.ToArray();
	}

	internal static unsafe CAPI_RESULT CAPI_InqPlanarProfileEdges2D(CAPI_PLANAR_PROFILE* entity, GalbeRel.Osdm.GeometryType geometryType, out IntPtr[] items)
	{
		CAPI_RESULT result = Lead(entity, "Edges2D", out items);
		if (result == CAPI_RESULT.CAPI_SUCCESS) items = Matching(items, e => Kept(e, "GeometryType", GalbeRel.Osdm.GeometryType.Real) == geometryType);
		return result;
	}

	/// <summary>The body's planar faces; the stand-in does not cut them with the profile.</summary>
	internal static unsafe CAPI_RESULT CAPI_InqPlanarFacesHitByProfile(CAPI_SHEETADVISOR_UTILITIES* utilities, CAPI_BASE* profile, CAPI_TRANSFORM3D* profileTransform, CAPI_BASE* body, CAPI_TRANSFORM3D* bodyTransform, out IntPtr[] items)
	{
		items = new IntPtr[0];
		if (NativeHeap.Get(profile) == null) return Fail(CAPI_RESULT.CAPI_INVALID_PARAMETER);
		CAPI_RESULT result = Lead(body, "Faces", out items);
		if (result == CAPI_RESULT.CAPI_SUCCESS) items = Matching(items, f => Kept(f, "GeometryKind", f.Kind) == "Plane");
		return result;
	}

	/// <summary>The entity of that ID among all the host's objects.</summary>
	internal static unsafe CAPI_RESULT CAPI_InqComponentEntityByUniqueID(CAPI_COMPONENT* entity, string id, bool contents, out IntPtr item)
	{
		item = IntPtr.Zero;
		if (NativeHeap.Get(entity) == null) return Fail(CAPI_RESULT.CAPI_ENTITY_NOT_AVAILABLE);
		NativeObject found;
		item = (IntPtr)NativeHeap.Find(r => string.Equals(Kept(r, "UniqueID", (string)null), id, StringComparison.OrdinalIgnoreCase), out found);
		if (found != null) found.References++;
		return CAPI_RESULT.CAPI_SUCCESS;
	}

	// ---------------- Attributes and their parameters --------------------

	private static unsafe CAPI_RESULT Named(void* owner, string list, string name, out IntPtr item)
	{
		item = IntPtr.Zero;
		IntPtr[] items;
		CAPI_RESULT result = Lead(owner, list, out items);
		if (result != CAPI_RESULT.CAPI_SUCCESS) return result;
		items = Matching(items, r => Kept(r, "Name", (string)null) == name);
		if (items.Length > 0) item = items[0];
		return CAPI_RESULT.CAPI_SUCCESS;
	}

	private static unsafe CAPI_RESULT AddNamed(void* owner, string list, string name, NativeObject added, out IntPtr item)
	{
		CAPI_RESULT result = Named(owner, list, name, out item);
		if (result != CAPI_RESULT.CAPI_SUCCESS) return result;
		if (item != IntPtr.Zero)
		{
			NativeHeap.Release((void*)item);
			item = IntPtr.Zero;
			return Fail(CAPI_RESULT.CAPI_INVALID_PARAMETER);
		}
		NativeObject record = NativeHeap.Get(owner);
		added.Values["Name"] = name;
		added.Values["Owner"] = (IntPtr)owner;
		added.References = 2;
		item = (IntPtr)NativeHeap.New<CAPI_BASE>(added);
		var items = new List<IntPtr>(Kept(record, list, new IntPtr[0]));
		items.Add(item);
		record.Values[list] = items.ToArray();
		return CAPI_RESULT.CAPI_SUCCESS;
	}

	internal static unsafe CAPI_RESULT CAPI_InqEntityAttribute(CAPI_ENTITY* entity, string name, out IntPtr item) { return Named(entity, "Attributes", name, out item); }
	internal static unsafe CAPI_RESULT CAPI_InqAttributeParameter(CAPI_ATTRIBUTE* attribute, string key, out IntPtr item) { return Named(attribute, "Parameters", key, out item); }

	internal static unsafe CAPI_RESULT CAPI_EntityAddAttribute(CAPI_ENTITY* entity, string name, bool persistent, out IntPtr item)
	{
		var attribute = new NativeObject { Kind = "Attribute" };
		attribute.Values["Persistence"] = persistent ? GalbeRel.Osdm.PersistenceBehavior.Persistent : GalbeRel.Osdm.PersistenceBehavior.Transient;
		return AddNamed(entity, "Attributes", name, attribute, out item);
	}

	internal static unsafe CAPI_RESULT CAPI_AttributeAddParameter(CAPI_ATTRIBUTE* attribute, string key, out IntPtr item)
	{
		var parameter = new NativeObject { Kind = "AttributeParameter" };
		parameter.Values["KeyName"] = key;
		return AddNamed(attribute, "Parameters", key, parameter, out item);
	}

	// ---------------- Selection items --------------------

	/// <summary>A selection item of the path; its component is the last one the path names.</summary>
	internal static unsafe CAPI_RESULT CAPI_Document3DCreateSelectionItem(CAPI_3DDOCUMENT* document, string path, CAPI_BASE* entity, out IntPtr item)
	{
		item = IntPtr.Zero;
		if (NativeHeap.Get(document) == null) return Fail(CAPI_RESULT.CAPI_ENTITY_NOT_AVAILABLE);
		if (string.IsNullOrEmpty(path)) return Fail(CAPI_RESULT.CAPI_INVALID_PARAMETER);
		string name = path.TrimEnd('/').Substring(path.TrimEnd('/').LastIndexOf('/') + 1);
		NativeObject component;
		void* address = NativeHeap.Find(r => (r.Kind == "Part" || r.Kind == "Assembly") && Kept(r, "Name", (string)null) == name, out component);
		if (address == null) return Fail(CAPI_RESULT.CAPI_INVALID_PARAMETER);
		component.References++;
		var selection = new NativeObject { Kind = "SelectionItem" };
		selection.Values["ObjectPath"] = path;
		selection.Values["ReferencedComponent"] = (IntPtr)address;
		NativeObject referenced = NativeHeap.Get(entity);
		if (referenced != null)
		{
			referenced.References++;
			selection.Values["ReferencedEntity"] = (IntPtr)entity;
		}
		item = (IntPtr)NativeHeap.New<CAPI_SELECTION_ITEM>(selection);
		return CAPI_RESULT.CAPI_SUCCESS;
	}

	// ---------------- The modeler's new geometry --------------------

	/// <summary>
	/// A new record of the kind with the Params. Simple geometry needs a direction (Params[3..5])
	/// and, where it has one, a positive radius (Params[6]).
	/// </summary>
	private static unsafe CAPI_RESULT Made(CAPI_MODELER* modeler, string kind, double[] parameters, out IntPtr item)
	{
		item = IntPtr.Zero;
		if (NativeHeap.Get(modeler) == null) return Fail(CAPI_RESULT.CAPI_ENTITY_NOT_AVAILABLE);
		if (parameters != null && parameters.Length >= 6 && (Unit(new[] { parameters[3], parameters[4], parameters[5] }) == null || (parameters.Length > 6 && parameters[6] <= 0)))
		{
			return Fail(CAPI_RESULT.CAPI_INVALID_PARAMETER);
		}
		var record = new NativeObject { Kind = kind };
		record.Values["Params"] = parameters;
		item = (IntPtr)NativeHeap.New<CAPI_BASE>(record);
		return CAPI_RESULT.CAPI_SUCCESS;
	}

	internal static unsafe CAPI_RESULT CAPI_ModelerCreateLine(CAPI_MODELER* modeler, double x1, double y1, double z1, double x2, double y2, double z2, out IntPtr item)
	{
		return Made(modeler, "Line", new[] { x1, y1, z1, x2 - x1, y2 - y1, z2 - z1 }, out item);
	}

	internal static unsafe CAPI_RESULT CAPI_ModelerCreateCircle(CAPI_MODELER* modeler, double x, double y, double z, double nx, double ny, double nz, double radius, out IntPtr item)
	{
		return Made(modeler, "Circle", new[] { x, y, z, nx, ny, nz, radius }, out item);
	}

	internal static unsafe CAPI_RESULT CAPI_ModelerCreatePlane(CAPI_MODELER* modeler, double x, double y, double z, double nx, double ny, double nz, out IntPtr item)
	{
		return Made(modeler, "Plane", new[] { x, y, z, nx, ny, nz }, out item);
	}

	internal static unsafe CAPI_RESULT CAPI_ModelerCreateCylinder(CAPI_MODELER* modeler, double x, double y, double z, double dx, double dy, double dz, double radius, out IntPtr item)
	{
		return Made(modeler, "Cylinder", new[] { x, y, z, dx, dy, dz, radius }, out item);
	}

	/// <summary>An edge or face on the geometry: it takes the geometry's kind and Params, and keeps its range.</summary>
	private static unsafe CAPI_RESULT Bounded(CAPI_MODELER* modeler, string kind, CAPI_BASE* geometry, double[] range, out IntPtr item)
	{
		item = IntPtr.Zero;
		double[] p;
		CAPI_RESULT result;
		NativeObject source = Geometry(geometry, out p, out result);
		if (source == null) return result == CAPI_RESULT.CAPI_ENTITY_NOT_AVAILABLE ? Fail(CAPI_RESULT.CAPI_INVALID_PARAMETER) : result;
		if (range[0] >= range[1] || (range.Length > 2 && range[2] >= range[3])) return Fail(CAPI_RESULT.CAPI_INVALID_PARAMETER);
		result = Made(modeler, kind, (double[])p.Clone(), out item);
		if (result == CAPI_RESULT.CAPI_SUCCESS)
		{
			NativeObject record = NativeHeap.Get((void*)item);
			record.Values["GeometryKind"] = Kept(source, "GeometryKind", source.Kind);
			record.Values["Range"] = range;
		}
		return result;
	}

	internal static unsafe CAPI_RESULT CAPI_ModelerCreateEdge(CAPI_MODELER* modeler, CAPI_BASE* curve, double low, double high, out IntPtr item) { return Bounded(modeler, "Edge", curve, new[] { low, high }, out item); }
	internal static unsafe CAPI_RESULT CAPI_ModelerCreateFace(CAPI_MODELER* modeler, CAPI_BASE* surface, double uLow, double uHigh, double vLow, double vHigh, out IntPtr item) { return Bounded(modeler, "Face", surface, new[] { uLow, uHigh, vLow, vHigh }, out item); }

	/// <summary>A linear edge from the first point to the second.</summary>
	internal static unsafe CAPI_RESULT CAPI_ModelerCreateLinearEdge(CAPI_MODELER* modeler, double x1, double y1, double z1, double x2, double y2, double z2, out IntPtr item)
	{
		CAPI_RESULT result = CAPI_ModelerCreateLine(modeler, x1, y1, z1, x2, y2, z2, out item);
		if (result != CAPI_RESULT.CAPI_SUCCESS) return result;
		IntPtr line = item;
		result = Bounded(modeler, "Edge", (CAPI_BASE*)line, new[] { 0.0, 1.0 }, out item);
		NativeHeap.Release((void*)line);
		if (result == CAPI_RESULT.CAPI_SUCCESS) NativeHeap.Get((void*)item).Values["Length"] = Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1) + (z2 - z1) * (z2 - z1));
		return result;
	}

	/// <summary>A new record of the same kind with copies of the values, but an ID and attributes of its own.</summary>
	private static unsafe CAPI_RESULT Copied(CAPI_MODELER* modeler, CAPI_BASE* entity, string kind, out IntPtr item)
	{
		item = IntPtr.Zero;
		NativeObject source = NativeHeap.Get(entity);
		if (source == null || source.Kind != kind) return Fail(CAPI_RESULT.CAPI_INVALID_PARAMETER);
		CAPI_RESULT result = Made(modeler, kind, null, out item);
		if (result != CAPI_RESULT.CAPI_SUCCESS) return result;
		NativeObject copy = NativeHeap.Get((void*)item);
		foreach (KeyValuePair<string, object> value in source.Values)
		{
			if (value.Key == "UniqueID" || value.Key == "Attributes") continue;
			copy.Values[value.Key] = value.Value is Array ? ((Array)value.Value).Clone() : value.Value;
		}
		return CAPI_RESULT.CAPI_SUCCESS;
	}

	internal static unsafe CAPI_RESULT CAPI_ModelerCopyEdge(CAPI_MODELER* modeler, CAPI_BASE* edge, out IntPtr item) { return Copied(modeler, edge, "Edge", out item); }
	internal static unsafe CAPI_RESULT CAPI_ModelerCopyFace(CAPI_MODELER* modeler, CAPI_BASE* face, out IntPtr item) { return Copied(modeler, face, "Face", out item); }
}
