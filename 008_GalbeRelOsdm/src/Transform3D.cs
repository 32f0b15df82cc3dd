/*
 * Wraps a native 3D transformation and exposes it as a 16-value matrix. It offers flags for
 * identity, scale, translation, rotation and mirroring, in-place inversion, and operations that
 * return new transformations. Operations that produce a new native transformation signal failure
 * with a null pointer and use the last-error routine. The others check a result code, and the flag
 * queries return a bool with no check. InqArrayDataInproc hands out a raw pointer to a native
 * buffer that this object keeps and frees on the next such call, or in Dispose when disposing is
 * false.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using GalbeRel.Internal;

namespace GalbeRel.Osdm
{
	//
	// Object that contains a 3D transformation matrix.
	//
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.AutoDispatch)]
	[Description("3D Transformation Matrix Object")]
	[Guid("43808CA4-77B5-4ff6-8B11-871738D4D35F")]
	public partial class Transform3D : Base, ITransform3D
	{
	#region Constructors, Destructor

		internal unsafe Transform3D(CAPI_TRANSFORM3D *partner)
			: base((CAPI_BASE*)partner)
		{
		}
		#endregion

		/// <summary>
		/// Internal, so Box3D.Transform and Multiply can unwrap a transform argument to its native
		/// pointer.
		/// </summary>
		internal unsafe CAPI_TRANSFORM3D* getPartner()
		{
			return (CAPI_TRANSFORM3D*)(void*)base.getPartner();
		}

        /// <summary>
        /// The native buffer from the most recent InqArrayDataInproc call, or null; only one is
        /// held at a time.
        /// </summary>
        private unsafe Double* _unmanaged_matrix;


		[Description("Memory pointer to array of 16 double values representing the transformation matrix. " +
					"BEWARE: This is only valid for in-process clients as " +
					"long as it holds a reference to the ITransform3D.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual unsafe IntPtr InqArrayDataInproc()
		{

            // Any pointer returned by an earlier call is freed below, so a caller must stop using
            // it before calling again.
            Double* return_pointer;

			//
			// Release memory of last inquiry.
			//
			if (_unmanaged_matrix != null)
				Module1.CAPI_FreeArrayData(_unmanaged_matrix);

			//
			// Call the inquiry function.
			//
			return_pointer = Module1.CAPI_Transform3DAllocArrayData(getPartner());


			// Storing the new buffer lets the next call or Dispose free it; the pointer handed to
			// the caller points into memory this object owns.
			_unmanaged_matrix = return_pointer;

			IntPtr _retval = new System.IntPtr(return_pointer);

			GC.KeepAlive(this);
			return (_retval);
		}


		/// <summary>
		/// Setting the field to null after freeing stops a later call from freeing the same buffer
		/// a second time.
		/// </summary>
		private unsafe void Release_unmanaged_matrix()
		{

			if (_unmanaged_matrix != null)
				Module1.CAPI_FreeArrayData(_unmanaged_matrix);

			_unmanaged_matrix = null;


		}


		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual ITransform3D IMultiply(ITransform3D multiplier)
		{
			// COM forwarders: IMultiply, IClone and IInverse return the results of the typed
			// methods as interfaces.
			return Multiply(multiplier);
		}


		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual ITransform3D IClone()
		{
			return Clone();
		}



	#region Methods

		/// <summary>
		/// Works on this object's own partner; Inverse instead returns a separate Transform3D
		/// around a newly returned pointer.
		/// </summary>
		[Description("Inverts this transformation")]
		public virtual unsafe void Invert()
		{

            CAPI_RESULT result = Module1.CAPI_Transform3DInvert(getPartner());
            if (result != CAPI_RESULT.CAPI_SUCCESS)
            {
                Module1.RaiseOsdmError(result, "Error in Transform3D.Invert");
            }

            GC.KeepAlive(this);
 		}


		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual ITransform3D IInverse()
		{
			return Inverse();
		}

		[Description("Flag indicating if this matrix represents the identity matrix.")]
		public virtual unsafe bool IsIdentity
		{
            // The flag is marshalled as one byte for COM; these getters take the bool straight
            // from the native call, which has no result code to check.
            [return: MarshalAs(UnmanagedType.U1)]
			get
			{

                Boolean return_value = Module1.CAPI_Transform3DIsIdentity(getPartner());

 				GC.KeepAlive(this);
				return (return_value);
			}

		}


		[Description("Flag indicating if this matrix has a scale component.")]
		public virtual unsafe bool IsScaled
		{
            [return: MarshalAs(UnmanagedType.U1)]
			get
			{

                Boolean return_value = Module1.CAPI_Transform3DIsScaled(getPartner());

 				GC.KeepAlive(this);
				return (return_value);
			}

		}


		[Description("Flag indicating if this matrix has a translation component.")]
		public virtual unsafe bool IsTranslated
		{
            [return: MarshalAs(UnmanagedType.U1)]
			get
			{

                Boolean return_value = Module1.CAPI_Transform3DIsTranslated(getPartner());

 				GC.KeepAlive(this);
				return (return_value);
			}

		}


		[Description("Flag indicating if this matrix has a rotation component.")]
		public virtual unsafe bool IsRotated
		{
            [return: MarshalAs(UnmanagedType.U1)]
			get
			{

                Boolean return_value = Module1.CAPI_Transform3DIsRotated(getPartner());

 				GC.KeepAlive(this);
				return (return_value);
			}

		}


		[Description("Flag indicating if this matrix has a mirror component.")]
		public virtual unsafe bool IsMirrored
		{
            [return: MarshalAs(UnmanagedType.U1)]
			get
			{

                Boolean return_value = Module1.CAPI_Transform3DIsMirrored(getPartner());

 				GC.KeepAlive(this);
				return (return_value);
			}

		}
	#endregion

		[HandleProcessCorruptedStateExceptions()]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)]Boolean disposing)
		{
			// Only the disposing-false path frees the matrix buffer and calls base.Dispose(false);
			// the finally makes sure the base call still runs if freeing the buffer throws.
			if (!disposing)
			{
				try
				{
					Release_unmanaged_matrix();
				}
				finally
				{
					base.Dispose(false);
				}
			}
		}



		[Description("16 double values representing the transformation matrix")]
		public virtual double[] InqArrayData()
		{
			unsafe
			{
				double[] value;
				// Returns the matrix as a managed array, so unlike InqArrayDataInproc the result
				// does not depend on this object staying alive.
				CAPI_RESULT result = Module1.CAPI_Transform3DInqArrayData(getPartner(), out value);
				if (result != CAPI_RESULT.CAPI_SUCCESS)
				{
					Module1.RaiseOsdmError(result, "Error in Transform3D.InqArrayData");
				}
				GC.KeepAlive(this);
				return value;
			}
		}

		[Description("Multiplies this transformation with another one into a new transformation.")]
		public virtual unsafe Transform3D Multiply(ITransform3D multiplier)
		{
			// The multiplier must be a Transform3D from this library.
			CAPI_TRANSFORM3D* product = Module1.CAPI_Transform3DMultiply(getPartner(), (multiplier as Transform3D).getPartner());
			if (product == null)
			{
				Module1.RaiseLastOsdmError("Error in Transform3D.Multiply");
			}
			GC.KeepAlive(this);
			return new Transform3D(product);
		}

		[Description("Returns the inverse of this transformation as a new transformation.")]
		public virtual unsafe Transform3D Inverse()
		{
			CAPI_TRANSFORM3D* inverse = Module1.CAPI_Transform3DInverse(getPartner());
			if (inverse == null)
			{
				Module1.RaiseLastOsdmError("Error in Transform3D.Inverse");
			}
			GC.KeepAlive(this);
			return new Transform3D(inverse);
		}

		[Description("Returns a copy of this transformation.")]
		public virtual unsafe Transform3D Clone()
		{
			CAPI_TRANSFORM3D* copy = Module1.CAPI_Transform3DClone(getPartner());
			if (copy == null)
			{
				Module1.RaiseLastOsdmError("Error in Transform3D.Clone");
			}
			GC.KeepAlive(this);
			return new Transform3D(copy);
		}

		[Description("Applies this transformation to a point.")]
		public virtual unsafe void ApplyToPoint(ref double x, ref double y, ref double z)
		{
			// The coordinates are passed by reference and carry the transformed point back to the
			// caller.
			CAPI_RESULT result = Module1.CAPI_Transform3DApplyToPoint(getPartner(), ref x, ref y, ref z);
			if (result != CAPI_RESULT.CAPI_SUCCESS)
			{
				Module1.RaiseOsdmError(result, "Error in Transform3D.ApplyToPoint");
			}
			GC.KeepAlive(this);
		}
	}
}
