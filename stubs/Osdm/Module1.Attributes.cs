// Stand-in for the CAD system's native side: attributes and their parameters, the registration
// of the wrapper factories of the native types with functions of their own, and the modeler's
// changes to temporary geometry.
using System;
using GalbeRel.Internal;

namespace GalbeRel.Internal
{
	// The native side's own names for the behaviours; their values are those of the API's enums.
	public enum SplitBehavior { Detach, Maintain, Copy }
	public enum MergeBehavior { Detach, Maintain }
	public enum CopyBehavior { Detach = 0, Copy = 2 }
	public enum TransformBehavior { Detach, Maintain }
	public enum FilingBehavior { Transient, Persistent }
	public enum ActionType { ACTIONTYPE_POST, ACTIONTYPE_LISP_FORM }
}

internal partial class Module1
{
	/// <summary>How often a component change was signalled (the native module's counter).</summary>
	internal static int componentChangedCount;

	private static unsafe CAPI_RESULT Keep(void* entity, string name, object value)
	{
		NativeObject record = NativeHeap.Get(entity);
		if (record == null) return Fail(CAPI_RESULT.CAPI_ENTITY_NOT_AVAILABLE);
		record.Values[name] = value;
		return CAPI_RESULT.CAPI_SUCCESS;
	}

	// ---------------- Factories of native types --------------------

	internal static unsafe void set_AttributeParameter_constructor(void* factory) { RegisterFactory("AttributeParameter", factory); }
	internal static unsafe void set_Attribute_constructor(void* factory) { RegisterFactory("Attribute", factory); }
	internal static unsafe void set_Document3D_constructor(void* factory) { RegisterFactory("Document3D", factory); }
	internal static unsafe void set_Modeler_constructor(void* factory) { RegisterFactory("Modeler", factory); }

	// ---------------- Attribute parameters --------------------

	internal static unsafe CAPI_RESULT CAPI_SetAttributeParameterStringValue(CAPI_ATTRIBUTE_PARAMETER* parameter, char* value) { return Keep(parameter, "StringValue", new string(value)); }
	internal static unsafe CAPI_RESULT CAPI_SetAttributeParameterDoubleValue(CAPI_ATTRIBUTE_PARAMETER* parameter, double value) { return Keep(parameter, "DoubleValue", value); }
	internal static unsafe CAPI_RESULT CAPI_SetAttributeParameterIntegerValue(CAPI_ATTRIBUTE_PARAMETER* parameter, int value) { return Keep(parameter, "IntegerValue", value); }
	internal static unsafe CAPI_RESULT CAPI_SetAttributeParameterVectorValue(CAPI_ATTRIBUTE_PARAMETER* parameter, double x, double y, double z) { return Keep(parameter, "VectorValue", new[] { x, y, z }); }

	// ---------------- Attributes --------------------

	/// <summary>Deletes the attribute: its owner no longer has it.</summary>
	internal static unsafe CAPI_RESULT CAPI_DestroyAttribute(CAPI_ATTRIBUTE* attribute)
	{
		NativeObject record = NativeHeap.Get(attribute);
		if (record == null) return Fail(CAPI_RESULT.CAPI_ENTITY_NOT_AVAILABLE);
		NativeObject owner = NativeHeap.Get((void*)Kept(record, "Owner", IntPtr.Zero));
		var kept = new System.Collections.Generic.List<IntPtr>(owner == null ? new IntPtr[0] : Kept(owner, "Attributes", new IntPtr[0]));
		if (kept.Remove((IntPtr)attribute))
		{
			owner.Values["Attributes"] = kept.ToArray();
			NativeHeap.Release(attribute);
		}
		return CAPI_RESULT.CAPI_SUCCESS;
	}

	internal static unsafe CAPI_RESULT CAPI_SetAttributeBehaviorOnSplit(CAPI_ATTRIBUTE* attribute, SplitBehavior value) { return Keep(attribute, "BehaviorOnSplit", (GalbeRel.Osdm.SplitBehavior)value); }
	internal static unsafe CAPI_RESULT CAPI_SetAttributeBehaviorOnMerge(CAPI_ATTRIBUTE* attribute, MergeBehavior value) { return Keep(attribute, "BehaviorOnMerge", (GalbeRel.Osdm.MergeBehavior)value); }
	internal static unsafe CAPI_RESULT CAPI_SetAttributeBehaviorOnCopy(CAPI_ATTRIBUTE* attribute, CopyBehavior value) { return Keep(attribute, "BehaviorOnCopy", (GalbeRel.Osdm.CopyBehavior)value); }
	internal static unsafe CAPI_RESULT CAPI_SetAttributeBehaviorOnTransform(CAPI_ATTRIBUTE* attribute, TransformBehavior value) { return Keep(attribute, "BehaviorOnTransform", (GalbeRel.Osdm.TransformBehavior)value); }
	internal static unsafe CAPI_RESULT CAPI_SetAttributePersistence(CAPI_ATTRIBUTE* attribute, FilingBehavior value) { return Keep(attribute, "Persistence", (GalbeRel.Osdm.PersistenceBehavior)value); }

	// ---------------- The modeler's changes to temporary geometry --------------------

	/// <summary>
	/// Moves a record's geometry: the points of Params and Points are transformed, its directions
	/// turned, and its radius (Params[6] of circles and cylinders) scaled.
	/// </summary>
	private static unsafe CAPI_RESULT TransformGeometry(void* entity, CAPI_TRANSFORM3D* transform)
	{
		NativeObject record = NativeHeap.Get(entity);
		NativeTransform matrix = NativeHeap.Get<NativeTransform>(transform);
		if (record == null) return Fail(CAPI_RESULT.CAPI_ENTITY_NOT_AVAILABLE);
		if (matrix == null) return Fail(CAPI_RESULT.CAPI_INVALID_PARAMETER);
		object kept;
		if (record.Values.TryGetValue("Points", out kept))
		{
			var points = (double[])((double[])kept).Clone();
			for (int i = 0; i + 2 < points.Length; i += 3)
			{
				CAPI_Transform3DApplyToPoint(transform, ref points[i], ref points[i + 1], ref points[i + 2]);
			}
			record.Values["Points"] = points;
		}
		if (record.Values.TryGetValue("Params", out kept))
		{
			var p = (double[])((double[])kept).Clone();
			CAPI_Transform3DApplyToPoint(transform, ref p[0], ref p[1], ref p[2]);
			double[] d = matrix.ApplyToDirection(p[3], p[4], p[5]);
			p[3] = d[0]; p[4] = d[1]; p[5] = d[2];
			if (p.Length > 6)
			{
				p[6] *= ColumnLength(matrix.M, 0);
			}
			record.Values["Params"] = p;
		}
		return CAPI_RESULT.CAPI_SUCCESS;
	}

	internal static unsafe CAPI_RESULT CAPI_ModelerTransformCurve(CAPI_MODELER* modeler, CAPI_CURVE* curve, CAPI_TRANSFORM3D* transform) { return TransformGeometry(curve, transform); }
	internal static unsafe CAPI_RESULT CAPI_ModelerTransformSurface(CAPI_MODELER* modeler, CAPI_SURFACE* surface, CAPI_TRANSFORM3D* transform) { return TransformGeometry(surface, transform); }
	internal static unsafe CAPI_RESULT CAPI_ModelerTransformEdge(CAPI_MODELER* modeler, CAPI_EDGE* edge, CAPI_TRANSFORM3D* transform) { return TransformGeometry(edge, transform); }
	internal static unsafe CAPI_RESULT CAPI_ModelerTransformFace(CAPI_MODELER* modeler, CAPI_FACE* face, CAPI_TRANSFORM3D* transform) { return TransformGeometry(face, transform); }

	/// <summary>Offsets a planar face along its normal, a cylindrical one by its radius.</summary>
	internal static unsafe CAPI_RESULT CAPI_ModelerOffsetFace(CAPI_MODELER* modeler, CAPI_FACE* face, double distance)
	{
		double[] p;
		CAPI_RESULT result;
		NativeObject record = Geometry(face, out p, out result);
		if (record == null) return result;
		p = (double[])p.Clone();
		switch (Kept(record, "GeometryKind", record.Kind))
		{
			case "Plane":
				double[] n = Unit(new[] { p[3], p[4], p[5] });
				if (n == null) return Fail(CAPI_RESULT.CAPI_NO_GEOMETRY);
				for (int i = 0; i < 3; i++) p[i] += distance * n[i];
				break;
			case "Cylinder":
				if (p[6] + distance <= 0) return Fail(CAPI_RESULT.CAPI_INVALID_PARAMETER);
				p[6] += distance;
				break;
			default:
				return Fail(CAPI_RESULT.CAPI_NOT_IMPLEMENTED);
		}
		record.Values["Params"] = p;
		return CAPI_RESULT.CAPI_SUCCESS;
	}
}
