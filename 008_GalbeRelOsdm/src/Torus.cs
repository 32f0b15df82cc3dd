/*
 * Wraps a native torus surface so its geometry can be read from managed code. When running in the
 * server, the static constructor registers a create delegate with OsdmMgr under the name "Torus".
 * createObject can then turn native torus pointers into Torus objects. Each property calls one
 * Module1 query on the partner, reports a non-success result with the property name, and returns
 * the filled value.
 */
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

		// Registration happens only in the server, so client processes add no constructor for
		// Torus.
		if (Base.RunningInServer()) { 
			init();
		}
	}

	static private void init() { 
		
unsafe {
UniqueBase.virtual_ctor _vfunptr_0;
_vfunptr_0 = new UniqueBase.virtual_ctor(create);

CAPI_UNIQUE_BASE.add_object_vctor(OsdmMgr.getInstance().add_object_vctor(_vfunptr_0), "Torus");
}	
	}

	/// <summary>
	/// The factory stored by init; it casts the generic native pointer to the torus type before
	/// constructing.
	/// </summary>
	static unsafe private UniqueBase create (CAPI_UNIQUE_BASE* partner)
	{
		return
			new Torus ((CAPI_TORUS*) partner);
	}

	//////////////////////////////////////////////////////////
	// Private members ///////////////////////////////////////
	//////////////////////////////////////////////////////////

	private protected unsafe CAPI_TORUS* getPartner() {
		// Narrows the base partner pointer to the torus type that the Module1 torus queries take.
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



	[Description("Axis as double[3] = {axis.x, axis.y, axis.z}")]
	public virtual double[] Axis
	{
		get
		{
			unsafe
			{
				double[] value;
				CAPI_RESULT result = Module1.CAPI_InqTorusAxis(getPartner(), out value);
				if (result != CAPI_RESULT.CAPI_SUCCESS)
				{
					Module1.RaiseOsdmError(result, "Error in Torus.get_Axis");
				}
				// Keeps this wrapper, and so its partner, alive until the native query has
				// returned.
				GC.KeepAlive(this);
				return value;
			}
		}
	}

	[Description("Center as double[3] = {cen.x, cen.y, cen.z}")]
	public virtual double[] Center
	{
		get
		{
			unsafe
			{
				double[] value;
				CAPI_RESULT result = Module1.CAPI_InqTorusCenter(getPartner(), out value);
				if (result != CAPI_RESULT.CAPI_SUCCESS)
				{
					Module1.RaiseOsdmError(result, "Error in Torus.get_Center");
				}
				GC.KeepAlive(this);
				return value;
			}
		}
	}

	[Description("Major radius")]
	public virtual double MajorRadius
	{
		get
		{
			unsafe
			{
				double value;
				CAPI_RESULT result = Module1.CAPI_InqTorusMajorRadius(getPartner(), out value);
				if (result != CAPI_RESULT.CAPI_SUCCESS)
				{
					Module1.RaiseOsdmError(result, "Error in Torus.get_MajorRadius");
				}
				GC.KeepAlive(this);
				return value;
			}
		}
	}

	[Description("Minor radius")]
	public virtual double MinorRadius
	{
		get
		{
			unsafe
			{
				double value;
				CAPI_RESULT result = Module1.CAPI_InqTorusMinorRadius(getPartner(), out value);
				if (result != CAPI_RESULT.CAPI_SUCCESS)
				{
					Module1.RaiseOsdmError(result, "Error in Torus.get_MinorRadius");
				}
				GC.KeepAlive(this);
				return value;
			}
		}
	}

	/// <summary>
	/// Combines the other four properties in one call; for example, index 6 holds the major radius
	/// and index 7 the minor radius.
	/// </summary>
	[Description("Parameters as double[8] = {cen.x, cen.y, cen.z, axis.x, axis.y, axis.z, maj_rad, min_rad}")]
	public virtual double[] Params
	{
		get
		{
			unsafe
			{
				double[] value;
				CAPI_RESULT result = Module1.CAPI_InqTorusParams(getPartner(), out value);
				if (result != CAPI_RESULT.CAPI_SUCCESS)
				{
					Module1.RaiseOsdmError(result, "Error in Torus.get_Params");
				}
				GC.KeepAlive(this);
				return value;
			}
		}
	}
} 


} 
