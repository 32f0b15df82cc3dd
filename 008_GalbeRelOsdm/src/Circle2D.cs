using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using GalbeRel.Internal;

namespace GalbeRel.Osdm
{
	/// <summary>
	/// Object for circle.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDispatch)]
	[Description("Object for circles.")]
	[Guid("70DF9767-7BEA-435a-9242-4DA581F858C6")]
	[ComVisible(true)]
	public class Circle2D : Curve2D, ICircle2D
	{
		// constructor
		static Circle2D()
		{
			// The static constructor registers the 2D circle factory once, and only in the server.
			if (Base.RunningInServer())
				init();
		}
		
		// called from static constructor, registers the virtual constructor
		private static unsafe void init()
		{
			// Registers create with the manager in place of a reflection lookup of the
			// constructor.
			UniqueBase.virtual_ctor e = new UniqueBase.virtual_ctor(create);
			OsdmMgr.getInstance().add_object_vctor(e);
		}
		
		// called by vector at UniqueBase creation, replaces reflection check for constructor
		static unsafe UniqueBase create(CAPI_UNIQUE_BASE* handle)
		{
			// Assumes a 2D circle handle. The manager must route only that kind here.
			return new Circle2D((CAPI_CIRCLE_2D*)handle);
		}
		
		// constructor called by managed runtime
		private protected unsafe Circle2D(CAPI_CIRCLE_2D* partner) : base((CAPI_CURVE_2D*)partner)
		{
		}

#pragma warning disable 0108
		// return partner object
		private protected unsafe CAPI_CIRCLE_2D* getPartner()
		{
			// Goes through Entity so Curve2D's hiding getPartner is bypassed, then casts to the 2D
			// circle type.
			return (CAPI_CIRCLE_2D*)((Entity)this).getPartner();
		}
#pragma warning restore 0108
	}
}
