// Stand-in for the CAD system's native side: vectors, transforms and boxes, with the plain
// arithmetic the API hands them to. Every object a function returns carries one reference for the
// caller.
using System;
using System.Runtime.InteropServices;
using GalbeRel.Internal;

namespace GalbeRel.Internal
{
	/// <summary>An axis-parallel box from its lower-left to its upper-right corner.</summary>
	internal class NativeBox : NativeObject
	{
		internal double[] Lower = new double[3];
		internal double[] Upper = new double[3];
	}
}

internal partial class Module1
{
	private static unsafe T* Create<T>(NativeObject record, string kind) where T : unmanaged
	{
		record.Kind = kind;
		return NativeHeap.New<T>(record);
	}

	internal static unsafe CAPI_VECTOR3D* CAPI_CreateVector3D(double x, double y, double z)
	{
		return Create<CAPI_VECTOR3D>(new NativeVector { X = x, Y = y, Z = z }, "Vector3D");
	}

	internal static unsafe CAPI_TRANSFORM3D* CAPI_CreateTransform3D(double[,] matrix)
	{
		return Create<CAPI_TRANSFORM3D>(new NativeTransform { M = matrix }, "Transform3D");
	}

	internal static unsafe CAPI_BOX3D* CAPI_CreateBox3D(double x1, double y1, double z1, double x2, double y2, double z2)
	{
		var box = new NativeBox();
		box.Lower = new[] { Math.Min(x1, x2), Math.Min(y1, y2), Math.Min(z1, z2) };
		box.Upper = new[] { Math.Max(x1, x2), Math.Max(y1, y2), Math.Max(z1, z2) };
		return Create<CAPI_BOX3D>(box, "Box3D");
	}

	// ---------------- Transforms --------------------

	private static double[,] Identity()
	{
		return new double[,] { { 1, 0, 0, 0 }, { 0, 1, 0, 0 }, { 0, 0, 1, 0 }, { 0, 0, 0, 1 } };
	}

	internal static double[,] Product(double[,] a, double[,] b)
	{
		var c = new double[4, 4];
		for (int i = 0; i < 4; i++)
			for (int j = 0; j < 4; j++)
				for (int k = 0; k < 4; k++)
					c[i, j] += a[i, k] * b[k, j];
		return c;
	}

	/// <summary>Sixteen values, row by row; anything else is refused.</summary>
	internal static unsafe CAPI_TRANSFORM3D* CAPI_CreateTransform3DFromValues(double[] values)
	{
		if (values == null || values.Length != 16)
		{
			Fail(CAPI_RESULT.CAPI_INVALID_PARAMETER);
			return null;
		}
		var m = new double[4, 4];
		for (int i = 0; i < 16; i++)
		{
			m[i / 4, i % 4] = values[i];
		}
		return CAPI_CreateTransform3D(m);
	}

	internal static unsafe CAPI_TRANSFORM3D* CAPI_CreateTransform3DTranslation(double x, double y, double z)
	{
		var m = Identity();
		m[0, 3] = x;
		m[1, 3] = y;
		m[2, 3] = z;
		return CAPI_CreateTransform3D(m);
	}

	private static double[,] About(double cx, double cy, double cz, double[,] linear)
	{
		var to = Identity();
		to[0, 3] = cx; to[1, 3] = cy; to[2, 3] = cz;
		var from = Identity();
		from[0, 3] = -cx; from[1, 3] = -cy; from[2, 3] = -cz;
		return Product(to, Product(linear, from));
	}

	/// <summary>A rotation by angle (radians) about the axis through the centre; a null axis is refused.</summary>
	internal static unsafe CAPI_TRANSFORM3D* CAPI_CreateTransform3DRotation(double cx, double cy, double cz, double ax, double ay, double az, double angle)
	{
		double length = Math.Sqrt(ax * ax + ay * ay + az * az);
		if (length == 0)
		{
			Fail(CAPI_RESULT.CAPI_INVALID_PARAMETER);
			return null;
		}
		ax /= length; ay /= length; az /= length;
		double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
		var r = Identity();
		r[0, 0] = t * ax * ax + c; r[0, 1] = t * ax * ay - s * az; r[0, 2] = t * ax * az + s * ay;
		r[1, 0] = t * ax * ay + s * az; r[1, 1] = t * ay * ay + c; r[1, 2] = t * ay * az - s * ax;
		r[2, 0] = t * ax * az - s * ay; r[2, 1] = t * ay * az + s * ax; r[2, 2] = t * az * az + c;
		return CAPI_CreateTransform3D(About(cx, cy, cz, r));
	}

	internal static unsafe CAPI_TRANSFORM3D* CAPI_CreateTransform3DScaling(double cx, double cy, double cz, double factor)
	{
		var m = Identity();
		m[0, 0] = m[1, 1] = m[2, 2] = factor;
		return CAPI_CreateTransform3D(About(cx, cy, cz, m));
	}

	/// <summary>The coordinate system at the origin given, x axis along xaxis, y axis along yaxis made orthogonal to it.</summary>
	internal static unsafe CAPI_TRANSFORM3D* CAPI_CreateTransform3DCoordSys(double ox, double oy, double oz, double xx, double xy, double xz, double yx, double yy, double yz)
	{
		double[] x = Unit(new[] { xx, xy, xz });
		double[] y = null;
		if (x != null)
		{
			double d = x[0] * yx + x[1] * yy + x[2] * yz;
			y = Unit(new[] { yx - d * x[0], yy - d * x[1], yz - d * x[2] });
		}
		if (y == null)
		{
			Fail(CAPI_RESULT.CAPI_INVALID_PARAMETER);
			return null;
		}
		double[] z = { x[1] * y[2] - x[2] * y[1], x[2] * y[0] - x[0] * y[2], x[0] * y[1] - x[1] * y[0] };
		var m = Identity();
		for (int i = 0; i < 3; i++)
		{
			m[i, 0] = x[i]; m[i, 1] = y[i]; m[i, 2] = z[i];
		}
		m[0, 3] = ox; m[1, 3] = oy; m[2, 3] = oz;
		return CAPI_CreateTransform3D(m);
	}

	private static double[] Unit(double[] v)
	{
		if (v == null) return null;
		double length = Math.Sqrt(v[0] * v[0] + v[1] * v[1] + v[2] * v[2]);
		return length == 0 ? null : new[] { v[0] / length, v[1] / length, v[2] / length };
	}

	internal static unsafe CAPI_TRANSFORM3D* CAPI_Transform3DMultiply(CAPI_TRANSFORM3D* transform, CAPI_TRANSFORM3D* multiplier)
	{
		var a = NativeHeap.Get<NativeTransform>(transform);
		var b = NativeHeap.Get<NativeTransform>(multiplier);
		if (a == null || b == null)
		{
			Fail(a == null ? CAPI_RESULT.CAPI_ENTITY_NOT_AVAILABLE : CAPI_RESULT.CAPI_INVALID_PARAMETER);
			return null;
		}
		return CAPI_CreateTransform3D(Product(a.M, b.M));
	}

	internal static unsafe CAPI_TRANSFORM3D* CAPI_Transform3DClone(CAPI_TRANSFORM3D* transform)
	{
		var a = NativeHeap.Get<NativeTransform>(transform);
		if (a == null)
		{
			Fail(CAPI_RESULT.CAPI_ENTITY_NOT_AVAILABLE);
			return null;
		}
		return CAPI_CreateTransform3D((double[,])a.M.Clone());
	}

	/// <summary>Gauss-Jordan inversion; a singular matrix stays as it is and is refused.</summary>
	internal static bool Invert(double[,] m)
	{
		var a = (double[,])m.Clone();
		var inv = Identity();
		for (int col = 0; col < 4; col++)
		{
			int pivot = col;
			for (int r = col + 1; r < 4; r++)
				if (Math.Abs(a[r, col]) > Math.Abs(a[pivot, col])) pivot = r;
			if (Math.Abs(a[pivot, col]) < 1e-12) return false;
			for (int k = 0; k < 4; k++)
			{
				double t = a[col, k]; a[col, k] = a[pivot, k]; a[pivot, k] = t;
				t = inv[col, k]; inv[col, k] = inv[pivot, k]; inv[pivot, k] = t;
			}
			double p = a[col, col];
			for (int k = 0; k < 4; k++) { a[col, k] /= p; inv[col, k] /= p; }
			for (int r = 0; r < 4; r++)
			{
				if (r == col) continue;
				double f = a[r, col];
				for (int k = 0; k < 4; k++) { a[r, k] -= f * a[col, k]; inv[r, k] -= f * inv[col, k]; }
			}
		}
		Array.Copy(inv, m, 16);
		return true;
	}

	/// <summary>Inverts the transform in place.</summary>
	internal static unsafe CAPI_RESULT CAPI_Transform3DInvert(CAPI_TRANSFORM3D* transform)
	{
		var a = NativeHeap.Get<NativeTransform>(transform);
		if (a == null) return Fail(CAPI_RESULT.CAPI_ENTITY_NOT_AVAILABLE);
		return Invert(a.M) ? CAPI_RESULT.CAPI_SUCCESS : Fail(CAPI_RESULT.CAPI_INVALID_PARAMETER);
	}

	internal static unsafe CAPI_TRANSFORM3D* CAPI_Transform3DInverse(CAPI_TRANSFORM3D* transform)
	{
		CAPI_TRANSFORM3D* copy = CAPI_Transform3DClone(transform);
		if (copy != null && CAPI_Transform3DInvert(copy) != CAPI_RESULT.CAPI_SUCCESS)
		{
			NativeHeap.Release(copy);
			return null;
		}
		return copy;
	}

	private static unsafe bool Is(CAPI_TRANSFORM3D* transform, Func<double[,], bool> test)
	{
		var a = NativeHeap.Get<NativeTransform>(transform);
		return a != null && test(a.M);
	}

	private static double Determinant3(double[,] m)
	{
		return m[0, 0] * (m[1, 1] * m[2, 2] - m[1, 2] * m[2, 1]) - m[0, 1] * (m[1, 0] * m[2, 2] - m[1, 2] * m[2, 0]) + m[0, 2] * (m[1, 0] * m[2, 1] - m[1, 1] * m[2, 0]);
	}

	private static double ColumnLength(double[,] m, int c)
	{
		return Math.Sqrt(m[0, c] * m[0, c] + m[1, c] * m[1, c] + m[2, c] * m[2, c]);
	}

	private const double Epsilon = 1e-12;

	/// <summary>IsIdentity, IsScaled, IsTranslated, IsRotated and IsMirrored of a transform.</summary>
	internal static unsafe bool CAPI_Transform3DIsIdentity(CAPI_TRANSFORM3D* t)
	{
		return Is(t, m => { var i = Identity(); for (int r = 0; r < 4; r++) for (int c = 0; c < 4; c++) if (Math.Abs(m[r, c] - i[r, c]) > Epsilon) return false; return true; });
	}

	internal static unsafe bool CAPI_Transform3DIsScaled(CAPI_TRANSFORM3D* t)
	{
		return Is(t, m => Math.Abs(ColumnLength(m, 0) - 1) > Epsilon || Math.Abs(ColumnLength(m, 1) - 1) > Epsilon || Math.Abs(ColumnLength(m, 2) - 1) > Epsilon);
	}

	internal static unsafe bool CAPI_Transform3DIsTranslated(CAPI_TRANSFORM3D* t)
	{
		return Is(t, m => Math.Abs(m[0, 3]) > Epsilon || Math.Abs(m[1, 3]) > Epsilon || Math.Abs(m[2, 3]) > Epsilon);
	}

	internal static unsafe bool CAPI_Transform3DIsRotated(CAPI_TRANSFORM3D* t)
	{
		return Is(t, m =>
		{
			for (int r = 0; r < 3; r++)
				for (int c = 0; c < 3; c++)
					if (r != c && Math.Abs(m[r, c] / ColumnLength(m, c)) > Epsilon) return true;
			return m[0, 0] < 0 && m[1, 1] < 0 || m[0, 0] < 0 && m[2, 2] < 0 || m[1, 1] < 0 && m[2, 2] < 0;
		});
	}

	internal static unsafe bool CAPI_Transform3DIsMirrored(CAPI_TRANSFORM3D* t)
	{
		return Is(t, m => Determinant3(m) < 0);
	}

	/// <summary>The matrix as 16 doubles, row by row, in memory the caller frees with CAPI_FreeArrayData.</summary>
	internal static unsafe double* CAPI_Transform3DAllocArrayData(CAPI_TRANSFORM3D* transform)
	{
		var a = NativeHeap.Get<NativeTransform>(transform);
		if (a == null)
		{
			Fail(CAPI_RESULT.CAPI_ENTITY_NOT_AVAILABLE);
			return null;
		}
		double* values = (double*)Marshal.AllocHGlobal(16 * sizeof(double));
		for (int i = 0; i < 16; i++)
		{
			values[i] = a.M[i / 4, i % 4];
		}
		return values;
	}

	internal static unsafe void CAPI_FreeArrayData(double* values)
	{
		Marshal.FreeHGlobal((IntPtr)values);
	}

	internal static unsafe CAPI_RESULT CAPI_Transform3DInqArrayData(CAPI_TRANSFORM3D* transform, out double[] values)
	{
		values = null;
		var a = NativeHeap.Get<NativeTransform>(transform);
		if (a == null) return Fail(CAPI_RESULT.CAPI_ENTITY_NOT_AVAILABLE);
		values = new double[16];
		for (int i = 0; i < 16; i++)
		{
			values[i] = a.M[i / 4, i % 4];
		}
		return CAPI_RESULT.CAPI_SUCCESS;
	}

	/// <summary>A point: rotated, scaled and moved.</summary>
	internal static unsafe CAPI_RESULT CAPI_Transform3DApplyToPoint(CAPI_TRANSFORM3D* transform, ref double x, ref double y, ref double z)
	{
		var a = NativeHeap.Get<NativeTransform>(transform);
		if (a == null) return Fail(CAPI_RESULT.CAPI_ENTITY_NOT_AVAILABLE);
		double[,] m = a.M;
		double px = m[0, 0] * x + m[0, 1] * y + m[0, 2] * z + m[0, 3];
		double py = m[1, 0] * x + m[1, 1] * y + m[1, 2] * z + m[1, 3];
		double pz = m[2, 0] * x + m[2, 1] * y + m[2, 2] * z + m[2, 3];
		x = px; y = py; z = pz;
		return CAPI_RESULT.CAPI_SUCCESS;
	}

	// ---------------- Vectors --------------------

	internal static unsafe CAPI_VECTOR3D* CAPI_Vector3DClone(CAPI_VECTOR3D* vector)
	{
		var v = NativeHeap.Get<NativeVector>(vector);
		if (v == null)
		{
			Fail(CAPI_RESULT.CAPI_ENTITY_NOT_AVAILABLE);
			return null;
		}
		return CAPI_CreateVector3D(v.X, v.Y, v.Z);
	}

	internal static unsafe CAPI_VECTOR3D* CAPI_Vector3DCrossProduct(CAPI_VECTOR3D* vector, CAPI_VECTOR3D* other)
	{
		var a = NativeHeap.Get<NativeVector>(vector);
		var b = NativeHeap.Get<NativeVector>(other);
		if (a == null || b == null)
		{
			Fail(a == null ? CAPI_RESULT.CAPI_ENTITY_NOT_AVAILABLE : CAPI_RESULT.CAPI_INVALID_PARAMETER);
			return null;
		}
		double[] c = Cross(new[] { a.X, a.Y, a.Z }, new[] { b.X, b.Y, b.Z });
		return CAPI_CreateVector3D(c[0], c[1], c[2]);
	}

	/// <summary>The point at factor between the two: 0 gives this vector, 1 the other.</summary>
	internal static unsafe CAPI_VECTOR3D* CAPI_Vector3DInterpolate(CAPI_VECTOR3D* vector, CAPI_VECTOR3D* other, double factor)
	{
		var a = NativeHeap.Get<NativeVector>(vector);
		var b = NativeHeap.Get<NativeVector>(other);
		if (a == null || b == null)
		{
			Fail(a == null ? CAPI_RESULT.CAPI_ENTITY_NOT_AVAILABLE : CAPI_RESULT.CAPI_INVALID_PARAMETER);
			return null;
		}
		return CAPI_CreateVector3D(a.X + (b.X - a.X) * factor, a.Y + (b.Y - a.Y) * factor, a.Z + (b.Z - a.Z) * factor);
	}

	internal static unsafe CAPI_RESULT CAPI_Vector3DDotProduct(CAPI_VECTOR3D* vector, CAPI_VECTOR3D* other, out double product)
	{
		product = 0;
		var a = NativeHeap.Get<NativeVector>(vector);
		var b = NativeHeap.Get<NativeVector>(other);
		if (a == null) return Fail(CAPI_RESULT.CAPI_ENTITY_NOT_AVAILABLE);
		if (b == null) return Fail(CAPI_RESULT.CAPI_INVALID_PARAMETER);
		product = a.X * b.X + a.Y * b.Y + a.Z * b.Z;
		return CAPI_RESULT.CAPI_SUCCESS;
	}

	/// <summary>The angle between two vectors in radians; a null vector has none.</summary>
	internal static unsafe CAPI_RESULT CAPI_Vector3DAngle(CAPI_VECTOR3D* vector, CAPI_VECTOR3D* other, out double angle)
	{
		angle = 0;
		double dot;
		CAPI_RESULT result = CAPI_Vector3DDotProduct(vector, other, out dot);
		if (result != CAPI_RESULT.CAPI_SUCCESS) return result;
		double lengths = NativeHeap.Get<NativeVector>(vector).Length * NativeHeap.Get<NativeVector>(other).Length;
		if (lengths == 0) return Fail(CAPI_RESULT.CAPI_INVALID_PARAMETER);
		angle = Math.Acos(Math.Max(-1, Math.Min(1, dot / lengths)));
		return CAPI_RESULT.CAPI_SUCCESS;
	}

	// ---------------- Boxes --------------------

	private static unsafe CAPI_RESULT OnBox(CAPI_BOX3D* box, Action<NativeBox> action)
	{
		var b = NativeHeap.Get<NativeBox>(box);
		if (b == null) return Fail(CAPI_RESULT.CAPI_ENTITY_NOT_AVAILABLE);
		action(b);
		return CAPI_RESULT.CAPI_SUCCESS;
	}

	private static unsafe CAPI_RESULT OnBoxes(CAPI_BOX3D* box, CAPI_BOX3D* other, Action<NativeBox, NativeBox> action)
	{
		var o = NativeHeap.Get<NativeBox>(other);
		if (o == null) return Fail(CAPI_RESULT.CAPI_INVALID_PARAMETER);
		return OnBox(box, b => action(b, o));
	}

	internal static unsafe CAPI_BOX3D* CAPI_Box3DClone(CAPI_BOX3D* box)
	{
		var b = NativeHeap.Get<NativeBox>(box);
		if (b == null)
		{
			Fail(CAPI_RESULT.CAPI_ENTITY_NOT_AVAILABLE);
			return null;
		}
		return CAPI_CreateBox3D(b.Lower[0], b.Lower[1], b.Lower[2], b.Upper[0], b.Upper[1], b.Upper[2]);
	}

	/// <summary>Scales the box about its centre.</summary>
	internal static unsafe CAPI_RESULT CAPI_Box3DResizeByFactor(CAPI_BOX3D* box, double factor)
	{
		return OnBox(box, b =>
		{
			for (int i = 0; i < 3; i++)
			{
				double centre = (b.Lower[i] + b.Upper[i]) / 2, half = (b.Upper[i] - b.Lower[i]) / 2 * factor;
				b.Lower[i] = centre - Math.Abs(half);
				b.Upper[i] = centre + Math.Abs(half);
			}
		});
	}

	/// <summary>Moves every side outwards by value (inwards for a negative one).</summary>
	internal static unsafe CAPI_RESULT CAPI_Box3DResizeByValue(CAPI_BOX3D* box, double value)
	{
		return OnBox(box, b => { for (int i = 0; i < 3; i++) { b.Lower[i] -= value; b.Upper[i] += value; } });
	}

	/// <summary>Extends the box to hold the other one too.</summary>
	internal static unsafe CAPI_RESULT CAPI_Box3DUnite(CAPI_BOX3D* box, CAPI_BOX3D* other)
	{
		return OnBoxes(box, other, (b, o) => { for (int i = 0; i < 3; i++) { b.Lower[i] = Math.Min(b.Lower[i], o.Lower[i]); b.Upper[i] = Math.Max(b.Upper[i], o.Upper[i]); } });
	}

	/// <summary>Shrinks the box to what it has in common with the other one.</summary>
	internal static unsafe CAPI_RESULT CAPI_Box3DIntersect(CAPI_BOX3D* box, CAPI_BOX3D* other)
	{
		return OnBoxes(box, other, (b, o) => { for (int i = 0; i < 3; i++) { b.Lower[i] = Math.Max(b.Lower[i], o.Lower[i]); b.Upper[i] = Math.Min(b.Upper[i], o.Upper[i]); } });
	}

	/// <summary>The box around the transformed corners of the box.</summary>
	internal static unsafe CAPI_RESULT CAPI_Box3DTransform(CAPI_BOX3D* box, CAPI_TRANSFORM3D* transform)
	{
		if (NativeHeap.Get<NativeTransform>(transform) == null) return Fail(CAPI_RESULT.CAPI_INVALID_PARAMETER);
		return OnBox(box, b =>
		{
			var lower = new[] { double.MaxValue, double.MaxValue, double.MaxValue };
			var upper = new[] { double.MinValue, double.MinValue, double.MinValue };
			for (int corner = 0; corner < 8; corner++)
			{
				double x = (corner & 1) == 0 ? b.Lower[0] : b.Upper[0];
				double y = (corner & 2) == 0 ? b.Lower[1] : b.Upper[1];
				double z = (corner & 4) == 0 ? b.Lower[2] : b.Upper[2];
				CAPI_Transform3DApplyToPoint(transform, ref x, ref y, ref z);
				double[] p = { x, y, z };
				for (int i = 0; i < 3; i++) { lower[i] = Math.Min(lower[i], p[i]); upper[i] = Math.Max(upper[i], p[i]); }
			}
			b.Lower = lower;
			b.Upper = upper;
		});
	}

	internal static unsafe CAPI_RESULT CAPI_Box3DInqCorners(CAPI_BOX3D* box, out double[] lower, out double[] upper)
	{
		double[] l = null, u = null;
		CAPI_RESULT result = OnBox(box, b => { l = (double[])b.Lower.Clone(); u = (double[])b.Upper.Clone(); });
		lower = l;
		upper = u;
		return result;
	}

	/// <summary>
	/// The least and the greatest distance between points of the two boxes, and whether one holds
	/// the other or they share points.
	/// </summary>
	internal static unsafe CAPI_RESULT CAPI_Box3DCompare(CAPI_BOX3D* box, CAPI_BOX3D* other, out double minimal, out double maximal, out bool containedBy, out bool intersecting)
	{
		double min = 0, max = 0;
		bool contained = true, intersects = true;
		CAPI_RESULT result = OnBoxes(box, other, (b, o) =>
		{
			double gap = 0, span = 0;
			for (int i = 0; i < 3; i++)
			{
				double d = Math.Max(0, Math.Max(o.Lower[i] - b.Upper[i], b.Lower[i] - o.Upper[i]));
				gap += d * d;
				double s = Math.Max(o.Upper[i] - b.Lower[i], b.Upper[i] - o.Lower[i]);
				span += s * s;
				contained &= b.Lower[i] >= o.Lower[i] && b.Upper[i] <= o.Upper[i];
				intersects &= b.Lower[i] <= o.Upper[i] && o.Lower[i] <= b.Upper[i];
			}
			min = Math.Sqrt(gap);
			max = Math.Sqrt(span);
		});
		minimal = min;
		maximal = max;
		containedBy = contained;
		intersecting = intersects;
		return result;
	}
}
