/*
 * A 3D transformation matrix exposed to COM. Invert changes this object in place, while IMultiply,
 * IClone and IInverse return a new transform. The Is flags report which kinds of component the
 * matrix contains. ApplyToPoint transforms a point by overwriting its coordinates through ref
 * arguments.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace GalbeRel.Osdm {
  [ComVisible(true),
  Guid(@"9BB8498E-0A84-4346-9A7D-A7D916D7CFAF"),
  Description("3D Transformation Matrix Object")]
  public interface ITransform3D {
    /// <summary>
    /// Sixteen doubles make up a 4×4 matrix; confirm the element order before indexing into the
    /// array.
    /// </summary>
    [Description("16 double values representing the transformation matrix")]
    double[] InqArrayData();
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Description("Memory pointer to array of 16 double values representing the transformation matrix. BEWARE: This is only valid for in-process clients as long as it holds a reference to the ITransform3D.")]
    IntPtr InqArrayDataInproc();
    /// <summary>
    /// Matrix products are not commutative, so a.IMultiply(b) and b.IMultiply(a) generally give
    /// different transforms.
    /// </summary>
    [Description("Returns the multiplication result as a new ITransform3D.")]
    ITransform3D IMultiply(ITransform3D multiplier);
    [Description("Create a copy of this transformation.")]
    ITransform3D IClone();
    /// <summary>
    /// Use IInverse instead when other code still holds this transform and expects it to stay
    /// unchanged.
    /// </summary>
    [Description("Inverts this transformation")]
    void Invert();
    [Description("Calculates and returns the inverse transformation.")]
    ITransform3D IInverse();
    [Description("Flag indicating if this matrix represents the identity matrix.")]
    bool IsIdentity {
      // Like the other flags below, this one is marshalled as a one-byte boolean.
      [return: MarshalAs(UnmanagedType.U1)]
      get;
    }
    [Description("Flag indicating if this matrix has a scale component.")]
    bool IsScaled {
      [return: MarshalAs(UnmanagedType.U1)]
      get;
    }
    [Description("Flag indicating if this matrix has a translation component.")]
    bool IsTranslated {
      [return: MarshalAs(UnmanagedType.U1)]
      get;
    }
    [Description("Flag indicating if this matrix has a rotation component.")]
    bool IsRotated {
      [return: MarshalAs(UnmanagedType.U1)]
      get;
    }
    [Description("Flag indicating if this matrix has a mirror component.")]
    bool IsMirrored {
      [return: MarshalAs(UnmanagedType.U1)]
      get;
    }
    /// <summary>
    /// The ref arguments receive the transformed point, so copy x, y and z first if the original
    /// values are still needed.
    /// </summary>
    void ApplyToPoint(ref double x, ref double y, ref double z);
  }
}
