/*
 * Wraps a native 3D vector so that arithmetic and component access run in native code. Mutators
 * such as Add, Scale, Normalize and the component setters change this vector in place. They throw
 * COMException carrying the native result as its HRESULT. Queries fetch values through Module1 and
 * pass failures to RaiseOsdmError. Clone, CalcCrossProduct and Interpolate get a new native vector
 * and return a fresh wrapper for it. Methods taking IVector3D or ITransform3D cast the argument to
 * the concrete class to reach its partner pointer.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

using GalbeRel.Internal;

namespace GalbeRel.Osdm
{
    [Guid("86346c2f-004f-4707-9ebc-8461af37eae0")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [Description ("Interface representing a vector in 3D space.")]
    [ComVisible(true)]
    public partial class Vector3D : Base, IVector3D
    {
        /// <summary>
        /// The pointer passed in becomes this wrapper's partner; Clone and the product methods
        /// below use this constructor to wrap the vectors they receive.
        /// </summary>
        internal unsafe Vector3D (GalbeRel.Internal.CAPI_VECTOR3D *partner) : base ((CAPI_BASE *)partner)
        {
        }

        internal unsafe CAPI_VECTOR3D *getPartner()
        {
            return (CAPI_VECTOR3D *) base.getPartner();            
        }

        // ---------------- Basic functions --------------------
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual IVector3D IClone()
        {
            // Interface-typed adapter over Clone, so callers holding IVector3D get the same copy
            // behaviour.
            return Clone();
        }

        [Description("Adds a 3D vector to this one.")]
        public virtual void Add(IVector3D vector)
        {
            unsafe
            {
                // Expects vector to be a Vector3D instance, since only that class exposes a native
                // partner to pass.
                CAPI_RESULT ret = CAPI_Vector3D.CAPI_Add(this.getPartner(), (vector as Vector3D).getPartner());
                // Any non-zero result counts as failure, and its value becomes the exception's
                // HRESULT, so COM callers receive it as the error code.
                if (ret != 0)
                    throw new System.Runtime.InteropServices.COMException("Error in Vector3D.Add", (int)ret);
                
                GC.KeepAlive(this);
            }
        }

        [Description("Subtract a 3D vector from this one.")]
        public virtual void Subtract(IVector3D vector)
        {
            unsafe
            {
                // Mirror of Add, with the same requirement that vector is a Vector3D.
                CAPI_RESULT ret = CAPI_Vector3D.CAPI_Subtract(this.getPartner(), (vector as Vector3D).getPartner());
                if (ret != 0)
                    throw new System.Runtime.InteropServices.COMException("Error in Vector3D.Subtract", (int)ret);
                
                GC.KeepAlive(this);
            }
        }

        [Description("Scale this vector by a factor.")]
        public virtual void Scale(double factor)
        {
            unsafe
            {
                // Scaling (1,2,3) by 2 gives (2,4,6); a negative factor also reverses the
                // direction.
                CAPI_RESULT ret = CAPI_Vector3D.CAPI_Scale(this.getPartner(), factor);
                if (ret != 0)
                    throw new System.Runtime.InteropServices.COMException("Error in Vector3D.Scale", (int)ret);
                
                GC.KeepAlive(this);
            }
        }

        [Description("Apply a transformation to this vector.")]
        public virtual void ApplyTransform (ITransform3D tm)
        {
            unsafe
            {
                // tm must be a Transform3D for the same reason, because the native call takes that
                // class's partner pointer.
                CAPI_RESULT ret = CAPI_Vector3D.CAPI_ApplyTransform(this.getPartner(), (tm as Transform3D).getPartner());
                if (ret != 0)
                    throw new System.Runtime.InteropServices.COMException("Error in Vector3D.ApplyTransform", (int)ret);

                GC.KeepAlive(this);
            }
        }

        // ---------------- Derived functions --------------------

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual IVector3D CalcICrossProduct(IVector3D vector)
        {
            // Converts through as to reach the typed overload, so an argument of another IVector3D
            // class arrives there as null.
            return CalcCrossProduct(vector as Vector3D);
        }

        [Description("Normalizes this vector to the length of 1.0.")]
        public virtual void Normalize()
        {
            unsafe
            {
                // For (3,0,4), whose length is 5, normalizing gives (0.6,0,0.8).
                CAPI_RESULT ret = CAPI_Vector3D.CAPI_Normalize(this.getPartner());
                if (ret != 0)
                    throw new System.Runtime.InteropServices.COMException("Error in Vector3D.Normalize", (int)ret);
                
                GC.KeepAlive(this);
            }
        }

        [Description("Negates this vector.")]
        public virtual void Negate()
        {
            unsafe
            {
                // Negating (1,-2,3) gives (-1,2,-3); negating twice restores the original.
                CAPI_RESULT ret = CAPI_Vector3D.CAPI_Negate(this.getPartner());
                if (ret != 0)
                    throw new System.Runtime.InteropServices.COMException("Error in Vector3D.Negate", (int)ret);
                
                GC.KeepAlive(this);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual IVector3D IInterpolate(IVector3D vector, double factor)
        {
            // Typed adapter for Interpolate; as with CalcICrossProduct, an argument of another
            // IVector3D class reaches it as null.
            return Interpolate(vector as Vector3D, factor);
        }

        [Description("Read or modify the length of this 3D vector.")]
        public virtual double Length
        {
            get
            {
                unsafe
                {
                    double value;
                    // For (3,0,4) this reports 5. Getters read through Module1 and RaiseOsdmError,
                    // while the setter uses CAPI_Vector3D and throws COMException itself, so reads
                    // and writes report errors differently.
                    CAPI_RESULT result = Module1.CAPI_InqVector3DLength(getPartner(), out value);
                    if (result != CAPI_RESULT.CAPI_SUCCESS)
                    {
                        Module1.RaiseOsdmError(result, "Error in Vector3D.get_Length");
                    }
                    GC.KeepAlive(this);
                    return value;
                }
            }
            set
            {
                unsafe
                {
                    CAPI_RESULT ret = CAPI_Vector3D.CAPI_SetLength(this.getPartner(), value);
                    if (ret != 0)
                        throw new System.Runtime.InteropServices.COMException("Error in Vector3D.set_Length", (int)ret);

                    GC.KeepAlive(this);
                }
            }
        }

        [Description("Access the X component of this 3D vector.")]
        public virtual double X
        {
            get
            {
                unsafe
                {
                    double value;
                    // Each component is its own native call, so reading X, Y and Z costs three
                    // calls.
                    CAPI_RESULT result = Module1.CAPI_InqVector3DX(getPartner(), out value);
                    if (result != CAPI_RESULT.CAPI_SUCCESS)
                    {
                        Module1.RaiseOsdmError(result, "Error in Vector3D.get_X");
                    }
                    GC.KeepAlive(this);
                    return value;
                }
            }
            set
            {
                unsafe
                {
                    CAPI_RESULT ret = CAPI_Vector3D.CAPI_SetX(this.getPartner(), value);
                    if (ret != 0)
                        throw new System.Runtime.InteropServices.COMException("Error in Vector3D.set_X", (int)ret);
                    
                    GC.KeepAlive(this);
                }
            }
        }

        [Description("Access the Y component of this 3D vector.")]
        public virtual double Y
        {
            get
            {
                unsafe
                {
                    double value;
                    CAPI_RESULT result = Module1.CAPI_InqVector3DY(getPartner(), out value);
                    if (result != CAPI_RESULT.CAPI_SUCCESS)
                    {
                        Module1.RaiseOsdmError(result, "Error in Vector3D.get_Y");
                    }
                    GC.KeepAlive(this);
                    return value;
                }
            }
            set
            {
                unsafe
                {
                    CAPI_RESULT ret = CAPI_Vector3D.CAPI_SetY(this.getPartner(), value);
                    if (ret != 0)
                        throw new System.Runtime.InteropServices.COMException("Error in Vector3D.set_Y", (int)ret);

                    GC.KeepAlive(this);
                }
            }
        }

        [Description("Access the Z component of this 3D vector.")]
        public virtual double Z
        {
            get
            {
                unsafe
                {
                    double value;
                    CAPI_RESULT result = Module1.CAPI_InqVector3DZ(getPartner(), out value);
                    if (result != CAPI_RESULT.CAPI_SUCCESS)
                    {
                        Module1.RaiseOsdmError(result, "Error in Vector3D.get_Z");
                    }
                    GC.KeepAlive(this);
                    return value;
                }
            }
            set
            {
                unsafe
                {
                    CAPI_RESULT ret = CAPI_Vector3D.CAPI_SetZ(this.getPartner(), value);
                    if (ret != 0)
                        throw new System.Runtime.InteropServices.COMException("Error in Vector3D.set_Z", (int)ret);

                    GC.KeepAlive(this);
                }
            }
        }

        [Description("Returns a copy of this 3D vector.")]
        public virtual Vector3D Clone()
        {
            unsafe
            {
                // This call returns a pointer, not a result code, so a null pointer is treated as
                // failure and handed to RaiseLastOsdmError.
                CAPI_VECTOR3D* copy = Module1.CAPI_Vector3DClone(this.getPartner());
                if (copy == null)
                    Module1.RaiseLastOsdmError("Error in Vector3D.Clone");

                GC.KeepAlive(this);
                // Each call yields a new wrapper around its own native copy, so later changes to
                // the copy do not reach this vector.
                return new Vector3D(copy);
            }
        }

        [Description("Calculates the cross product of this vector and another one.")]
        public virtual Vector3D CalcCrossProduct(Vector3D vector)
        {
            unsafe
            {
                // For (1,0,0) and (0,1,0) the result is (0,0,1); swapping the operands gives
                // (0,0,-1).
                CAPI_VECTOR3D* product = Module1.CAPI_Vector3DCrossProduct(this.getPartner(), vector.getPartner());
                if (product == null)
                    Module1.RaiseLastOsdmError("Error in Vector3D.CalcCrossProduct");

                GC.KeepAlive(this);
                return new Vector3D(product);
            }
        }

        [Description("Interpolates between this vector (factor 0) and another one (factor 1).")]
        public virtual Vector3D Interpolate(Vector3D vector, double factor)
        {
            unsafe
            {
                // By its description, factor 0 gives this vector and factor 1 the other one; the
                // factor is passed unchanged to the native side, which also decides how values
                // outside 0 to 1 behave.
                CAPI_VECTOR3D* point = Module1.CAPI_Vector3DInterpolate(this.getPartner(), vector.getPartner(), factor);
                if (point == null)
                    Module1.RaiseLastOsdmError("Error in Vector3D.Interpolate");

                GC.KeepAlive(this);
                return new Vector3D(point);
            }
        }

        [Description("Calculates the dot product of this vector and another one.")]
        public virtual double CalcDotProduct(IVector3D vector)
        {
            unsafe
            {
                double product;
                // For (1,2,3) and (4,5,6) the dot product is 4 + 10 + 18 = 32.
                CAPI_RESULT ret = Module1.CAPI_Vector3DDotProduct(this.getPartner(), (vector as Vector3D).getPartner(), out product);
                if (ret != 0)
                    Module1.RaiseOsdmError(ret, "Error in Vector3D.CalcDotProduct");

                GC.KeepAlive(this);
                return product;
            }
        }

        [Description("Calculates the angle in radians between this vector and another one.")]
        public virtual double CalcAngle(IVector3D vector)
        {
            unsafe
            {
                double angle;
                // The angle is in radians, so (1,0,0) and (0,1,0) give π/2, about 1.5708.
                CAPI_RESULT ret = Module1.CAPI_Vector3DAngle(this.getPartner(), (vector as Vector3D).getPartner(), out angle);
                if (ret != 0)
                    Module1.RaiseOsdmError(ret, "Error in Vector3D.CalcAngle");

                GC.KeepAlive(this);
                return angle;
            }
        }
    }
}
