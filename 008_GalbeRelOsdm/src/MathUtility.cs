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
		/// <summary>
		/// Internal constructor, so COM and outside callers get instances only from the host.
		/// </summary>
		internal MathUtility() { }

		/// <summary>
		/// Hidden I-prefixed members return the concrete results as interfaces for COM callers.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual ITransform3D IBuildIdentityTransform()
		{
			return CreateTransform3DIdentity();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual ITransform3D ICreateTransform3DFromValues(double[] values)
		{
			// The expected length and layout of values are set by CreateTransform3DFromValues.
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
			if (created == null)
			{
				Module1.RaiseLastOsdmError("Error in MathUtility." + what);
			}
			return wrap((IntPtr)created);
		}

		[Description("Creates a new identity transformation object.")]
		public virtual unsafe Transform3D CreateTransform3DIdentity()
		{
			return CreateTransform3DTranslation(0, 0, 0);
		}

		[Description("Creates a new transformation object from 16 values, row by row.")]
		public virtual unsafe Transform3D CreateTransform3DFromValues(double[] values)
		{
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
			return Made(Module1.CAPI_CreateTransform3DCoordSys(c_cs_x, c_cs_y, c_cs_z, xaxis_dir_x, xaxis_dir_y, xaxis_dir_z, yaxis_dir_x, yaxis_dir_y, yaxis_dir_z), p => new Transform3D((CAPI_TRANSFORM3D*)p), "CreateTransform3DCoordSys");
		}

		[Description("Creates a new 3D vector.")]
		public virtual unsafe Vector3D CreateVector3D(double x, double y, double z)
		{
			return Made(Module1.CAPI_CreateVector3D(x, y, z), p => new Vector3D((CAPI_VECTOR3D*)p), "CreateVector3D");
		}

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
		/// The native pointer is passed up as the base pointer; getPartner narrows it back.
		/// </summary>
		unsafe internal GeoMathLib(GalbeRel.Internal.CAPI_GEOMATHLIB * partner)
            : base((GalbeRel.Internal.CAPI_BASE *)partner)
        { }

		unsafe internal new GalbeRel.Internal.CAPI_GEOMATHLIB* getPartner()
        {
            return (GalbeRel.Internal.CAPI_GEOMATHLIB *)(base.getPartner());
        }
	}
}
