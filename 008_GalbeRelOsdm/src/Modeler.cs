/*
 * Wraps the native modeler and exposes geometry creation and changes to existing geometry. In a
 * server process the static constructor registers create with OsdmMgr, so that native modeler
 * handles become Modeler objects. The Create and Copy methods call a Module1 function that returns
 * a result code and an out handle; Made reports a failed code and wraps the handle through
 * UniqueBase.createObject. The Transform and Offset methods pass the partners of their arguments
 * to the native side and only check the result. The I-prefixed methods forward to the typed ones
 * for interface callers.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

#pragma warning disable 1591

namespace GalbeRel.Osdm
{
	/// <summary>
	/// GalbeRel Modeler class.
	/// </summary>
	[ComVisible(true)]
	[Guid("F4FAEDD7-329A-4a9b-9579-F0C06C8443B3")]
	[ClassInterface(ClassInterfaceType.AutoDispatch)]
	[Description(@"Modeler interface in GalbeRel Modeling.")]
	public partial class Modeler : Meta, IModeler
	{
		/// <summary>
		/// Runs once before Modeler is first used; outside a server process no factory is
		/// registered.
		/// </summary>
		static Modeler()
		{
			// activate only for OsdmServer processes
			if (Base.RunningInServer())
			{
				init ();
			}
		}

		static unsafe void init()
		{
			// The delegate lets OsdmMgr build a Modeler around a native partner; the value that
			// add_object_vctor returns goes to Module1.set_Modeler_constructor.
			GalbeRel.Osdm.UniqueBase.virtual_ctor cons = new GalbeRel.Osdm.UniqueBase.virtual_ctor(create);
			Module1.set_Modeler_constructor(OsdmMgr.getInstance().add_object_vctor(cons));

            try
            {
             }
             catch (System.Exception ) // MaxMem-Exception
             {
                Module1.RaiseLastOsdmError("Exception while initializing Document3D events.");
             }

		}

		/// <summary>
		/// The incoming partner is cast without a check, so the caller must pass a modeler handle.
		/// </summary>
		unsafe static UniqueBase create(GalbeRel.Internal.CAPI_UNIQUE_BASE* partner)
		{
			return new Modeler((GalbeRel.Internal.CAPI_MODELER*)partner);
		}

		unsafe private protected Modeler(GalbeRel.Internal.CAPI_MODELER * partner)
			: base((GalbeRel.Internal.CAPI_META *)partner)
		{ }

		/// <summary>
		/// Typed view of the partner, valid because the constructor passed a CAPI_MODELER up
		/// through Meta.
		/// </summary>
		unsafe private protected new GalbeRel.Internal.CAPI_MODELER* getPartner()
		{
            return (GalbeRel.Internal.CAPI_MODELER*)(base.getPartner());
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual ILine CreateILine(double x1, double y1, double z1, double x2, double y2, double z2)
		{
			return CreateLine (x1, y1, z1, x2, y2, z2);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual ICircle CreateICircle(double cen_x, double cen_y, double cen_z, double nor_x, double nor_y, double nor_z, double rad)
		{
			return CreateCircle (cen_x, cen_y, cen_z, nor_x, nor_y, nor_z, rad);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual IPlane CreateIPlane(double x, double y, double z, double nor_x, double nor_y, double nor_z)
		{
			return CreatePlane (x, y, z, nor_x, nor_y, nor_z);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual ICylinder CreateICylinder(double cen_x, double cen_y, double cen_z, double dir_x, double dir_y, double dir_z, double rad)
		{
			return CreateCylinder (cen_x, cen_y, cen_z, dir_x, dir_y, dir_z, rad);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual IEdge CreateLinearIEdge(double x1, double y1, double z1, double x2, double y2, double z2)
		{
            return CreateLinearEdge(x1, y1, z1, x2, y2, z2);
        }

		/// <summary>
		/// CreateIEdge, CreateIFace, CopyIEdge and CopyIFace forward like the others but stay
		/// visible in the editor.
		/// </summary>
		public virtual IEdge CreateIEdge(ICurve crv, double u_low, double u_high)
		{
            return CreateEdge(crv, u_low, u_high);
        }

		public virtual IFace CreateIFace(ISurface sf, double u_low, double u_high, double v_low, double v_high)
		{
            return CreateFace(sf, u_low, u_high, v_low, v_high);
        }

		public virtual IEdge CopyIEdge(IEdge ed)
		{
            return CopyEdge(ed);
		}

		public virtual IFace CopyIFace(IFace fc)
		{
			return CopyFace (fc);
		}

		/**
		  * takes an ICurve and an ITransform3D and transforms the curve.
		  * @param cv the curve which is to be transformed.
		  * @param tm the transformation matrix.
		  */
		[EditorBrowsable(EditorBrowsableState.Never)]
		unsafe public virtual void TransformCurve(ICurve cv, ITransform3D tm)
        {
            GalbeRel.Internal.CAPI_RESULT result;

            // cv must be a Curve and tm a Transform3D from this library, since both are converted
            // with as and their partners are read straight away.
            GalbeRel.Internal.CAPI_MODELER* mod = getPartner();
            Curve curve = cv as Curve;
            GalbeRel.Internal.CAPI_CURVE* cur = curve.getPartner();
            Transform3D myTM = tm as Transform3D;
            GalbeRel.Internal.CAPI_TRANSFORM3D* transf = myTM.getPartner();
            // The native call returns only a result code; any value other than RESULT_OK is
            // reported through RaiseOsdmError.
            result = Module1.CAPI_ModelerTransformCurve(mod, cur, transf);
            if (result != GalbeRel.Internal.CAPI_RESULT.RESULT_OK)
                Module1.RaiseOsdmError(result, "Modeler.TransformCurve failed.");

			// Keeps this modeler reachable until the native call that used its partner has
			// returned.
			GC.KeepAlive(this);
        }

		/**
		* takes an ISurface and an ITransform3D and transforms this surface.
		* @param sf the surface which is to be transformed.
		* @param tm the transformation matrix.
		*/
		[EditorBrowsable(EditorBrowsableState.Never)]
		unsafe public virtual void TransformSurface(ISurface sf, ITransform3D tm)
        {
            GalbeRel.Internal.CAPI_RESULT result;

            // Same steps as TransformCurve, except that sf must be a Surface of this library.
            GalbeRel.Internal.CAPI_MODELER* mod = getPartner();
            Surface surface = sf as Surface;
            GalbeRel.Internal.CAPI_SURFACE* surf = surface.getPartner();
            Transform3D myTM = tm as Transform3D;
            GalbeRel.Internal.CAPI_TRANSFORM3D* transf = myTM.getPartner();
            result = Module1.CAPI_ModelerTransformSurface(mod, surf, transf);
            if (result != GalbeRel.Internal.CAPI_RESULT.RESULT_OK)
                Module1.RaiseOsdmError(result, "Modeler.TransformSurface failed.");

			GC.KeepAlive(this);
        }

		/**
		* takes an IEdge and an ITransform3D and transforms this edge.
		* @param ed the edge which is to be transformed.
		* @param tm the transformation matrix.
		*/
		[Description(@"Transform a temporary edge.")]
		unsafe public virtual void TransformEdge(IEdge ed, ITransform3D tm)
        {
            GalbeRel.Internal.CAPI_RESULT result;

            // Same steps again; ed must be an Edge and tm a Transform3D of this library.
            GalbeRel.Internal.CAPI_MODELER* mod = getPartner();
            Edge myEdge = ed as Edge;
            GalbeRel.Internal.CAPI_EDGE* edge = myEdge.getPartner();
            Transform3D myTM = tm as Transform3D;
            GalbeRel.Internal.CAPI_TRANSFORM3D* transf = myTM.getPartner();
            result = Module1.CAPI_ModelerTransformEdge(mod, edge, transf);
            if (result != GalbeRel.Internal.CAPI_RESULT.RESULT_OK)
                Module1.RaiseOsdmError(result, "Modeler.TransformEdge failed.");

			GC.KeepAlive(this);
        }

        /**
		* takes an IFace and an ITransform3D and transforms this face.
		* @param fc the face which is to be transformed.
		* @param tm the transformation matrix.
		*/
        [Description(@"Transform a temporary face.")]
        unsafe public virtual void TransformFace(IFace fc, ITransform3D tm)
        {
            GalbeRel.Internal.CAPI_RESULT result;
            
            // Same steps again; fc must be a Face of this library.
            GalbeRel.Internal.CAPI_MODELER* mod = getPartner();
            Face myFace = fc as Face;
            GalbeRel.Internal.CAPI_FACE* face = myFace.getPartner();
            Transform3D myTM = tm as Transform3D;
            GalbeRel.Internal.CAPI_TRANSFORM3D* transf = myTM.getPartner();
            result = Module1.CAPI_ModelerTransformFace(mod, face, transf);
            if (result != GalbeRel.Internal.CAPI_RESULT.RESULT_OK)
                Module1.RaiseOsdmError(result, "Modeler.TransformFace failed.");

			GC.KeepAlive(this);
        }

        /**
		* takes an IFace and a distance and offsets this face.
		* @param fc the face which is to be offset.
		* @param dist the offset distance.
		*/
        [Description(@"Offset a temporary curve.")]
        unsafe public virtual void OffsetFace(IFace fc, double dist)
        {
            GalbeRel.Internal.CAPI_RESULT result;

            GalbeRel.Internal.CAPI_MODELER* mod = getPartner();
            Face myFace = fc as Face;
            GalbeRel.Internal.CAPI_FACE* face = myFace.getPartner();
            // dist goes to the native call unchanged; only the modeler partner and the face
            // partner are needed.
            result = Module1.CAPI_ModelerOffsetFace(mod, face, dist);
            if (result != GalbeRel.Internal.CAPI_RESULT.RESULT_OK)
                Module1.RaiseOsdmError(result, "Modeler.TransformFace failed.");

			GC.KeepAlive(this);
        }

		/// <summary>
		/// Wraps the native object the modeler has just made; a failed call is raised.
		/// </summary>
		private unsafe T Made<T>(GalbeRel.Internal.CAPI_RESULT result, IntPtr item, string what) where T : UniqueBase
		{
			// Failure arrives here as a result code and is reported with the method name appended,
			// for example Error in Modeler.CreateCircle.
			if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
			{
				Module1.RaiseOsdmError(result, "Error in Modeler." + what);
			}
			// A zero handle, or an object of a type other than T, gives null rather than a
			// wrapper.
			T wrapped = item == IntPtr.Zero ? null : UniqueBase.createObject((GalbeRel.Internal.CAPI_UNIQUE_BASE*)item) as T;
			// KeepAlive sits here, after the native call whose result is passed in, so each
			// factory below is covered without a call of its own.
			GC.KeepAlive(this);
			return wrapped;
		}

		[Description("Create a line through two points.")]
		public virtual unsafe Line CreateLine(double x1, double y1, double z1, double x2, double y2, double z2)
		{
			IntPtr item;
			// Arguments are evaluated left to right, so the native call fills item before Made
			// reads it as the second argument.
			return Made<Line>(Module1.CAPI_ModelerCreateLine(getPartner(), x1, y1, z1, x2, y2, z2, out item), item, "CreateLine");
		}

		[Description("Create a circle from its center, normal and radius.")]
		public virtual unsafe Circle CreateCircle(double cen_x, double cen_y, double cen_z, double nor_x, double nor_y, double nor_z, double rad)
		{
			IntPtr item;
			return Made<Circle>(Module1.CAPI_ModelerCreateCircle(getPartner(), cen_x, cen_y, cen_z, nor_x, nor_y, nor_z, rad, out item), item, "CreateCircle");
		}

		[Description("Create a plane from a point and its normal.")]
		public virtual unsafe Plane CreatePlane(double x, double y, double z, double nor_x, double nor_y, double nor_z)
		{
			IntPtr item;
			return Made<Plane>(Module1.CAPI_ModelerCreatePlane(getPartner(), x, y, z, nor_x, nor_y, nor_z, out item), item, "CreatePlane");
		}

		[Description("Create a cylinder from a point on its axis, its direction and radius.")]
		public virtual unsafe Cylinder CreateCylinder(double cen_x, double cen_y, double cen_z, double dir_x, double dir_y, double dir_z, double rad)
		{
			IntPtr item;
			return Made<Cylinder>(Module1.CAPI_ModelerCreateCylinder(getPartner(), cen_x, cen_y, cen_z, dir_x, dir_y, dir_z, rad, out item), item, "CreateCylinder");
		}

		[Description("Create a linear edge between two points.")]
		public virtual unsafe Edge CreateLinearEdge(double x1, double y1, double z1, double x2, double y2, double z2)
		{
			IntPtr item;
			return Made<Edge>(Module1.CAPI_ModelerCreateLinearEdge(getPartner(), x1, y1, z1, x2, y2, z2, out item), item, "CreateLinearEdge");
		}

		[Description("Create an edge on a curve between two parameters.")]
		public virtual unsafe Edge CreateEdge(ICurve crv, double u_low, double u_high)
		{
			IntPtr item;
			// A null curve passes a null partner; any other ICurve must derive from Base for the
			// cast.
			return Made<Edge>(Module1.CAPI_ModelerCreateEdge(getPartner(), crv == null ? null : ((Base)crv).getPartner(), u_low, u_high, out item), item, "CreateEdge");
		}

		[Description("Create a face on a surface within a parameter range.")]
		public virtual unsafe Face CreateFace(ISurface sf, double u_low, double u_high, double v_low, double v_high)
		{
			IntPtr item;
			// Same null handling for the surface; the four parameter bounds go to the native call
			// unchanged.
			return Made<Face>(Module1.CAPI_ModelerCreateFace(getPartner(), sf == null ? null : ((Base)sf).getPartner(), u_low, u_high, v_low, v_high, out item), item, "CreateFace");
		}

		[Description("Copy an edge.")]
		public virtual unsafe Edge CopyEdge(IEdge ed)
		{
			IntPtr item;
			// The source edge's partner is passed, and the result is whatever wrapper createObject
			// gives for the handle the native side returns.
			return Made<Edge>(Module1.CAPI_ModelerCopyEdge(getPartner(), ed == null ? null : ((Base)ed).getPartner(), out item), item, "CopyEdge");
		}

		[Description("Copy a face.")]
		public virtual unsafe Face CopyFace(IFace fc)
		{
			IntPtr item;
			// Same null handling for the face being copied.
			return Made<Face>(Module1.CAPI_ModelerCopyFace(getPartner(), fc == null ? null : ((Base)fc).getPartner(), out item), item, "CopyFace");
		}
    }
}
