// Stand-in for the CAD system's native side (GalbeRel.Internal), a host program these machines
// lack: the pointer types of its objects and the result codes of its functions. Each native object
// is a small in-memory record behind its pointer (NativeHeap); values set through the API are kept
// and returned, and plain arithmetic is done where the API hands it vectors and transforms.
// Compiled into GalbeRel.Osdm, whose Module1 is internal partial.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace GalbeRel.Internal
{
	/// <summary>Result of a native function; everything but success is an error.</summary>
	public enum CAPI_RESULT
	{
		CAPI_SUCCESS = 0,
		RESULT_OK = 0,
		CAPI_INTERNAL = 2,
		CAPI_NOT_IMPLEMENTED = 3,
		CAPI_INVALID_PARAMETER = 4,
		CAPI_ENTITY_NOT_AVAILABLE = 5,
		CAPI_BUSY = 6,
		CAPI_CONVERSION = 7,
		CAPI_LICENSE_NOT_ACTIVE = 8,
		CAPI_LISP = 9,
		CAPI_LOAD_ADDIN = 10,
		CAPI_LOAD_FILE = 11,
		CAPI_NO_GEOMETRY = 12,
		CAPI_NON_RATIONAL = 13,
		CAPI_READ_ONLY = 14
	}

	// The native object types: opaque, only ever used through pointers.
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_3DDOCUMENT { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_APPLICATION { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_ASSEMBLY { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_ATTRIBUTE { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_ATTRIBUTE_PARAMETER { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_BASE { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_BASE_REFCOUNT { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_BODY { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_BOX3D { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_BSPLINE_CV { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_BSPLINE_CV_2D { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_BSPLINE_SF { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_CAMERA { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_CIRCLE { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_CIRCLE_2D { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_COEDGE { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_COEDGE_2D { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_COMPONENT { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_COMPONENT_CONTENT { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_CONE { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_CONTAINER { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_COORD_SYS { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_CURVE { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_CURVE_2D { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_CYLINDER { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_DATA { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_DOCUMENT { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_EDGE { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_EDGE_2D { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_ELLIPSE { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_ENTITY { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_FACE { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_FEATURE { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_GEOMATHLIB { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_LINE { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_LINE_2D { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_LOOP { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_LOOP_2D { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_META { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_MODELER { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_PART { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_PLANAR_PROFILE { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_PLANE { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_PROCEDURAL_CV { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_SELECTION_ITEM { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_SHEETADVISOR_UTILITIES { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_SHEET_METAL_BEND_FEATURE { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_SHEET_METAL_FEATURE { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_SHEET_METAL_PART { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_SHEET_METAL_PUNCH_FEATURE { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_SHEET_METAL_RELIEF_FEATURE { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_SHEET_METAL_STAMP_FEATURE { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_SHELL { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_SPHERE { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_SPUN_BSPLINE_SF { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_SURFACE { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_SWEPT_BSPLINE_SF { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_SYSTEM_SETTINGS { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_TESSELATION { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_TORUS { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_TRANSFORM3D { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_TRIMMED_CURVE { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_TRIMMED_SURFACE { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_UNIQUE_BASE { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_VECTOR3D { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_VERTEX { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_VERTEX_2D { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_VIEWPORT { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_VIEWPORT_ARRAY { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_WIRE { private byte unused; }
	[StructLayout(LayoutKind.Sequential)] public partial struct CAPI_WORKPLANE { private byte unused; }

	/// <summary>
	/// The native objects: a block of unmanaged memory a record, so each has an address of its own,
	/// and the record kept by that address until the object is released.
	/// </summary>
	internal static class NativeHeap
	{
		private static readonly Dictionary<IntPtr, NativeObject> objects = new Dictionary<IntPtr, NativeObject>();

		internal static unsafe T* New<T>(NativeObject record) where T : unmanaged
		{
			IntPtr address = Marshal.AllocHGlobal(sizeof(T) + 8);
			lock (objects)
			{
				objects[address] = record;
			}
			return (T*)address;
		}

		internal static unsafe NativeObject Get(void* address)
		{
			lock (objects)
			{
				NativeObject record;
				return address != null && objects.TryGetValue((IntPtr)address, out record) ? record : null;
			}
		}

		internal static unsafe T Get<T>(void* address) where T : NativeObject
		{
			return Get(address) as T;
		}

		/// <summary>
		/// The value kept under name on the object's record, or the type's default where none was
		/// set; an object with no record is gone.
		/// </summary>
		internal static unsafe CAPI_RESULT Inq<T>(void* address, string name, out T value)
		{
			value = default(T);
			NativeObject record = Get(address);
			if (record == null)
			{
				return CAPI_RESULT.CAPI_ENTITY_NOT_AVAILABLE;
			}
			object kept;
			if (record.Values.TryGetValue(name, out kept))
			{
				value = (T)kept;
			}
			return CAPI_RESULT.CAPI_SUCCESS;
		}

		/// <summary>Drops one reference; the record goes with the last one.</summary>
		/// <summary>
		/// The object goes, whatever references are left; its address is not handed out again, so
		/// what still points at it finds nothing.
		/// </summary>
		internal static unsafe void Drop(void* address)
		{
			lock (objects)
			{
				objects.Remove((IntPtr)address);
			}
		}

		/// <summary>The address of the first live record that matches, and the record; null where none does.</summary>
		internal static unsafe void* Find(Func<NativeObject, bool> match, out NativeObject record)
		{
			lock (objects)
			{
				foreach (KeyValuePair<IntPtr, NativeObject> entry in objects)
				{
					if (match(entry.Value))
					{
						record = entry.Value;
						return (void*)entry.Key;
					}
				}
				record = null;
				return null;
			}
		}

		internal static unsafe void Release(void* address)
		{
			lock (objects)
			{
				NativeObject record;
				if (address != null && objects.TryGetValue((IntPtr)address, out record) && --record.References <= 0)
				{
					objects.Remove((IntPtr)address);
					Marshal.FreeHGlobal((IntPtr)address);
				}
			}
		}
	}

	/// <summary>A native object's record: its kind, reference count and kept values.</summary>
	internal class NativeObject
	{
		/// <summary>The native type, by which the API's wrapper class is found.</summary>
		internal string Kind;
		internal int References = 1;
		internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();
	}

	internal class NativeVector : NativeObject
	{
		internal double X, Y, Z;

		internal double Length { get { return Math.Sqrt(X * X + Y * Y + Z * Z); } }
	}

	/// <summary>A 4x4 matrix acting on column vectors: rotation and scale in [0..2,0..2], translation in column 3.</summary>
	internal class NativeTransform : NativeObject
	{
		internal double[,] M = { { 1, 0, 0, 0 }, { 0, 1, 0, 0 }, { 0, 0, 1, 0 }, { 0, 0, 0, 1 } };

		/// <summary>A direction: rotated and scaled, not moved.</summary>
		internal double[] ApplyToDirection(double x, double y, double z)
		{
			return new[]
			{
				M[0, 0] * x + M[0, 1] * y + M[0, 2] * z,
				M[1, 0] * x + M[1, 1] * y + M[1, 2] * z,
				M[2, 0] * x + M[2, 1] * y + M[2, 2] * z
			};
		}
	}

	/// <summary>The native functions on vectors.</summary>
	public static unsafe class CAPI_Vector3D
	{
		private static CAPI_RESULT On(CAPI_VECTOR3D* vector, Action<NativeVector> action)
		{
			var record = NativeHeap.Get<NativeVector>(vector);
			if (record == null)
			{
				return CAPI_RESULT.CAPI_ENTITY_NOT_AVAILABLE;
			}
			action(record);
			return CAPI_RESULT.CAPI_SUCCESS;
		}

		private static CAPI_RESULT With(CAPI_VECTOR3D* vector, CAPI_VECTOR3D* other, Action<NativeVector, NativeVector> action)
		{
			var second = NativeHeap.Get<NativeVector>(other);
			return second == null ? CAPI_RESULT.CAPI_INVALID_PARAMETER : On(vector, v => action(v, second));
		}

		public static CAPI_RESULT CAPI_Add(CAPI_VECTOR3D* vector, CAPI_VECTOR3D* other)
		{
			return With(vector, other, (v, o) => { v.X += o.X; v.Y += o.Y; v.Z += o.Z; });
		}

		public static CAPI_RESULT CAPI_Subtract(CAPI_VECTOR3D* vector, CAPI_VECTOR3D* other)
		{
			return With(vector, other, (v, o) => { v.X -= o.X; v.Y -= o.Y; v.Z -= o.Z; });
		}

		public static CAPI_RESULT CAPI_Scale(CAPI_VECTOR3D* vector, double factor)
		{
			return On(vector, v => { v.X *= factor; v.Y *= factor; v.Z *= factor; });
		}

		public static CAPI_RESULT CAPI_Negate(CAPI_VECTOR3D* vector)
		{
			return CAPI_Scale(vector, -1);
		}

		/// <summary>A null vector has no direction and cannot be normalized.</summary>
		public static CAPI_RESULT CAPI_Normalize(CAPI_VECTOR3D* vector)
		{
			var record = NativeHeap.Get<NativeVector>(vector);
			if (record != null && record.Length == 0)
			{
				return CAPI_RESULT.CAPI_INVALID_PARAMETER;
			}
			return CAPI_SetLength(vector, 1);
		}

		public static CAPI_RESULT CAPI_SetLength(CAPI_VECTOR3D* vector, double length)
		{
			var record = NativeHeap.Get<NativeVector>(vector);
			if (record != null && record.Length == 0)
			{
				return CAPI_RESULT.CAPI_INVALID_PARAMETER;
			}
			return On(vector, v => { double factor = length / v.Length; v.X *= factor; v.Y *= factor; v.Z *= factor; });
		}

		public static CAPI_RESULT CAPI_SetX(CAPI_VECTOR3D* vector, double value) { return On(vector, v => v.X = value); }
		public static CAPI_RESULT CAPI_SetY(CAPI_VECTOR3D* vector, double value) { return On(vector, v => v.Y = value); }
		public static CAPI_RESULT CAPI_SetZ(CAPI_VECTOR3D* vector, double value) { return On(vector, v => v.Z = value); }

		/// <summary>A direction: rotated and scaled, not moved.</summary>
		public static CAPI_RESULT CAPI_ApplyTransform(CAPI_VECTOR3D* vector, CAPI_TRANSFORM3D* transform)
		{
			var matrix = NativeHeap.Get<NativeTransform>(transform);
			if (matrix == null)
			{
				return CAPI_RESULT.CAPI_INVALID_PARAMETER;
			}
			return On(vector, v =>
			{
				double[] d = matrix.ApplyToDirection(v.X, v.Y, v.Z);
				v.X = d[0];
				v.Y = d[1];
				v.Z = d[2];
			});
		}
	}
}

namespace GalbeRel.Internal
{
	public unsafe partial struct CAPI_BASE_REFCOUNT
	{
		public static void release(CAPI_BASE_REFCOUNT* obj)
		{
			NativeHeap.Release(obj);
		}
	}

	public unsafe partial struct CAPI_UNIQUE_BASE
	{
		/// <summary>Per native type, the handle of the factory its wrapper class registered.</summary>
		internal static readonly Dictionary<string, IntPtr> TypeFactories = new Dictionary<string, IntPtr>();

		/// <summary>The factory handle registered for the object's native type, or null.</summary>
		public static void* inq_object_vctor(CAPI_UNIQUE_BASE* obj)
		{
			NativeObject record = NativeHeap.Get(obj);
			IntPtr handle;
			lock (TypeFactories)
			{
				return record != null && record.Kind != null && TypeFactories.TryGetValue(record.Kind, out handle) ? (void*)handle : null;
			}
		}
	}
}
