// Stand-in for the CAD system's native side: points on curves and surfaces. The geometry of a
// record is its Kind and Values["Params"]: a Line (origin, direction), a Circle (centre, axis,
// radius), a Plane (origin, normal) or a Cylinder (origin, axis, radius); other kinds are not
// done here. Points count as on the geometry within the record's Resolution (1e-6 by default).
using System;
using GalbeRel.Internal;

internal partial class Module1
{
	private static double[] Sub(double[] a, double[] b) { return new[] { a[0] - b[0], a[1] - b[1], a[2] - b[2] }; }
	private static double Dot(double[] a, double[] b) { return a[0] * b[0] + a[1] * b[1] + a[2] * b[2]; }
	internal static double[] Cross(double[] a, double[] b) { return new[] { a[1] * b[2] - a[2] * b[1], a[2] * b[0] - a[0] * b[2], a[0] * b[1] - a[1] * b[0] }; }
	private static double[] Along(double[] o, double[] d, double t) { return new[] { o[0] + t * d[0], o[1] + t * d[1], o[2] + t * d[2] }; }

	/// <summary>Two unit vectors square to the unit axis and to each other.</summary>
	private static void Basis(double[] axis, out double[] u, out double[] v)
	{
		double[] helper = Math.Abs(axis[0]) < 0.9 ? new double[] { 1, 0, 0 } : new double[] { 0, 1, 0 };
		u = Unit(Cross(axis, helper));
		v = Cross(axis, u);
	}

	private static unsafe NativeObject Geometry(void* entity, out double[] p, out CAPI_RESULT result)
	{
		p = null;
		NativeObject record = NativeHeap.Get(entity);
		object kept;
		if (record == null)
		{
			result = Fail(CAPI_RESULT.CAPI_ENTITY_NOT_AVAILABLE);
			return null;
		}
		if (!record.Values.TryGetValue("Params", out kept))
		{
			result = Fail(CAPI_RESULT.CAPI_NO_GEOMETRY);
			return null;
		}
		p = (double[])kept;
		result = CAPI_RESULT.CAPI_SUCCESS;
		return record;
	}

	private static double Resolution(NativeObject record)
	{
		object kept;
		return record.Values.TryGetValue("Resolution", out kept) ? (double)kept : 1e-6;
	}

	/// <summary>The point at t, or its derivative-th derivative.</summary>
	internal static unsafe CAPI_RESULT CAPI_CurveEvaluate(void* curve, double t, int derivative, out double[] value)
	{
		value = null;
		double[] p;
		CAPI_RESULT result;
		NativeObject record = Geometry(curve, out p, out result);
		if (record == null) return result;
		double[] o = { p[0], p[1], p[2] }, d = { p[3], p[4], p[5] };
		switch (record.Kind)
		{
			case "Line":
				value = derivative == 0 ? Along(o, d, t) : derivative == 1 ? d : new double[3];
				return CAPI_RESULT.CAPI_SUCCESS;
			case "Circle":
				double[] u, v;
				Basis(Unit(d), out u, out v);
				double r = p[6];
				// The k-th derivative of (cos t, sin t) is (cos, sin) at t + k pi/2.
				double angle = t + derivative * Math.PI / 2;
				double[] offset = { r * (Math.Cos(angle) * u[0] + Math.Sin(angle) * v[0]), r * (Math.Cos(angle) * u[1] + Math.Sin(angle) * v[1]), r * (Math.Cos(angle) * u[2] + Math.Sin(angle) * v[2]) };
				value = derivative == 0 ? Along(o, offset, 1) : offset;
				return CAPI_RESULT.CAPI_SUCCESS;
			default:
				return Fail(CAPI_RESULT.CAPI_NOT_IMPLEMENTED);
		}
	}

	/// <summary>The point of the curve nearest to (x, y, z), its parameter, and whether it is (x, y, z) itself.</summary>
	internal static unsafe CAPI_RESULT CAPI_CurveClosestPoint(void* curve, double x, double y, double z, out double t, out double[] point, out bool on)
	{
		t = 0;
		point = null;
		on = false;
		double[] p;
		CAPI_RESULT result;
		NativeObject record = Geometry(curve, out p, out result);
		if (record == null) return result;
		double[] o = { p[0], p[1], p[2] }, d = { p[3], p[4], p[5] }, q = { x, y, z };
		switch (record.Kind)
		{
			case "Line":
				if (Dot(d, d) == 0) return Fail(CAPI_RESULT.CAPI_NO_GEOMETRY);
				t = Dot(Sub(q, o), d) / Dot(d, d);
				break;
			case "Circle":
				double[] u, v;
				Basis(Unit(d), out u, out v);
				double[] w = Sub(q, o);
				t = Math.Atan2(Dot(w, v), Dot(w, u));
				if (t < 0) t += 2 * Math.PI;
				break;
			default:
				return Fail(CAPI_RESULT.CAPI_NOT_IMPLEMENTED);
		}
		result = CAPI_CurveEvaluate(curve, t, 0, out point);
		if (result == CAPI_RESULT.CAPI_SUCCESS)
		{
			double[] gap = Sub(q, point);
			on = Math.Sqrt(Dot(gap, gap)) <= Resolution(record);
		}
		return result;
	}

	internal static unsafe CAPI_RESULT CAPI_CurveLength(void* curve, double start, double end, out double length)
	{
		length = 0;
		double[] p;
		CAPI_RESULT result;
		NativeObject record = Geometry(curve, out p, out result);
		if (record == null) return result;
		switch (record.Kind)
		{
			case "Line":
				length = Math.Abs(end - start) * Math.Sqrt(p[3] * p[3] + p[4] * p[4] + p[5] * p[5]);
				return CAPI_RESULT.CAPI_SUCCESS;
			case "Circle":
				length = Math.Abs(end - start) * p[6];
				return CAPI_RESULT.CAPI_SUCCESS;
			default:
				return Fail(CAPI_RESULT.CAPI_NOT_IMPLEMENTED);
		}
	}

	/// <summary>The point at (u, v), or its partial derivative numU times in u and numV times in v.</summary>
	internal static unsafe CAPI_RESULT CAPI_SurfaceEvaluate(void* surface, double u, double v, int numU, int numV, out double[] value)
	{
		value = null;
		double[] p;
		CAPI_RESULT result;
		NativeObject record = Geometry(surface, out p, out result);
		if (record == null) return result;
		double[] o = { p[0], p[1], p[2] }, a = Unit(new[] { p[3], p[4], p[5] });
		if (a == null) return Fail(CAPI_RESULT.CAPI_NO_GEOMETRY);
		double[] bu, bv;
		Basis(a, out bu, out bv);
		switch (record.Kind)
		{
			case "Plane":
				if (numU + numV == 0) value = Along(Along(o, bu, u), bv, v);
				else if (numU + numV > 1) value = new double[3];
				else value = numU == 1 ? bu : bv;
				return CAPI_RESULT.CAPI_SUCCESS;
			case "Cylinder":
				double r = p[6];
				if (numV > 1 || (numV == 1 && numU > 0))
				{
					value = new double[3];
				}
				else if (numV == 1)
				{
					value = a;
				}
				else
				{
					double angle = u + numU * Math.PI / 2;
					double[] ring = { r * (Math.Cos(angle) * bu[0] + Math.Sin(angle) * bv[0]), r * (Math.Cos(angle) * bu[1] + Math.Sin(angle) * bv[1]), r * (Math.Cos(angle) * bu[2] + Math.Sin(angle) * bv[2]) };
					value = numU == 0 ? Along(Along(o, ring, 1), a, v) : ring;
				}
				return CAPI_RESULT.CAPI_SUCCESS;
			default:
				return Fail(CAPI_RESULT.CAPI_NOT_IMPLEMENTED);
		}
	}

	/// <summary>The point of the surface nearest to (x, y, z), its parameters, and whether it is (x, y, z) itself.</summary>
	internal static unsafe CAPI_RESULT CAPI_SurfaceClosestPoint(void* surface, double x, double y, double z, out double u, out double v, out double[] point, out bool on)
	{
		u = v = 0;
		point = null;
		on = false;
		double[] p;
		CAPI_RESULT result;
		NativeObject record = Geometry(surface, out p, out result);
		if (record == null) return result;
		double[] o = { p[0], p[1], p[2] }, a = Unit(new[] { p[3], p[4], p[5] }), q = { x, y, z };
		if (a == null) return Fail(CAPI_RESULT.CAPI_NO_GEOMETRY);
		double[] bu, bv;
		Basis(a, out bu, out bv);
		double[] w = Sub(q, o);
		switch (record.Kind)
		{
			case "Plane":
				u = Dot(w, bu);
				v = Dot(w, bv);
				break;
			case "Cylinder":
				u = Math.Atan2(Dot(w, bv), Dot(w, bu));
				if (u < 0) u += 2 * Math.PI;
				v = Dot(w, a);
				break;
			default:
				return Fail(CAPI_RESULT.CAPI_NOT_IMPLEMENTED);
		}
		result = CAPI_SurfaceEvaluate(surface, u, v, 0, 0, out point);
		if (result == CAPI_RESULT.CAPI_SUCCESS)
		{
			double[] gap = Sub(q, point);
			on = Math.Sqrt(Dot(gap, gap)) <= Resolution(record);
		}
		return result;
	}
}
