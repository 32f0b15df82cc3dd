/*
 * A mutable 3D vector for COM clients. Add, Subtract, Scale, ApplyTransform, Normalize and Negate
 * change this vector in place. IClone, CalcICrossProduct and IInterpolate return new vectors. Call
 * IClone first when the original value must be kept.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace GalbeRel.Osdm {
  [ComVisible(true),
  Guid(@"cc9be124-93f5-42d2-bd1a-7fbb0f36ba7a"),
  Description(@"Interface representing a vector in 3D space.")]
  public interface IVector3D {
    [Description("Creates a copy of this IVector3D.")]
    IVector3D IClone();
    [Description("Adds a 3D vector to this one.")]
    void Add(IVector3D vector);
    [Description("Subtract a 3D vector from this one.")]
    void Subtract(IVector3D vector);
    /// <summary>
    /// Example: Scale(-1) reverses the direction, giving the same result as Negate.
    /// </summary>
    [Description("Scale this vector by a factor.")]
    void Scale(double factor);
    [Description("Apply a transformation to this vector.")]
    void ApplyTransform(ITransform3D tm);
    /// <summary>
    /// Order matters here: a × b equals −(b × a).
    /// </summary>
    [Description("Calculates the cross product of this and another 3D vector.")]
    IVector3D CalcICrossProduct(IVector3D vector);
    /// <summary>
    /// Example: (1,0,0) · (0,1,0) gives 0, as it does for any two perpendicular vectors.
    /// </summary>
    [Description("Calculates the dot product of this and another 3D vector.")]
    double CalcDotProduct(IVector3D vector);
    [Description("Normalizes this vector to the length of 1.0.")]
    void Normalize();
    [Description("Negates this vector.")]
    void Negate();
    /// <summary>
    /// Example: factor 0.5 between (0,0,0) and (2,4,0) gives (1,2,0).
    /// </summary>
    [Description("Creates a new 3D vector, that lies in between this (factor=0.0) and the other vector (factor=1.0).")]
    IVector3D IInterpolate(IVector3D vector, double factor);
    [Description("Calculate the angle between this and another 3D vector.")]
    double CalcAngle(IVector3D vector);
    [Description("Read or modify the length of this 3D vector.")]
    double Length {
      get; set;
    }
    [Description("Access the X component of this 3D vector.")]
    double X {
      get; set;
    }
    [Description("Access the Y component of this 3D vector.")]
    double Y {
      get; set;
    }
    [Description("Access the Z component of this 3D vector.")]
    double Z {
      get; set;
    }
  }
}
