using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using GalbeRel.Internal;

namespace GalbeRel.Osdm
{
	[ClassInterface(ClassInterfaceType.AutoDispatch)]
	[Guid("C60CCD1B-F957-4850-8E4A-99A2B4685236")]
	[ComVisible(true)]
	[Description("Base object for a part body")]
	public partial class Body : Entity, IBody
	{
		// constructor
		static Body()
		{
			// The static constructor runs once per type. The factory is added only when running in
			// the server.
			if (Base.RunningInServer())
				init();
		}

		// called from static constructor, registers the virtual constructor
		private static unsafe void init()
		{
			// Registers create with the manager so native body handles come back as Body objects.
			UniqueBase.virtual_ctor e = new UniqueBase.virtual_ctor(create);
			cdecl.add_object_vtor_in_type_store(OsdmMgr.getInstance().add_object_vctor(e), "Body");
		}

		// called by vector at UniqueBase creation, replaces reflection check for constructor
		static unsafe UniqueBase create(CAPI_UNIQUE_BASE* handle)
		{
			// Reinterprets the handle as a body. The manager is responsible for calling this only
			// with body handles.
			return new Body((CAPI_BODY*)handle);
		}
		
		// constructor called by managed runtime
		private protected unsafe Body(CAPI_BODY* partner) : base((CAPI_ENTITY*)partner)
		{
		}

#pragma warning disable 0108
		// return partner object
		private protected unsafe CAPI_BODY* getPartner()
		{
			// Returns the Entity partner pointer typed as a body. Warning 0108 is silenced because
			// this hides the inherited method on purpose.
			return (CAPI_BODY*)base.getPartner();
		}
#pragma warning restore 0108

		/// <summary>
		/// Gets an interface to the faces owned by this body.
		/// </summary>
		/// <returns>
		/// Array of faces that are owned by this body.
		/// </returns>
		[Description("Array of face interfaces")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual IFaceArray InqIFaces()
		{
			// Interface-typed wrapper for COM clients. It returns the same array as InqFaces,
			// upcast to IFaceArray.
			return InqFaces();
		}

	/// <summary>
	/// Gets an interface to the shells owned by this body.
	/// </summary>
	/// <returns>
	/// Array of shells that are owned by this body.
	/// </returns>
		[Description("Array of shell interfaces.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual IShellArray InqIShells()
		{
			// COM-facing twin of InqShells. It is hidden from the editor so managed callers use
			// the typed method.
			return InqShells();
		}

	/// <summary>
	/// Gets an interface to the wires owned by this body.
	/// </summary>
	/// <returns>
	/// Array of wires that are owned by this body.
	/// </returns>
		[Description("Array of wire interfaces.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual IWireArray InqIWires()
		{
				// COM-facing twin of InqWires. It only changes the static return type.
				return InqWires();
		}

		[Description("Inquire the resolution of the body.")]
		public virtual double Resolution
		{
			get
			{
				unsafe
				{
					double value;
					CAPI_RESULT result = Module1.CAPI_InqBodyResolution(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in Body.get_Resolution");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		[Description("Gets the type of the body")]
		public virtual BodyType Type
		{
			get
			{
				unsafe
				{
					BodyType value;
					CAPI_RESULT result = Module1.CAPI_InqBodyType(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in Body.get_Type");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		[Description("Mass Properties as double[12]= {CenterOfMassX, CenterOfMassY, CenterofMassZ, Volume, Area, Mass, MomXX, MomYY, MomZZ, MomXY, MomZX, MomYZ}")]
		public virtual unsafe double[] InqMassProperties(double partDensity, double tol_percent)
		{
			double[] properties;
			CAPI_RESULT result = Module1.CAPI_BodyMassProperties(getPartner(), partDensity, tol_percent, out properties);
			if (result != CAPI_RESULT.CAPI_SUCCESS)
			{
				Module1.RaiseOsdmError(result, "Error in Body.InqMassProperties");
			}
			GC.KeepAlive(this);
			return properties;
		}

		[Description("Volume of the body calculated with a given tolerance (0-100)")]
		public virtual double InqVolume(double tol_percent)
		{
			// The volume is index 3 of the mass properties, which do not depend on the density.
			return InqMassProperties(1.0, tol_percent)[3];
		}


		public virtual unsafe FaceArray InqFaces()
		{
			IntPtr[] items;
			CAPI_RESULT result = Module1.CAPI_InqBodyFaces(getPartner(), out items);
			if (result != CAPI_RESULT.CAPI_SUCCESS)
			{
				Module1.RaiseOsdmError(result, "Error in Body.InqFaces");
			}
			Face[] wrapped = new Face[items.Length];
			for (int i = 0; i < items.Length; i++)
			{
				wrapped[i] = UniqueBase.createObject((CAPI_UNIQUE_BASE*)items[i]) as Face;
			}
			GC.KeepAlive(this);
			return new FaceArray(wrapped);
		}

		public virtual unsafe ShellArray InqShells()
		{
			IntPtr[] items;
			CAPI_RESULT result = Module1.CAPI_InqBodyShells(getPartner(), out items);
			if (result != CAPI_RESULT.CAPI_SUCCESS)
			{
				Module1.RaiseOsdmError(result, "Error in Body.InqShells");
			}
			Shell[] wrapped = new Shell[items.Length];
			for (int i = 0; i < items.Length; i++)
			{
				wrapped[i] = UniqueBase.createObject((CAPI_UNIQUE_BASE*)items[i]) as Shell;
			}
			GC.KeepAlive(this);
			return new ShellArray(wrapped);
		}

		public virtual unsafe WireArray InqWires()
		{
			IntPtr[] items;
			CAPI_RESULT result = Module1.CAPI_InqBodyWires(getPartner(), out items);
			if (result != CAPI_RESULT.CAPI_SUCCESS)
			{
				Module1.RaiseOsdmError(result, "Error in Body.InqWires");
			}
			Wire[] wrapped = new Wire[items.Length];
			for (int i = 0; i < items.Length; i++)
			{
				wrapped[i] = UniqueBase.createObject((CAPI_UNIQUE_BASE*)items[i]) as Wire;
			}
			GC.KeepAlive(this);
			return new WireArray(wrapped);
		}

	}
}
