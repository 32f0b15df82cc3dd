/*
 * Wraps a native face handle. It gives access to the face's loops, owning shell, trimmed surface,
 * tessellation and bounding box, plus resolution, surface sense and type queries. The I-prefixed
 * members are editor-hidden forwarders that return the typed results through COM interfaces. Each
 * typed member makes one Module1 call with the partner pointer, reports failures via
 * Module1.RaiseOsdmError and keeps the wrapper alive with GC.KeepAlive. Returned handles are
 * wrapped either through UniqueBase.createObject or by constructing Box3D or Tesselation directly.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using GalbeRel.Internal;

namespace GalbeRel.Osdm
{
	[ClassInterface(ClassInterfaceType.AutoDispatch)]
	[Description("Base object for face")]
	[ComVisible(true)]
	[Guid("92EE524F-45F8-4633-BD88-7C369E12D4B3")]
	public partial class Face : Entity, IFace, ISelectable
	{
		// constructor
		static Face()
		{
			// The face factory is registered only in the server process.
			if (Base.RunningInServer())
				init();
		}

		// called from static constructor, registers the virtual constructor
		private static unsafe void init()
		{
			UniqueBase.virtual_ctor e = new UniqueBase.virtual_ctor(create);
			cdecl.add_object_vtor_in_type_store(OsdmMgr.getInstance().add_object_vctor(e), "Face");
		}

		// called by vector at UniqueBase creation, replaces reflection check for constructor
		static unsafe UniqueBase create(CAPI_UNIQUE_BASE* handle)
		{
			// The generic handle is taken to be a CAPI_FACE. The factory performs no check of its
			// kind.
			return new Face((CAPI_FACE*)handle);
		}

		// constructor called by managed runtime
		private protected unsafe Face(CAPI_FACE* partner) : base((CAPI_ENTITY*)partner)
		{
		}

#pragma warning disable 0108
		// return partner object
		internal unsafe CAPI_FACE* getPartner()
		{
			// This is internal, so code elsewhere in the assembly can get the face's native
			// pointer.
			return (CAPI_FACE*)base.getPartner();
		}
#pragma warning restore 0108

		/// <summary>
		/// The forwarders add no logic and return the objects built by the typed methods as their
		/// interfaces.
		/// </summary>
		[Description("Array of loop interfaces")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual ILoopArray InqILoops()
		{
			return InqLoops();
		}

		[Description("Returns the surface (geometry) referenced by this face.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual ITrimmedSurface InqITrimmedSurface(SurfaceRepresentation representation)
		{
			return InqTrimmedSurface(representation);
		}

		[Description("Returns an interface to the tesselation data of the face.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual ITesselation InqITesselation()
		{
			return InqTesselation();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual IBox3D IBoundingBox
		{
			get
			{
				return BoundingBox;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Description("Interface pointer to the owning shell of the face")]
		public virtual IShell InqIShell()
		{
			return InqShell();
		}

		/// <summary>
		/// This is the type of the native surface under the face, not of the wrapper returned by
		/// InqTrimmedSurface.
		/// </summary>
		[Description("Gets the native type of the underlying surface")]
		public virtual SurfaceType InqNativeSurfaceType()
		{
			unsafe
			{
				SurfaceType value;
				CAPI_RESULT result = Module1.CAPI_InqFaceInqNativeSurfaceType(getPartner(), out value);
				if (result != CAPI_RESULT.CAPI_SUCCESS)
				{
					Module1.RaiseOsdmError(result, "Error in Face.InqNativeSurfaceType");
				}
				GC.KeepAlive(this);
				return value;
			}
		}

		/// <summary>
		/// Answers about the owning shell's type without building a Shell wrapper first.
		/// </summary>
		[Description("Type of the shell this face belongs to.")]
		public virtual ShellType InqShellType()
		{
			unsafe
			{
				ShellType value;
				CAPI_RESULT result = Module1.CAPI_InqFaceInqShellType(getPartner(), out value);
				if (result != CAPI_RESULT.CAPI_SUCCESS)
				{
					Module1.RaiseOsdmError(result, "Error in Face.InqShellType");
				}
				GC.KeepAlive(this);
				return value;
			}
		}

		[Description("Inquire the resolution of the face.")]
		public virtual double Resolution
		{
			get
			{
				unsafe
				{
					double value;
					CAPI_RESULT result = Module1.CAPI_InqFaceResolution(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in Face.get_Resolution");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		/// <summary>
		/// Tells whether the face runs with or against its underlying surface's sense.
		/// </summary>
		[Description("Sense of the face compared to the surface sense")]
		public virtual FaceSurfaceSense SurfaceSense
		{
			get
			{
				unsafe
				{
					FaceSurfaceSense value;
					CAPI_RESULT result = Module1.CAPI_InqFaceSurfaceSense(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in Face.get_SurfaceSense");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		/// <summary>
		/// The shell handle is wrapped by createObject. The as cast returns null if the result is
		/// not a Shell.
		/// </summary>
		public virtual unsafe Shell InqShell()
		{
			IntPtr item;
			CAPI_RESULT result = Module1.CAPI_InqFaceShell(getPartner(), out item);
			if (result != CAPI_RESULT.CAPI_SUCCESS)
			{
				Module1.RaiseOsdmError(result, "Error in Face.InqShell");
			}
			GC.KeepAlive(this);
			return UniqueBase.createObject((CAPI_UNIQUE_BASE*)item) as Shell;
		}

		/// <summary>
		/// Each native handle is wrapped in order, so the LoopArray keeps the native ordering. An
		/// empty native array gives an empty LoopArray, and a face with 2 loops yields a 2-element
		/// array.
		/// </summary>
		public virtual unsafe LoopArray InqLoops()
		{
			IntPtr[] items;
			CAPI_RESULT result = Module1.CAPI_InqFaceLoops(getPartner(), out items);
			if (result != CAPI_RESULT.CAPI_SUCCESS)
			{
				Module1.RaiseOsdmError(result, "Error in Face.InqLoops");
			}
			Loop[] wrapped = new Loop[items.Length];
			for (int i = 0; i < items.Length; i++)
			{
				// An element whose wrapper is not a Loop stays null in the array rather than
				// raising an error.
				wrapped[i] = UniqueBase.createObject((CAPI_UNIQUE_BASE*)items[i]) as Loop;
			}
			GC.KeepAlive(this);
			return new LoopArray(wrapped);
		}

		/// <summary>
		/// A zero handle means no tessellation and returns null. Otherwise a Tesselation is
		/// constructed directly, not through createObject.
		/// </summary>
		public virtual unsafe Tesselation InqTesselation()
		{
			IntPtr item;
			CAPI_RESULT result = Module1.CAPI_InqFaceTesselation(getPartner(), out item);
			if (result != CAPI_RESULT.CAPI_SUCCESS)
			{
				Module1.RaiseOsdmError(result, "Error in Face.InqTesselation");
			}
			// The face's partner pointer is not used after the native call, so KeepAlive can run
			// before the Tesselation is built.
			GC.KeepAlive(this);
			return item == IntPtr.Zero ? null : new Tesselation((CAPI_TESSELATION*)item);
		}


		[Description("Bounding box of the face.")]
		public virtual unsafe Box3D BoundingBox
		{
			get
			{
				IntPtr item;
				CAPI_RESULT result = Module1.CAPI_InqFaceBoundingBox(getPartner(), out item);
				if (result != CAPI_RESULT.CAPI_SUCCESS)
				{
					Module1.RaiseOsdmError(result, "Error in Face.BoundingBox");
				}
				// A zero handle gives null. Otherwise a new Box3D is made around the handle.
				Box3D wrapped = item == IntPtr.Zero ? null : new Box3D((CAPI_BOX3D*)item);
				GC.KeepAlive(this);
				return wrapped;
			}
		}

		/// <summary>
		/// The representation argument goes straight to the native call. A zero handle returns
		/// null, and a wrapper that is not a TrimmedSurface also ends up null through the as cast.
		/// </summary>
		[Description("Returns the surface (geometry) referenced by this face.")]
		public virtual unsafe TrimmedSurface InqTrimmedSurface(SurfaceRepresentation representation)
		{
			IntPtr item;
			CAPI_RESULT result = Module1.CAPI_InqFaceTrimmedSurface(getPartner(), representation, out item);
			if (result != CAPI_RESULT.CAPI_SUCCESS)
			{
				Module1.RaiseOsdmError(result, "Error in Face.InqTrimmedSurface");
			}
			TrimmedSurface wrapped = item == IntPtr.Zero ? null : UniqueBase.createObject((CAPI_UNIQUE_BASE*)item) as TrimmedSurface;
			GC.KeepAlive(this);
			return wrapped;
		}
	}
}
