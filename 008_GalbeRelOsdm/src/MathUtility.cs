/*
 * Builds geometric helper objects and computes clearances through the native library. MathUtility
 * asks Module1 for a native transform, box or vector and hands the pointer to Made, which reports
 * a null result and otherwise wraps the pointer in the matching managed type. GeoMathLib turns
 * each clearance query into one CAPI_CalcClearances call. Partners turns each input set into
 * partner pointers in order, and TransformPartner supplies an optional transform pointer. The
 * returned NativeClearance records are then either narrowed to the nearest one or converted one by
 * one into the typed result classes, with their First and Second indices mapped back into the
 * caller's arrays.
 */
using System;
using System.Runtime.InteropServices;
using GalbeRel.Internal;
using System.ComponentModel;

namespace GalbeRel.Osdm
{
	/// <summary>
	/// Class for GalbeRel Modeling MathUtility objects.
	/// </summary>
	/// <remarks>This object is created internally by GalbeRel Modeling when needed.</remarks>
    [Guid("C2A57B62-DB52-4003-8B94-CC26A3488E48")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
	[Description(@"A math Utility class.")]
    public partial class MathUtility : MarshalByRefObject, IMathUtility
	{
		internal MathUtility() { }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual ITransform3D IBuildIdentityTransform()
		{
			// The I-prefixed methods only forward to the typed factories below and return the
			// results as their interfaces for COM and interface callers.
			return CreateTransform3DIdentity();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual ITransform3D ICreateTransform3DFromValues(double[] values)
		{
			return CreateTransform3DFromValues (values);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
        public virtual IBox3D ICreateBox3D(double x1, double y1, double z1, double x2, double y2, double z2)
        {
            return CreateBox3D(x1, y1, z1, x2, y2, z2);
        }

		[EditorBrowsable(EditorBrowsableState.Never)]
        public virtual ITransform3D ICreateTransform3DTranslation(double transl_x, double transl_y, double transl_z)
        {
            return CreateTransform3DTranslation(transl_x, transl_y, transl_z);
        }

		[EditorBrowsable(EditorBrowsableState.Never)]
        public virtual ITransform3D ICreateTransform3DRotation(double c_rot_x, double c_rot_y, double c_rot_z, double axis_dir_x, double axis_dir_y, double axis_dir_z, double angle_rad)
        {
            return CreateTransform3DRotation(c_rot_x, c_rot_y, c_rot_z, axis_dir_x, axis_dir_y, axis_dir_z, angle_rad);
        }

		[EditorBrowsable(EditorBrowsableState.Never)]
        public virtual ITransform3D ICreateTransform3DScaling(double c_scale_x, double c_scale_y, double c_scale_z, double scale_factor)
        {
            return CreateTransform3DScaling(c_scale_x, c_scale_y, c_scale_z, scale_factor);
        }

		[EditorBrowsable(EditorBrowsableState.Never)]
        public virtual ITransform3D ICreateTransform3DCoordSys(double c_cs_x, double c_cs_y, double c_cs_z, double xaxis_dir_x, double xaxis_dir_y, double xaxis_dir_z, double yaxis_dir_x, double yaxis_dir_y, double yaxis_dir_z)
        {
            return CreateTransform3DCoordSys(c_cs_x, c_cs_y, c_cs_z, xaxis_dir_x, xaxis_dir_y, xaxis_dir_z, yaxis_dir_x, yaxis_dir_y, yaxis_dir_z);
        }

		[EditorBrowsable(EditorBrowsableState.Never)]
        public virtual IVector3D ICreateVector3D(double x, double y, double z)
        {
			return CreateVector3D (x, y, z);
		}

		/// <summary>
		/// Wraps a native object the native side has just made; a null one means it refused, and
		/// its failure is raised.
		/// </summary>
		private static unsafe T Made<T>(void* created, Func<IntPtr, T> wrap, string what)
		{
			// These native factories return a pointer and no result code, so null is the only sign
			// of failure; RaiseLastOsdmError gets the method name for its message, for example
			// Error in MathUtility.CreateBox3D.
			if (created == null)
			{
				Module1.RaiseLastOsdmError("Error in MathUtility." + what);
			}
			// wrap chooses the managed type, which lets one helper serve every factory; it
			// receives the pointer as an IntPtr because a pointer type cannot be a generic type
			// argument.
			return wrap((IntPtr)created);
		}

		[Description("Creates a new identity transformation object.")]
		public virtual unsafe Transform3D CreateTransform3DIdentity()
		{
			// Identity is made as a translation by (0, 0, 0), so it uses the native factory and
			// the error text of CreateTransform3DTranslation instead of having its own.
			return CreateTransform3DTranslation(0, 0, 0);
		}

		[Description("Creates a new transformation object from 16 values, row by row.")]
		public virtual unsafe Transform3D CreateTransform3DFromValues(double[] values)
		{
			// Each factory below follows one pattern: the native call, a lambda that casts the
			// pointer to the matching partner type for the wrapper's constructor, and the method
			// name for the error text; values goes to the native side without a check on this
			// side.
			return Made(Module1.CAPI_CreateTransform3DFromValues(values), p => new Transform3D((CAPI_TRANSFORM3D*)p), "CreateTransform3DFromValues");
		}

		[Description("Create a box from the given coordinates.")]
		public virtual unsafe Box3D CreateBox3D(double x1, double y1, double z1, double x2, double y2, double z2)
		{
			return Made(Module1.CAPI_CreateBox3D(x1, y1, z1, x2, y2, z2), p => new Box3D((CAPI_BOX3D*)p), "CreateBox3D");
		}

		[Description("Creates a new transformation object representing a translation.")]
		public virtual unsafe Transform3D CreateTransform3DTranslation(double transl_x, double transl_y, double transl_z)
		{
			return Made(Module1.CAPI_CreateTransform3DTranslation(transl_x, transl_y, transl_z), p => new Transform3D((CAPI_TRANSFORM3D*)p), "CreateTransform3DTranslation");
		}

		[Description("Creates a new transformation object representing a rotation.")]
		public virtual unsafe Transform3D CreateTransform3DRotation(double c_rot_x, double c_rot_y, double c_rot_z, double axis_dir_x, double axis_dir_y, double axis_dir_z, double angle_rad)
		{
			// The seven values pass to the native call unchanged; no conversion from a user angle
			// unit happens here, so angle_rad is taken as given.
			return Made(Module1.CAPI_CreateTransform3DRotation(c_rot_x, c_rot_y, c_rot_z, axis_dir_x, axis_dir_y, axis_dir_z, angle_rad), p => new Transform3D((CAPI_TRANSFORM3D*)p), "CreateTransform3DRotation");
		}

		[Description("Creates a new transformation object representing a scaling operation.")]
		public virtual unsafe Transform3D CreateTransform3DScaling(double c_scale_x, double c_scale_y, double c_scale_z, double scale_factor)
		{
			return Made(Module1.CAPI_CreateTransform3DScaling(c_scale_x, c_scale_y, c_scale_z, scale_factor), p => new Transform3D((CAPI_TRANSFORM3D*)p), "CreateTransform3DScaling");
		}

		[Description("Creates a new transformation object representing a coordinate system.")]
		public virtual unsafe Transform3D CreateTransform3DCoordSys(double c_cs_x, double c_cs_y, double c_cs_z, double xaxis_dir_x, double xaxis_dir_y, double xaxis_dir_z, double yaxis_dir_x, double yaxis_dir_y, double yaxis_dir_z)
		{
			// The two axis directions are passed as given, with no normalization or orthogonality
			// check on this side.
			return Made(Module1.CAPI_CreateTransform3DCoordSys(c_cs_x, c_cs_y, c_cs_z, xaxis_dir_x, xaxis_dir_y, xaxis_dir_z, yaxis_dir_x, yaxis_dir_y, yaxis_dir_z), p => new Transform3D((CAPI_TRANSFORM3D*)p), "CreateTransform3DCoordSys");
		}

		[Description("Creates a new 3D vector.")]
		public virtual unsafe Vector3D CreateVector3D(double x, double y, double z)
		{
			return Made(Module1.CAPI_CreateVector3D(x, y, z), p => new Vector3D((CAPI_VECTOR3D*)p), "CreateVector3D");
		}

		/// <summary>
		/// x, y and z are in-out parameters: the transformed coordinates overwrite the caller's
		/// values.
		/// </summary>
		[Description("Applies a transformation to a point.")]
		public virtual void ApplyTransformToPoint(ITransform3D tm, ref double x, ref double y, ref double z)
		{
			// The transform must be a Transform3D from this library.
			(tm as Transform3D).ApplyToPoint(ref x, ref y, ref z);
		}
    }

	/// <summary>
	/// Class for GalbeRel Modeling GeoMathLib objects.
	/// </summary>
	/// <remarks>This object is created internally by GalbeRel Modeling when needed.</remarks>
	[Guid("5510E78B-9C93-4958-B968-B3C98DD86CB3")]
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.AutoDispatch)]
	[Description(@"A math Utility class.")]
	public class GeoMathLib : Base, IGeoMathLib
	{
		/// <summary>
		/// Wraps a native math-library handle; the pointer is cast up to CAPI_BASE for Base, and
		/// getPartner casts it back.
		/// </summary>
		unsafe internal GeoMathLib(GalbeRel.Internal.CAPI_GEOMATHLIB * partner)
            : base((GalbeRel.Internal.CAPI_BASE *)partner)
        { }

		unsafe internal new GalbeRel.Internal.CAPI_GEOMATHLIB* getPartner()
        {
            return (GalbeRel.Internal.CAPI_GEOMATHLIB *)(base.getPartner());
        }

		/// <summary>
		/// The clearances of the pairs of the two sets (of one set with itself where the second is
		/// null) within cap_distance, through the native side.
		/// </summary>
		private unsafe NativeClearance[] Clearances(System.Collections.IEnumerable first, ITransform3D firstTransform, System.Collections.IEnumerable second, ITransform3D secondTransform, double cap_distance, string what)
		{
			NativeClearance[] clearances;
			// One native call covers every pair. Both sets become partner-pointer arrays, and a
			// missing transform becomes a null pointer. A null second set is passed as null, which
			// CalcLoop2DSetClearanceSet uses to measure the loops against one another.
			CAPI_RESULT result = Module1.CAPI_CalcClearances(getPartner(), Partners(first), TransformPartner(firstTransform), second == null ? null : Partners(second), TransformPartner(secondTransform), cap_distance, out clearances);
			if (result != CAPI_RESULT.CAPI_SUCCESS)
			{
				// Any result other than CAPI_SUCCESS is reported with the public method's name,
				// for example Error in GeoMathLib.CalcCurveFaceSetClearance.
				Module1.RaiseOsdmError(result, "Error in GeoMathLib." + what);
			}
			// Keeps this wrapper, and so its partner, reachable until the native call that used
			// the partner has returned.
			GC.KeepAlive(this);
			return clearances;
		}

		private static unsafe IntPtr[] Partners(System.Collections.IEnumerable entities)
		{
			// Enumeration order is kept, so pointer i is entity i of the input; the First and
			// Second indices in the results depend on this to find the right face, edge or loop.
			var partners = new System.Collections.Generic.List<IntPtr>();
			foreach (object entity in entities)
			{
				// Every entity must be an object of this library.
				partners.Add((IntPtr)((Base)entity).getPartner());
			}
			return partners.ToArray();
		}

		private static unsafe CAPI_TRANSFORM3D* TransformPartner(ITransform3D transform)
		{
			// No transform leaves the points where they are.
			Transform3D tm = transform as Transform3D;
			// Anything that is not a Transform3D, including null, maps to a null pointer.
			return tm != null ? tm.getPartner() : null;
		}

		/// <summary>The pair nearest to each other, or null when no pair lies within the cap.</summary>
		private static NativeClearance Nearest(NativeClearance[] clearances)
		{
			NativeClearance nearest = null;
			foreach (NativeClearance clearance in clearances)
			{
				// Strict less-than keeps the earliest of equal distances: for distances 3.0, 1.5,
				// 1.5 the entry at index 1 wins, and an empty array leaves null.
				if (nearest == null || clearance.Distance < nearest.Distance)
				{
					nearest = clearance;
				}
			}
			return nearest;
		}

		private static EdgeEdgeClearance EdgeEdge(NativeClearance c, IEdge[] edges1, IEdge[] edges2)
		{
			var clearance = new EdgeEdgeClearance();
			// A null clearance gives a default result with no edges set, which is what the
			// single-result methods return when Nearest found nothing.
			if (c == null) return clearance;
			// First indexes the first set and Second the second, in the order Partners built them;
			// FirstPoint and SecondPoint hold x, y and z at indices 0, 1 and 2.
			clearance.edge1 = edges1[c.First];
			clearance.edge2 = edges2[c.Second];
			clearance.min_dist = c.Distance;
			clearance.edge1_xpos = c.FirstPoint[0]; clearance.edge1_ypos = c.FirstPoint[1]; clearance.edge1_zpos = c.FirstPoint[2];
			clearance.edge2_xpos = c.SecondPoint[0]; clearance.edge2_ypos = c.SecondPoint[1]; clearance.edge2_zpos = c.SecondPoint[2];
			return clearance;
		}

		private static EdgeFaceClearance EdgeFace(NativeClearance c, IEdge[] edges, IFace[] faces)
		{
			var clearance = new EdgeFaceClearance();
			if (c == null) return clearance;
			// Same mapping as EdgeEdge, with First indexing the edges and Second indexing the
			// faces.
			clearance.edge = edges[c.First];
			clearance.face = faces[c.Second];
			clearance.min_dist = c.Distance;
			clearance.edge_xpos = c.FirstPoint[0]; clearance.edge_ypos = c.FirstPoint[1]; clearance.edge_zpos = c.FirstPoint[2];
			clearance.face_xpos = c.SecondPoint[0]; clearance.face_ypos = c.SecondPoint[1]; clearance.face_zpos = c.SecondPoint[2];
			return clearance;
		}

		private static FaceFaceClearance FaceFace(NativeClearance c, IFace[] faces1, IFace[] faces2)
		{
			var clearance = new FaceFaceClearance();
			if (c == null) return clearance;
			clearance.face1 = faces1[c.First];
			clearance.face2 = faces2[c.Second];
			clearance.min_dist = c.Distance;
			clearance.face1_xpos = c.FirstPoint[0]; clearance.face1_ypos = c.FirstPoint[1]; clearance.face1_zpos = c.FirstPoint[2];
			clearance.face2_xpos = c.SecondPoint[0]; clearance.face2_ypos = c.SecondPoint[1]; clearance.face2_zpos = c.SecondPoint[2];
			return clearance;
		}

		private static CurveFaceClearance CurveFace(NativeClearance c, ICurve cv, IFace[] faces)
		{
			var clearance = new CurveFaceClearance();
			if (c == null) return clearance;
			// The curve went in as a one-element set, so First is not read and the curve itself is
			// stored.
			clearance.cv = cv;
			clearance.face = faces[c.Second];
			clearance.min_dist = c.Distance;
			clearance.curve_xpos = c.FirstPoint[0]; clearance.curve_ypos = c.FirstPoint[1]; clearance.curve_zpos = c.FirstPoint[2];
			clearance.face_xpos = c.SecondPoint[0]; clearance.face_ypos = c.SecondPoint[1]; clearance.face_zpos = c.SecondPoint[2];
			return clearance;
		}

		[Description("Calculate the minimal distance between a set of faces1 and a set of faces2.")]
		public virtual FaceFaceClearance CalcFaceSetFaceSetClearance(IFace[] faces1, ITransform3D faces1_transform, IFace[] faces2, ITransform3D faces2_transform, double cap_distance)
		{
			// Nearest chooses the closest of all returned pairs, then FaceFace maps its indices
			// back to faces1 and faces2; if no pair is returned, the result is a default
			// FaceFaceClearance.
			return FaceFace(Nearest(Clearances(faces1, faces1_transform, faces2, faces2_transform, cap_distance, "CalcFaceSetFaceSetClearance")), faces1, faces2);
		}

		[Description("Calculate the clearance of each face-face pair between two set of faces.")]
		public virtual FaceFaceClearance[] CalcFaceSetFaceSetClearanceSet(IFace[] faces1, ITransform3D faces1_transform, IFace[] faces2, ITransform3D faces2_transform, double cap_distance)
		{
			// ConvertAll keeps the native order and gives one result per returned pair; an empty
			// native result gives an empty array, not null.
			return System.Array.ConvertAll(Clearances(faces1, faces1_transform, faces2, faces2_transform, cap_distance, "CalcFaceSetFaceSetClearanceSet"), c => FaceFace(c, faces1, faces2));
		}

		[Description("Calculate the minimal distance between a set of edges and a set of faces.")]
		public virtual EdgeFaceClearance CalcEdgeSetFaceSetClearance(IEdge[] edges, ITransform3D edges_transform, IFace[] faces, ITransform3D faces_transform, double cap_distance)
		{
			// The edges are the first set and the faces the second, so the edge-side point comes
			// from FirstPoint.
			return EdgeFace(Nearest(Clearances(edges, edges_transform, faces, faces_transform, cap_distance, "CalcEdgeSetFaceSetClearance")), edges, faces);
		}

		[Description("Calculate the clearance of each edge-face pair from a set of edges and a set of faces.")]
		public virtual EdgeFaceClearance[] CalcEdgeSetFaceSetClearanceSet(IEdge[] edges, ITransform3D edges_transform, IFace[] faces, ITransform3D faces_transform, double cap_distance)
		{
			return System.Array.ConvertAll(Clearances(edges, edges_transform, faces, faces_transform, cap_distance, "CalcEdgeSetFaceSetClearanceSet"), c => EdgeFace(c, edges, faces));
		}

		[Description("Calculate the minimal distance between a set of edges1 and a set of edges2.")]
		public virtual EdgeEdgeClearance CalcEdgeSetEdgeSetClearance(IEdge[] edges1, ITransform3D edges1_transform, IEdge[] edges2, ITransform3D edges2_transform, double cap_distance)
		{
			return EdgeEdge(Nearest(Clearances(edges1, edges1_transform, edges2, edges2_transform, cap_distance, "CalcEdgeSetEdgeSetClearance")), edges1, edges2);
		}

		[Description("Calculate the clearance of each edge-edge pair between two set of edges.")]
		public virtual EdgeEdgeClearance[] CalcEdgeSetEdgeSetClearanceSet(IEdge[] edges1, ITransform3D edges1_transform, IEdge[] edges2, ITransform3D edges2_transform, double cap_distance)
		{
			return System.Array.ConvertAll(Clearances(edges1, edges1_transform, edges2, edges2_transform, cap_distance, "CalcEdgeSetEdgeSetClearanceSet"), c => EdgeEdge(c, edges1, edges2));
		}

		[Description("Calculate the clearance of each loop-loop pair in a given set of 2D loops.")]
		public virtual Loop2Loop2Clearance[] CalcLoop2DSetClearanceSet(ILoop2D[] loops, ITransform3D loops_transform, double cap_distance)
		{
			// Both indices refer into loops, because the second set is null: a returned pair with
			// First 0 and Second 2 fills loop1 = loops[0] and loop2 = loops[2].
			return System.Array.ConvertAll(Clearances(loops, loops_transform, null, null, cap_distance, "CalcLoop2DSetClearanceSet"), c =>
			{
				var clearance = new Loop2Loop2Clearance();
				clearance.loop1 = loops[c.First];
				clearance.loop2 = loops[c.Second];
				clearance.min_dist = c.Distance;
				clearance.loop1_xpos = c.FirstPoint[0]; clearance.loop1_ypos = c.FirstPoint[1]; clearance.loop1_zpos = c.FirstPoint[2];
				clearance.loop2_xpos = c.SecondPoint[0]; clearance.loop2_ypos = c.SecondPoint[1]; clearance.loop2_zpos = c.SecondPoint[2];
				return clearance;
			});
		}

		[Description("Calculate the minimal distance between the edges of a set of loops and a set of features.")]
		public virtual EdgeFaceClearance CalcLoopFeatureClearance(ILoop[] loops, ITransform3D loop_transform, System.Collections.IEnumerable features, ITransform3D feature_transform, double cap_distance)
		{
			// features may be any enumerable of library objects; the result indices are not mapped
			// back here, so edge and face stay unset and only the distance and the two points are
			// filled.
			NativeClearance nearest = Nearest(Clearances(loops, loop_transform, features, feature_transform, cap_distance, "CalcLoopFeatureClearance"));
			var clearance = new EdgeFaceClearance();
			if (nearest == null) return clearance;
			clearance.min_dist = nearest.Distance;
			clearance.edge_xpos = nearest.FirstPoint[0]; clearance.edge_ypos = nearest.FirstPoint[1]; clearance.edge_zpos = nearest.FirstPoint[2];
			clearance.face_xpos = nearest.SecondPoint[0]; clearance.face_ypos = nearest.SecondPoint[1]; clearance.face_zpos = nearest.SecondPoint[2];
			return clearance;
		}

		[Description("Calculate the minimal distance between a curve and a set of faces.")]
		public virtual CurveFaceClearance CalcCurveFaceSetClearance(ICurve cv, ITransform3D cv_transform, IFace[] faces, ITransform3D faces_transform, double cap_distance)
		{
			// The curve is wrapped in a one-element array so that it can go through the same
			// set-to-set call as the face methods.
			return CurveFace(Nearest(Clearances(new[] { cv }, cv_transform, faces, faces_transform, cap_distance, "CalcCurveFaceSetClearance")), cv, faces);
		}

		[Description("Calculate the clearance of a curve to each face of a set of faces.")]
		public virtual CurveFaceClearance[] CalcCurveFaceSetClearanceSet(ICurve cv, ITransform3D cv_transform, IFace[] faces, ITransform3D faces_transform, double cap_distance)
		{
			// Gives one result per returned curve-face pair, each with Second mapped into faces.
			return System.Array.ConvertAll(Clearances(new[] { cv }, cv_transform, faces, faces_transform, cap_distance, "CalcCurveFaceSetClearanceSet"), c => CurveFace(c, cv, faces));
		}

		[Description("Calculate the minimal distance between two curves.")]
		public virtual CurveCurveClearance CalcCurveCurveClearance(ICurve curve1, ITransform3D curve1_transform, IEdge curve1_edge, ICurve curve2, ITransform3D curve2_transform, IEdge curve2_edge, double cap_distance)
		{
			// The curves are measured; the edges that bound them are not needed for their points.
			NativeClearance nearest = Nearest(Clearances(new[] { curve1 }, curve1_transform, new[] { curve2 }, curve2_transform, cap_distance, "CalcCurveCurveClearance"));
			var clearance = new CurveCurveClearance();
			if (nearest == null) return clearance;
			clearance.min_dist = nearest.Distance;
			clearance.curve1_xpos = nearest.FirstPoint[0]; clearance.curve1_ypos = nearest.FirstPoint[1]; clearance.curve1_zpos = nearest.FirstPoint[2];
			clearance.curve2_xpos = nearest.SecondPoint[0]; clearance.curve2_ypos = nearest.SecondPoint[1]; clearance.curve2_zpos = nearest.SecondPoint[2];
			return clearance;
		}

		[Description("Calculate the minimal distance between a curve and a surface.")]
		public virtual CurveSurfaceClearance CalcCurveSurfaceClearance(ICurve cv, ITransform3D curve_transform, IEdge curve_edge, ISurface sf, ITransform3D surface_transform, IFace surface_face, double cap_distance)
		{
			// The curve and the surface each go in as a one-element set, the curve first, so
			// FirstPoint lies on the curve and SecondPoint on the surface.
			NativeClearance nearest = Nearest(Clearances(new[] { cv }, curve_transform, new[] { sf }, surface_transform, cap_distance, "CalcCurveSurfaceClearance"));
			var clearance = new CurveSurfaceClearance();
			if (nearest == null) return clearance;
			clearance.min_dist = nearest.Distance;
			clearance.curve_xpos = nearest.FirstPoint[0]; clearance.curve_ypos = nearest.FirstPoint[1]; clearance.curve_zpos = nearest.FirstPoint[2];
			clearance.surface_xpos = nearest.SecondPoint[0]; clearance.surface_ypos = nearest.SecondPoint[1]; clearance.surface_zpos = nearest.SecondPoint[2];
			return clearance;
		}

		[Description("Calculate the minimal distance between two surfaces.")]
		public virtual SurfaceSurfaceClearance CalcSurfaceSurfaceClearance(ISurface surface1, ITransform3D surface1_transform, IFace surface1_face, ISurface surface2, ITransform3D surface2_transform, IFace surface2_face, double cap_distance)
		{
			// surface1 is the first set, so FirstPoint belongs to it; Nearest picks among whatever
			// pairs come back.
			NativeClearance nearest = Nearest(Clearances(new[] { surface1 }, surface1_transform, new[] { surface2 }, surface2_transform, cap_distance, "CalcSurfaceSurfaceClearance"));
			var clearance = new SurfaceSurfaceClearance();
			if (nearest == null) return clearance;
			clearance.min_dist = nearest.Distance;
			clearance.surface1_xpos = nearest.FirstPoint[0]; clearance.surface1_ypos = nearest.FirstPoint[1]; clearance.surface1_zpos = nearest.FirstPoint[2];
			clearance.surface2_xpos = nearest.SecondPoint[0]; clearance.surface2_ypos = nearest.SecondPoint[1]; clearance.surface2_zpos = nearest.SecondPoint[2];
			return clearance;
		}
	}
}
