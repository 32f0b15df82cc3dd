/*
 * Wraps a native workplane component and gives access to its planar profile. When running in the
 * server, the static constructor registers a create delegate with OsdmMgr under "WorkPlane", so
 * createObject can build WorkPlane objects from native pointers. InqPlanarProfile queries the
 * profile pointer through Module1 and wraps it the same way.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

using vc.cppcli.attributes;

using GalbeRel.Internal;


[assembly: CppInlineNamespace("GalbeRel.Internal")] 

namespace GalbeRel.Osdm{
/// <summary> 
/// Owner of the 2D profile geometry.
/// </summary> 
/// 
[Description("Owner of the 2D profile geometry.")]
[ComVisible(true)]
[Guid("EBE28DD2-C0FC-4e97-B952-9A474BD3A9ED")]
[ClassInterface(ClassInterfaceType.AutoDispatch)]
public partial class WorkPlane : Component  
,IWorkPlane
{

	// Static class constructor.


	static WorkPlane ()  { 

		// Registration happens only in the server, so client processes add no constructor for
		// WorkPlane.
		if (Base.RunningInServer()) { 
			init();
		}
	}

	static private void init() { 
		
unsafe {
UniqueBase.virtual_ctor _vfunptr_0;
_vfunptr_0 = new UniqueBase.virtual_ctor(create);

CAPI_UNIQUE_BASE.add_object_vctor(OsdmMgr.getInstance().add_object_vctor(_vfunptr_0), "WorkPlane");
}	
	}

	/// <summary>
	/// Casts the generic native pointer to the workplane type before constructing.
	/// </summary>
	static unsafe private UniqueBase create (CAPI_UNIQUE_BASE* partner)
	{
		return
			new WorkPlane ((CAPI_WORKPLANE*) partner);
	}

	//////////////////////////////////////////////////////////
	// Private members ///////////////////////////////////////
	//////////////////////////////////////////////////////////

	private protected unsafe CAPI_WORKPLANE* getPartner() {
		return (CAPI_WORKPLANE*) base.getPartner();
	}

	//////////////////////////////////////////////////////////
	// Protected members /////////////////////////////////////
	//////////////////////////////////////////////////////////

	// Constructor.
	
	unsafe private protected WorkPlane (CAPI_WORKPLANE* partner) 
		: base((CAPI_COMPONENT*) partner) 
	{ 

		
	}

	/// <summary> 
	/// Interface pointer to the planar profile of a workplane
	/// </summary> 
	/// 
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Description("Interface pointer to the planar profile of a workplane")]
	public virtual IPlanarProfile InqIPlanarProfile() {
		// Interface-typed form of InqPlanarProfile.
		return  
			InqPlanarProfile()  
			;
	} 



	public virtual unsafe PlanarProfile InqPlanarProfile()
	{
		IntPtr item;
		// Module1 returns the profile as a raw native pointer in item.
		CAPI_RESULT result = Module1.CAPI_InqWorkPlanePlanarProfile(getPartner(), out item);
		if (result != CAPI_RESULT.CAPI_SUCCESS)
		{
			Module1.RaiseOsdmError(result, "Error in WorkPlane.InqPlanarProfile");
		}
		GC.KeepAlive(this);
		// createObject picks the managed wrapper registered for the native object, and as yields
		// null if it is not a PlanarProfile.
		return UniqueBase.createObject((CAPI_UNIQUE_BASE*)item) as PlanarProfile;
	}

} 


} 
