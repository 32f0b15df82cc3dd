/*
 * Managed wrapper for a native 2D vertex that adds no members beyond its base. When running in the
 * server, its static constructor registers a create delegate with OsdmMgr under "Vertex2D", so
 * createObject can build Vertex2D objects from native pointers.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

using vc.cppcli.attributes;

using GalbeRel.Internal;


[assembly: CppInlineNamespace("GalbeRel.Internal")] 

namespace GalbeRel.Osdm{
/// <summary> 
/// Base object for a vertex.
/// </summary> 
/// 
[Description("Base object for a vertex.")]
[ComVisible(true)]
[Guid("3A86A129-F643-4696-A465-5902E1F89642")]
[ClassInterface(ClassInterfaceType.AutoDispatch)]
public class Vertex2D : Vertex  
,IVertex2D, ISelectable
{

	// Static class constructor.


	static Vertex2D ()  { 

		// Registration happens only in the server; elsewhere no constructor is added for this
		// type.
		if (Base.RunningInServer()) { 
			init();
		}
	}

	static private void init() { 
		
unsafe {
UniqueBase.virtual_ctor _vfunptr_0;
_vfunptr_0 = new UniqueBase.virtual_ctor(create);

CAPI_UNIQUE_BASE.add_object_vctor(OsdmMgr.getInstance().add_object_vctor(_vfunptr_0), "Vertex2D");
}	
	}

	/// <summary>
	/// Casts the generic native pointer to the 2D vertex type before constructing.
	/// </summary>
	static unsafe private UniqueBase create (CAPI_UNIQUE_BASE* partner)
	{
		return
			new Vertex2D ((CAPI_VERTEX_2D*) partner);
	}

	//////////////////////////////////////////////////////////
	// Private members ///////////////////////////////////////
	//////////////////////////////////////////////////////////

	private protected unsafe CAPI_VERTEX_2D* getPartner() {
		return (CAPI_VERTEX_2D*) base.getPartner();
	}

	//////////////////////////////////////////////////////////
	// Protected members /////////////////////////////////////
	//////////////////////////////////////////////////////////

	// Constructor.
	
	unsafe private protected Vertex2D (CAPI_VERTEX_2D* partner) 
		: base((CAPI_VERTEX*) partner) 
	{ 

		
	}


} 


} 
