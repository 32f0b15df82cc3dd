using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using GalbeRel.Internal;

namespace GalbeRel.Osdm
{
	/// <summary>
	/// COM-visible wrapper for a native 2D B-spline curve. Script clients late-bind through the
	/// auto-dispatch interface, and the Guid fixes its COM identity.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDispatch)]
	[Guid("AABC8781-3785-4a56-AAF4-A3FECDB0D60B")]
	[Description("Object for BSpline curves.")]
	[ComVisible(true)]
	public class BSplineCurve2D : Curve2D, IBSplineCurve2D
	{
		// constructor
		static BSplineCurve2D()
		{
			// A static constructor runs once, on first use of the type. The factory is therefore
			// registered only inside the server, and only after something touches this class.
			if (Base.RunningInServer())
				init();
		}

		// called from static constructor, registers the virtual constructor
		private static unsafe void init()
		{
			// Creates a delegate for create so the manager can build this wrapper from a raw
			// handle without reflection.
			UniqueBase.virtual_ctor e = new UniqueBase.virtual_ctor(create);
			OsdmMgr.getInstance().add_object_vctor(e);
		}

		// called by vector at UniqueBase creation, replaces reflection check for constructor
		static unsafe UniqueBase create(CAPI_UNIQUE_BASE* handle)
		{
			// The handle is reinterpreted as the B-spline type, so the manager must only route
			// handles of that kind here.
			return new BSplineCurve2D((CAPI_BSPLINE_CV_2D*)handle);
		}

		// constructor called by managed runtime
		private protected unsafe BSplineCurve2D(CAPI_BSPLINE_CV_2D* partner) : base((CAPI_CURVE_2D*)partner)
		{
		}

#pragma warning disable 0108
		// return partner object
		private protected unsafe CAPI_BSPLINE_CV_2D* getPartner()
		{
			// Casts to Entity first so Entity's getPartner is called rather than any same-named
			// member that hides it in a class in between. Warning 0108 is silenced because this
			// method hides the inherited one on purpose.
			return (CAPI_BSPLINE_CV_2D*)((Entity)this).getPartner();
		}
#pragma warning restore 0108
	}
}
