using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

using vc.cppcli.attributes;

using GalbeRel.Internal;


[assembly: CppInlineNamespace("GalbeRel.Internal")] 

namespace GalbeRel.Osdm{
/// <summary> 
/// Object for torodial surfaces.
/// </summary> 
/// 
[Description("Object for torodial surfaces.")]
[ComVisible(true)]
[Guid("D7433B1A-45F2-476e-A942-1E075B539B49")]
[ClassInterface(ClassInterfaceType.AutoDispatch)]
public class Torus : Surface  
,ITorus
{

	// Static class constructor.


	static Torus ()  { 

		if (Base.RunningInServer()) { 
			init();
		}
	}

	static private void init() { 
		
unsafe {
UniqueBase.virtual_ctor _vfunptr_0;
_vfunptr_0 = new UniqueBase.virtual_ctor(create);

CAPI_UNIQUE_BASE.add_object_vctor(OsdmMgr.getInstance().add_object_vctor(_vfunptr_0));
}	
	}

	static unsafe private UniqueBase create (CAPI_UNIQUE_BASE* partner)
	{
		return
			new Torus ((CAPI_TORUS*) partner);
	}

	//////////////////////////////////////////////////////////
	// Private members ///////////////////////////////////////
	//////////////////////////////////////////////////////////

	private protected unsafe CAPI_TORUS* getPartner() {
		return (CAPI_TORUS*) base.getPartner();
	}

	//////////////////////////////////////////////////////////
	// Protected members /////////////////////////////////////
	//////////////////////////////////////////////////////////

	// Constructor.
	
	unsafe private protected Torus (CAPI_TORUS* partner) 
		: base((CAPI_SURFACE*) partner) 
	{ 

		
	}


} 


} 
