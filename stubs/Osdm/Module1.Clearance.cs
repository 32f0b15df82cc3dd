// Stand-in for the CAD system's native side: clearances. Each entity's geometry stands here as
// the points its record keeps (Values["Points"], x y z after each other); the clearance of two
// entities is the least distance between their points, each set moved by its transform first.
using System;
using System.Collections.Generic;
using GalbeRel.Internal;

namespace GalbeRel.Internal
{
	/// <summary>One pair of entities, by their indexes, and their closest points.</summary>
	internal class NativeClearance
	{
		internal int First, Second;
		internal double Distance;
		internal double[] FirstPoint, SecondPoint;
	}
}

internal partial class Module1
{
	private static unsafe double[] PointsOf(IntPtr entity, CAPI_TRANSFORM3D* transform)
	{
		object points;
		NativeObject record = NativeHeap.Get((void*)entity);
		if (record == null || !record.Values.TryGetValue("Points", out points))
		{
			return null;
		}
		var moved = (double[])((double[])points).Clone();
		if (transform != null)
		{
			for (int i = 0; i + 2 < moved.Length; i += 3)
			{
				CAPI_Transform3DApplyToPoint(transform, ref moved[i], ref moved[i + 1], ref moved[i + 2]);
			}
		}
		return moved;
	}

	/// <summary>
	/// The clearance of every pair of an entity of the first set and one of the second (of two
	/// entities of the first set, when the second is null) whose distance is within cap (any
	/// distance for a cap of 0 or less).
	/// </summary>
	internal static unsafe CAPI_RESULT CAPI_CalcClearances(CAPI_GEOMATHLIB* lib, IntPtr[] first, CAPI_TRANSFORM3D* firstTransform, IntPtr[] second, CAPI_TRANSFORM3D* secondTransform, double cap, out NativeClearance[] clearances)
	{
		clearances = null;
		var firstPoints = new List<double[]>();
		var secondPoints = new List<double[]>();
		foreach (IntPtr entity in first)
		{
			double[] points = PointsOf(entity, firstTransform);
			if (points == null) return Fail(CAPI_RESULT.CAPI_NO_GEOMETRY);
			firstPoints.Add(points);
		}
		foreach (IntPtr entity in second ?? first)
		{
			double[] points = PointsOf(entity, second == null ? firstTransform : secondTransform);
			if (points == null) return Fail(CAPI_RESULT.CAPI_NO_GEOMETRY);
			secondPoints.Add(points);
		}
		var found = new List<NativeClearance>();
		for (int i = 0; i < firstPoints.Count; i++)
		{
			for (int j = second == null ? i + 1 : 0; j < secondPoints.Count; j++)
			{
				var pair = new NativeClearance { First = i, Second = j, Distance = double.MaxValue };
				double[] a = firstPoints[i], b = secondPoints[j];
				for (int p = 0; p + 2 < a.Length; p += 3)
				{
					for (int q = 0; q + 2 < b.Length; q += 3)
					{
						double dx = a[p] - b[q], dy = a[p + 1] - b[q + 1], dz = a[p + 2] - b[q + 2];
						double distance = Math.Sqrt(dx * dx + dy * dy + dz * dz);
						if (distance < pair.Distance)
						{
							pair.Distance = distance;
							pair.FirstPoint = new[] { a[p], a[p + 1], a[p + 2] };
							pair.SecondPoint = new[] { b[q], b[q + 1], b[q + 2] };
						}
					}
				}
				if (pair.FirstPoint != null && (cap <= 0 || pair.Distance <= cap))
				{
					found.Add(pair);
				}
			}
		}
		clearances = found.ToArray();
		return CAPI_RESULT.CAPI_SUCCESS;
	}
}
