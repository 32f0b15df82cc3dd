#pragma warning disable 1591

namespace GalbeRel.Osdm
{
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Interface pointer to the mathematical utility functions.
    /// </summary>
    [ComVisible(true), Guid ("56E0F7E5-18F5-4c31-A244-60E8CE2393C7")]
    [Description ("Collection of math utility functions.")]
    public interface IMathUtility
    {
      /// <summary>
      /// Creates a new transformation object representing 
      /// the identity transformation.
      /// </summary>
      [Description("Creates a new identity transformation object.")]
      ITransform3D IBuildIdentityTransform();
      /// <summary>
      /// Creates a new transformation object from the values provided.
      /// To create Identity pass 
      /// new double[16] {1.0, 0.0, 0.0, 0.0,
      /// 0.0, 1.0, 0.0, 0.0,
      /// 0.0, 0.0, 1.0, 0.0,
      /// 0.0, 0.0, 0.0, 1.0}
      /// </summary>
      [Description("Creates a new transformation object.")]
      ITransform3D ICreateTransform3DFromValues(double[] values);
      /// <summary>
      /// Create a box from the given coordinates.
      /// </summary>
      [Description("Create a box from the given coordinates.")]
      IBox3D ICreateBox3D(double x1, double y1, double z1, double x2, double y2, double z2);
      /// <summary>
      /// Apply a transformation to a point.
      /// </summary>
      void ApplyTransformToPoint(ITransform3D tm, ref double x, ref double y, ref double z);
      /// <summary>
      /// Creates a new transformation object representing a translation.
      /// </summary>
      [Description("Creates a new transformation object representing a translation.")]
      ITransform3D ICreateTransform3DTranslation(double transl_x, double transl_y, double transl_z);
      /// <summary>
      /// Creates a new transformation object representing a rotation.
      /// </summary>
      [Description("Creates a new transformation object representing a rotation.")]
      ITransform3D ICreateTransform3DRotation(double c_rot_x, double c_rot_y, double c_rot_z, double axis_dir_x, double axis_dir_y, double axis_dir_z, double angle_rad);
      /// <summary>
      /// Creates a new transformation object representing a scaling operation.
      /// </summary>
      [Description("Creates a new transformation object representing a scaling operation.")]
      ITransform3D ICreateTransform3DScaling(double c_scale_x, double c_scale_y, double c_scale_z, double scale_factor);
      /// <summary>
      /// Creates a new transformation object representing a rotation.
      /// </summary>
      [Description("Creates a new transformation object representing a rotation.")]
      ITransform3D ICreateTransform3DCoordSys(double c_cs_x, double c_cs_y, double c_cs_z, double xaxis_dir_x, double xaxis_dir_y, double xaxis_dir_z, double yaxis_dir_x, double yaxis_dir_y, double yaxis_dir_z);
      /// <summary>
      /// Creates a new Vector3D object.
      /// </summary>
      [Description("Creates a new Vector3D object.")]
      IVector3D ICreateVector3D(double x, double y, double z);
    }
}
