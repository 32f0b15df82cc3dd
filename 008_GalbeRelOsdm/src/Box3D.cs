/*
 * Wraps a native box partner held by Base and exposes it to COM and .NET callers. Every operation
 * casts the stored partner to a box pointer through getPartner, makes one native call, and hands a
 * failed result code or a null returned pointer to the Module1 error routines. It then calls
 * GC.KeepAlive. Box and transform arguments are unwrapped to their own native partners the same
 * way. The distance and containment queries share one private native comparison, and the two
 * corner queries share one private corner query; each public method keeps only the value it needs.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using GalbeRel.Internal;

namespace GalbeRel.Osdm
{
	//
	// This object describes a 3D volume.
	//
	[Description("")]
	[ClassInterface(ClassInterfaceType.AutoDispatch)]
	[Guid("abb974c1-fb7a-49e4-a064-3687eae26187")]
	[ComVisible(true)]
	public partial class Box3D : Base, IBox3D
	{

	  #region Constructors, Destructor

		internal unsafe Box3D(CAPI_BOX3D *partner)
			: base((CAPI_BASE*)partner)
		{
		}	
		#endregion
  


		/// <summary>
		/// Base stores the partner as a generic base pointer; this cast is sound only because the
		/// constructor was given a box pointer.
		/// </summary>
		internal unsafe CAPI_BOX3D* getPartner()
        {
            return (CAPI_BOX3D*)(void*)base.getPartner();
        }

		
		/// <summary>
		/// COM-facing form of Clone, typed as the interface; it returns the same new Box3D that
		/// Clone builds.
		/// </summary>
		public virtual IBox3D IClone()
		{
			return Clone();
		}


	#region Methods
		[Description("Scale the box by a given factor.")]
		public virtual unsafe void ResizeByFactor(double factor)
		{

            // Any result other than CAPI_SUCCESS is passed to Module1.RaiseOsdmError together with a
            // message naming the method.
            CAPI_RESULT result = Module1.CAPI_Box3DResizeByFactor(getPartner(), factor);
            if (result != CAPI_RESULT.CAPI_SUCCESS)
            {
                Module1.RaiseOsdmError(result, "Error in Box3D.ResizeByFactor");
            }

            // Keeps this wrapper reachable until the native call above has returned, so it cannot
            // be collected while its partner pointer is still in use.
            GC.KeepAlive(this);
 		}


		[Description("Resize the box by a given absolute value.")]
		public virtual unsafe void ResizeByValue(double value)
		{

            CAPI_RESULT result = Module1.CAPI_Box3DResizeByValue(getPartner(), value);
            if (result != CAPI_RESULT.CAPI_SUCCESS)
            {
                Module1.RaiseOsdmError(result, "Error in Box3D.ResizeByValue");
            }

            GC.KeepAlive(this);
 		}


		[Description("Unite another box to this box.")]
		public virtual unsafe void Unite(IBox3D box)
		{

            // The argument is unwrapped with an as-cast, so it has to be a Box3D from this
            // library, not just any IBox3D implementation.
            CAPI_RESULT result = Module1.CAPI_Box3DUnite(getPartner(), (box as Box3D).getPartner());
            if (result != CAPI_RESULT.CAPI_SUCCESS)
            {
                Module1.RaiseOsdmError(result, "Error in Box3D.Unite");
            }

            GC.KeepAlive(this);
 		}


		[Description("Intersect this box with another box.")]
		public virtual unsafe void Intersect(IBox3D box)
		{

            CAPI_RESULT result = Module1.CAPI_Box3DIntersect(getPartner(), (box as Box3D).getPartner());
            if (result != CAPI_RESULT.CAPI_SUCCESS)
            {
                Module1.RaiseOsdmError(result, "Error in Box3D.Intersect");
            }

            GC.KeepAlive(this);
 		}


		[Description("Apply a transformation to the box.")]
		public virtual unsafe void Transform(ITransform3D tm)
		{

            // The transform is unwrapped the same way, so it has to be a Transform3D from this
            // library, not just any ITransform3D implementation.
            CAPI_RESULT result = Module1.CAPI_Box3DTransform(getPartner(), (tm as Transform3D).getPartner());
            if (result != CAPI_RESULT.CAPI_SUCCESS)
            {
                Module1.RaiseOsdmError(result, "Error in Box3D.Transform");
            }

            GC.KeepAlive(this);
 		}
	#endregion


		[Description("Returns a copy of this box.")]
		public virtual unsafe Box3D Clone()
		{
			// The native clone reports failure with a null pointer rather than a result code,
			// which is why the last-error routine is used here.
			CAPI_BOX3D* copy = Module1.CAPI_Box3DClone(getPartner());
			if (copy == null)
			{
				Module1.RaiseLastOsdmError("Error in Box3D.Clone");
			}
			GC.KeepAlive(this);
			// The returned wrapper is built directly around the pointer the clone call returned.
			return new Box3D(copy);
		}

		/// <summary>
		/// Fetches both corners in one native call; each corner comes back as an array whose first
		/// three elements the public methods read as x, y and z.
		/// </summary>
		private unsafe void InqCorners(out double[] lower, out double[] upper)
		{
			CAPI_RESULT result = Module1.CAPI_Box3DInqCorners(getPartner(), out lower, out upper);
			if (result != CAPI_RESULT.CAPI_SUCCESS)
			{
				Module1.RaiseOsdmError(result, "Error in Box3D.InqCorners");
			}
			GC.KeepAlive(this);
		}

		[Description("Inquire the lower left corner of the box.")]
		public virtual void InqLowerLeftCorner(ref double x, ref double y, ref double z)
		{
			double[] lower, upper;
			// Both corners are fetched but only the lower one is kept, so this method and
			// InqUpperRightCorner each make their own native call.
			InqCorners(out lower, out upper);
			x = lower[0];
			y = lower[1];
			z = lower[2];
		}

		[Description("Inquire the upper right corner of the box.")]
		public virtual void InqUpperRightCorner(ref double x, ref double y, ref double z)
		{
			double[] lower, upper;
			InqCorners(out lower, out upper);
			x = upper[0];
			y = upper[1];
			z = upper[2];
		}

		/// <summary>
		/// One native comparison yields four results: the minimal and maximal distance, whether
		/// this box is contained by the other, and whether the two intersect.
		/// </summary>
		private unsafe void Compare(IBox3D box, out double minimal, out double maximal, out bool containedBy, out bool intersecting)
		{
			// The other box must be a Box3D from this library.
			CAPI_RESULT result = Module1.CAPI_Box3DCompare(getPartner(), (box as Box3D).getPartner(), out minimal, out maximal, out containedBy, out intersecting);
			if (result != CAPI_RESULT.CAPI_SUCCESS)
			{
				Module1.RaiseOsdmError(result, "Error in Box3D.Compare");
			}
			GC.KeepAlive(this);
		}

		[Description("Calculate the minimal distance between this box and another one.")]
		public virtual double CalcMinimalDistance(IBox3D box)
		{
			double minimal, maximal;
			bool containedBy, intersecting;
			// Each public comparison method runs the full comparison and discards three of the
			// four outputs, so asking for both distances costs two native calls.
			Compare(box, out minimal, out maximal, out containedBy, out intersecting);
			return minimal;
		}

		[Description("Calculate the maximal distance between this box and another one.")]
		public virtual double CalcMaximalDistance(IBox3D box)
		{
			double minimal, maximal;
			bool containedBy, intersecting;
			Compare(box, out minimal, out maximal, out containedBy, out intersecting);
			return maximal;
		}

		/// <summary>
		/// The bool is marshalled as a single byte for COM callers; IsIntersecting below does the
		/// same.
		/// </summary>
		[Description("Check whether this box lies inside another one.")]
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool IsContainedBy(IBox3D box)
		{
			double minimal, maximal;
			bool containedBy, intersecting;
			Compare(box, out minimal, out maximal, out containedBy, out intersecting);
			return containedBy;
		}

		[Description("Check whether this box and another one share points.")]
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool IsIntersecting(IBox3D box)
		{
			double minimal, maximal;
			bool containedBy, intersecting;
			Compare(box, out minimal, out maximal, out containedBy, out intersecting);
			return intersecting;
		}
	}
}
