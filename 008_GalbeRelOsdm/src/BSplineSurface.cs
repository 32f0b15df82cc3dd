using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using GalbeRel.Internal;

namespace GalbeRel.Osdm
{
	/// <summary>
	/// COM wrapper for native B-spline surfaces. It derives from Surface and registers its own
	/// factory when running in the server.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDispatch)]
	[Description("Object for BSpline surfaces.")]
	[ComVisible(true)]
	[Guid("647C7F08-8A9E-41f8-B176-3CC89385FBA8")]
	public class BSplineSurface : Surface, IBSplineSurface
	{
		// constructor
		static BSplineSurface()
		{
			// Registration happens once, and only in the server. Until the type is first touched,
			// the manager has no factory for B-spline surface handles.
			if (Base.RunningInServer())
				init();
		}

		// called from static constructor, registers the virtual constructor
		private static unsafe void init()
		{
			// The delegate replaces a reflection lookup of the constructor.
			UniqueBase.virtual_ctor e = new UniqueBase.virtual_ctor(create);
			OsdmMgr.getInstance().add_object_vctor(e);
		}

		// called by vector at UniqueBase creation, replaces reflection check for constructor
		static unsafe UniqueBase create(CAPI_UNIQUE_BASE* handle)
		{
			// Assumes the handle is a B-spline surface. The manager has to choose this factory
			// only for that kind.
			return new BSplineSurface((CAPI_BSPLINE_SF*)handle);
		}

		// constructor called by managed runtime
		private protected unsafe BSplineSurface(CAPI_BSPLINE_SF* partner) : base((CAPI_SURFACE*)partner)
		{
		}

#pragma warning disable 0108
		// return partner object
		private protected unsafe CAPI_BSPLINE_SF* getPartner()
		{
			// Goes through Entity explicitly so Surface's hiding getPartner is bypassed. The
			// result is the same pointer, cast to the B-spline type.
			return (CAPI_BSPLINE_SF*)((Entity)this).getPartner();
		}
#pragma warning restore 0108
	}
}
