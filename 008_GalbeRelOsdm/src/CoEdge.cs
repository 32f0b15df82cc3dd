using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using GalbeRel.Internal;

namespace GalbeRel.Osdm
{
	[ClassInterface(ClassInterfaceType.AutoDispatch)]
	[Guid("CF2FEFDC-3C4B-49d5-A8B6-9FB5EF92B84E")]
	[Description("Base object for a CoEdge.")]
	[ComVisible(true)]
	public partial class CoEdge : Entity, ICoEdge
	{
		// constructor
		static CoEdge()
		{
			// The factory is registered once, and only in the server. CoEdge2D registers
			// separately for its own handles.
			if (Base.RunningInServer())
				init();
		}

		// called from static constructor, registers the virtual constructor
		private static unsafe void init()
		{
			// Registers create so coedge handles become CoEdge wrappers.
			UniqueBase.virtual_ctor e = new UniqueBase.virtual_ctor(create);
			cdecl.add_object_vtor_in_type_store(OsdmMgr.getInstance().add_object_vctor(e), "CoEdge");
		}

		// called by vector at UniqueBase creation, replaces reflection check for constructor
		static unsafe UniqueBase create(CAPI_UNIQUE_BASE* handle)
		{
			// Assumes a coedge handle.
			return new CoEdge((CAPI_COEDGE*)handle);
		}

		// constructor called by managed runtime
		private protected unsafe CoEdge(CAPI_COEDGE* partner) : base((CAPI_ENTITY*)partner)
		{
		}

#pragma warning disable 0108
		// return partner object
		private protected unsafe CAPI_COEDGE* getPartner()
		{
			// Hides the inherited getPartner on purpose, so warning 0108 is silenced. CoEdge2D
			// hides this one again in the same way.
			return (CAPI_COEDGE*)base.getPartner();
		}
#pragma warning restore 0108

    /// <summary>
    /// Same object as InqEdge, typed as IEdge for COM.
    /// </summary>
    [Description("Interface pointer to an edge of a coedge")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public virtual IEdge InqIEdge()
	 {
       return InqEdge();
    }
    
    /// <summary>
    /// Returns the edge for a referenced coedge.
    /// </summary>
    /// <returns>
    /// Returns the referenced edge.
    /// </returns>
    [Description("Edge for the coedge")]
    public Edge InqEdge()
    {
       
        // A pointer block is needed because the partner pointer and handle cast are unmanaged.
        unsafe {
           // The native call returns a raw pointer that createObject wraps. 'as' yields null if
           // the wrapper built is not an Edge.
           Edge result; result = UniqueBase.createObject((CAPI_UNIQUE_BASE*)Capi.CoEdgeInqEdge(getPartner())) as Edge;
           // Keeps this wrapper reachable until the native call has returned. Otherwise it could
           // be collected while its partner pointer is still in use.
           GC.KeepAlive(this);
           return result;
        }
       
    }

		/// <summary>
		/// Gets an interface to the loop owning this coedge.
		/// </summary>
		/// <returns>
		/// The loop owning this coedge
		/// </returns>
		[Description("Interface pointer to the owning loop of the coedge.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual ILoop InqILoop()
		{
			// Same object as InqLoop, typed for COM.
			return InqLoop();
		}

	/// <summary>
	/// Gets an interface to the coedge in the loop following this coedge.
	/// </summary>
	/// <returns>
	/// The next coedge in the loop following this coedge.
	/// </returns>
		[Description("Interface pointer to the next coedge in the loop.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual ICoEdge InqINextCoEdge()
		{
			// Interface-typed forwarder to InqNextCoEdge.
			return InqNextCoEdge();
		}

	/// <summary>
	/// Gets an interface to the coedge in the loop preceeding this coedge.
	/// </summary>
	/// <returns>
	/// The next coedge in the loop preceeding this coedge.
	/// </returns>
		[Description("Interface pointer to the previous coedge in the loop.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual ICoEdge InqIPreviousCoEdge()
		{
			// Interface-typed forwarder to InqPreviousCoEdge.
			return InqPreviousCoEdge();
		}

	/// <summary>
	/// Gets an interface to the coedge in the partner ring of this coedge.
	/// </summary>
	/// <returns>
	/// The next coedge in the partner ring.  If there is no partner coedge found
	/// a nil interface is returned.
	/// </returns>
		[Description("Interface pointer to the coedge in the partner coedge ring.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual ICoEdge InqIPartnerCoEdge()
		{
			// Returns whatever InqPartnerCoEdge gives, including its result when there is no
			// partner.
			return InqPartnerCoEdge();
		}


		[Description("sense of a coedge with respect to the underlying edge")]
		public virtual CoEdgeSense EdgeSense
		{
			get
			{
				unsafe
				{
					CoEdgeSense value;
					CAPI_RESULT result = Module1.CAPI_InqCoEdgeEdgeSense(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in CoEdge.get_EdgeSense");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		public virtual unsafe CoEdge InqNextCoEdge()
		{
			IntPtr item;
			CAPI_RESULT result = Module1.CAPI_InqCoEdgeNextCoEdge(getPartner(), out item);
			if (result != CAPI_RESULT.CAPI_SUCCESS)
			{
				Module1.RaiseOsdmError(result, "Error in CoEdge.InqNextCoEdge");
			}
			GC.KeepAlive(this);
			return UniqueBase.createObject((CAPI_UNIQUE_BASE*)item) as CoEdge;
		}

		public virtual unsafe CoEdge InqPreviousCoEdge()
		{
			IntPtr item;
			CAPI_RESULT result = Module1.CAPI_InqCoEdgePreviousCoEdge(getPartner(), out item);
			if (result != CAPI_RESULT.CAPI_SUCCESS)
			{
				Module1.RaiseOsdmError(result, "Error in CoEdge.InqPreviousCoEdge");
			}
			GC.KeepAlive(this);
			return UniqueBase.createObject((CAPI_UNIQUE_BASE*)item) as CoEdge;
		}

		public virtual unsafe CoEdge InqPartnerCoEdge()
		{
			IntPtr item;
			CAPI_RESULT result = Module1.CAPI_InqCoEdgePartnerCoEdge(getPartner(), out item);
			if (result != CAPI_RESULT.CAPI_SUCCESS)
			{
				Module1.RaiseOsdmError(result, "Error in CoEdge.InqPartnerCoEdge");
			}
			GC.KeepAlive(this);
			return UniqueBase.createObject((CAPI_UNIQUE_BASE*)item) as CoEdge;
		}

		public virtual unsafe Loop InqLoop()
		{
			IntPtr item;
			CAPI_RESULT result = Module1.CAPI_InqCoEdgeLoop(getPartner(), out item);
			if (result != CAPI_RESULT.CAPI_SUCCESS)
			{
				Module1.RaiseOsdmError(result, "Error in CoEdge.InqLoop");
			}
			GC.KeepAlive(this);
			return UniqueBase.createObject((CAPI_UNIQUE_BASE*)item) as Loop;
		}

	}
}
