// Stand-in for the CAD system's native side: what bodies, loops, faces and sheet metal parts
// answer from their records. A body keeps Volume, Area, CenterOfMass and Moments (per unit of
// density); a loop and a feature keep their Points; a face keeps its plane as Kind "Plane" and
// Params; a sheet metal part keeps its Features, each with its FeatureType and Faces.
using System;
using System.Collections.Generic;
using GalbeRel.Internal;

internal partial class Module1
{
	internal static T Kept<T>(NativeObject record, string name, T otherwise)
	{
		object kept;
		return record.Values.TryGetValue(name, out kept) ? (T)kept : otherwise;
	}

	/// <summary>Centre of mass, volume, area, mass and the six moments; exact, whatever the tolerance.</summary>
	internal static unsafe CAPI_RESULT CAPI_BodyMassProperties(CAPI_BODY* body, double density, double tolerancePercent, out double[] properties)
	{
		properties = null;
		NativeObject record = NativeHeap.Get(body);
		if (record == null) return Fail(CAPI_RESULT.CAPI_ENTITY_NOT_AVAILABLE);
		if (tolerancePercent < 0 || tolerancePercent > 100) return Fail(CAPI_RESULT.CAPI_INVALID_PARAMETER);
		double volume = Kept(record, "Volume", 0.0);
		double[] centre = Kept(record, "CenterOfMass", new double[3]);
		double[] moments = Kept(record, "Moments", new double[6]);
		properties = new double[12];
		Array.Copy(centre, properties, 3);
		properties[3] = volume;
		properties[4] = Kept(record, "Area", 0.0);
		properties[5] = volume * density;
		for (int i = 0; i < 6; i++)
		{
			properties[6 + i] = moments[i] * density;
		}
		return CAPI_RESULT.CAPI_SUCCESS;
	}

	/// <summary>Whether the point lies in or on the loop's polygon, seen along the polygon's normal.</summary>
	internal static unsafe CAPI_RESULT CAPI_LoopIsPointIn(CAPI_LOOP* loop, double x, double y, double z, out bool inside)
	{
		inside = false;
		NativeObject record = NativeHeap.Get(loop);
		if (record == null) return Fail(CAPI_RESULT.CAPI_ENTITY_NOT_AVAILABLE);
		double[] points = Kept<double[]>(record, "Points", null);
		if (points == null || points.Length < 9) return Fail(CAPI_RESULT.CAPI_NO_GEOMETRY);
		int n = points.Length / 3;
		// Newell's normal picks the plane to look at the polygon in.
		double[] normal = new double[3];
		for (int i = 0; i < n; i++)
		{
			int j = (i + 1) % n;
			normal[0] += (points[3 * i + 1] - points[3 * j + 1]) * (points[3 * i + 2] + points[3 * j + 2]);
			normal[1] += (points[3 * i + 2] - points[3 * j + 2]) * (points[3 * i] + points[3 * j]);
			normal[2] += (points[3 * i] - points[3 * j]) * (points[3 * i + 1] + points[3 * j + 1]);
		}
		int drop = Math.Abs(normal[0]) > Math.Abs(normal[1]) ? (Math.Abs(normal[0]) > Math.Abs(normal[2]) ? 0 : 2) : (Math.Abs(normal[1]) > Math.Abs(normal[2]) ? 1 : 2);
		int a = drop == 0 ? 1 : 0, b = drop == 2 ? 1 : 2;
		double[] q = { x, y, z };
		double resolution = Resolution(record);
		for (int i = 0, j = n - 1; i < n; j = i++)
		{
			double xi = points[3 * i + a], yi = points[3 * i + b], xj = points[3 * j + a], yj = points[3 * j + b];
			// A point on an edge counts as in.
			double ex = xj - xi, ey = yj - yi, length = ex * ex + ey * ey;
			double t = length == 0 ? 0 : Math.Max(0, Math.Min(1, ((q[a] - xi) * ex + (q[b] - yi) * ey) / length));
			double dx = xi + t * ex - q[a], dy = yi + t * ey - q[b];
			if (Math.Sqrt(dx * dx + dy * dy) <= resolution)
			{
				inside = true;
				return CAPI_RESULT.CAPI_SUCCESS;
			}
			if ((yi > q[b]) != (yj > q[b]) && q[a] < (xj - xi) * (q[b] - yi) / (yj - yi) + xi)
			{
				inside = !inside;
			}
		}
		return CAPI_RESULT.CAPI_SUCCESS;
	}

	/// <summary>
	/// Where the infinite line through two points meets the plane of a planar face, moved by its
	/// transform: one point (x, y, z), or none when the line runs parallel to the plane.
	/// </summary>
	internal static unsafe CAPI_RESULT CAPI_LinePlanarFaceIntersection(CAPI_SHEETADVISOR_UTILITIES* utilities, CAPI_FACE* face, CAPI_TRANSFORM3D* transform, double x1, double y1, double z1, double x2, double y2, double z2, out double[] points)
	{
		points = null;
		double[] p;
		CAPI_RESULT result;
		NativeObject record = Geometry(face, out p, out result);
		if (record == null) return result;
		if (record.Kind != "Plane") return Fail(CAPI_RESULT.CAPI_INVALID_PARAMETER);
		double ox = p[0], oy = p[1], oz = p[2], nx = p[3], ny = p[4], nz = p[5];
		if (transform != null)
		{
			double tx = ox + nx, ty = oy + ny, tz = oz + nz;
			CAPI_Transform3DApplyToPoint(transform, ref ox, ref oy, ref oz);
			CAPI_Transform3DApplyToPoint(transform, ref tx, ref ty, ref tz);
			nx = tx - ox; ny = ty - oy; nz = tz - oz;
		}
		double[] normal = { nx, ny, nz }, start = { x1, y1, z1 }, direction = { x2 - x1, y2 - y1, z2 - z1 };
		double along = Dot(normal, direction);
		if (Math.Abs(along) < 1e-12)
		{
			points = new double[0];
			return CAPI_RESULT.CAPI_SUCCESS;
		}
		double t = Dot(normal, Sub(new[] { ox, oy, oz }, start)) / along;
		points = Along(start, direction, t);
		return CAPI_RESULT.CAPI_SUCCESS;
	}

	/// <summary>
	/// The part's features of the type (all of them for the empty Guid), each with a reference
	/// for the caller; with a face, only those that have it, and with a box, only those with a
	/// point inside it.
	/// </summary>
	internal static unsafe CAPI_RESULT CAPI_InqSheetMetalFeatures(CAPI_SHEET_METAL_PART* part, Guid featureType, CAPI_FACE* face, CAPI_BOX3D* box, out IntPtr[] features)
	{
		features = null;
		NativeObject record = NativeHeap.Get(part);
		if (record == null) return Fail(CAPI_RESULT.CAPI_ENTITY_NOT_AVAILABLE);
		NativeBox within = box != null ? NativeHeap.Get<NativeBox>(box) : null;
		var found = new List<IntPtr>();
		foreach (IntPtr feature in Kept(record, "Features", new IntPtr[0]))
		{
			NativeObject f = NativeHeap.Get((void*)feature);
			if (f == null) continue;
			if (featureType != Guid.Empty && Kept(f, "FeatureType", Guid.Empty) != featureType) continue;
			if (face != null && Array.IndexOf(Kept(f, "Faces", new IntPtr[0]), (IntPtr)face) < 0) continue;
			if (within != null)
			{
				double[] points = Kept(f, "Points", new double[0]);
				bool inBox = false;
				for (int i = 0; i + 2 < points.Length && !inBox; i += 3)
				{
					inBox = points[i] >= within.Lower[0] && points[i] <= within.Upper[0] && points[i + 1] >= within.Lower[1] && points[i + 1] <= within.Upper[1] && points[i + 2] >= within.Lower[2] && points[i + 2] <= within.Upper[2];
				}
				if (!inBox) continue;
			}
			f.References++;
			found.Add(feature);
		}
		features = found.ToArray();
		return CAPI_RESULT.CAPI_SUCCESS;
	}
}
