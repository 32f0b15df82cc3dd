using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using GalbeRel.Internal;

namespace GalbeRel.Osdm
{
  /// <summary>
  /// Subclass of CoEdge for 2D coedges. It has its own Guid and factory, so its handles produce
  /// this type rather than the base CoEdge.
  /// </summary>
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  [Guid("44F8F8C2-E92D-4ad8-AEDC-3C1C2E1DF4CE")]
  [ComVisible(true)]
  [Description("Base object for a 2D CoEdge.")]
  public class CoEdge2D : CoEdge, ICoEdge2D
  {
		// constructor
		static CoEdge2D()
		{
			// Initializing this type also initializes CoEdge's static constructor. Each adds its
			// own factory, and only in the server.
			if (Base.RunningInServer())
				init();
		}

		// called from static constructor, registers the virtual constructor
		private static unsafe void init()
		{
			// Registers create for 2D coedge handles.
			UniqueBase.virtual_ctor e = new UniqueBase.virtual_ctor(create);
			cdecl.add_object_vtor_in_type_store(OsdmMgr.getInstance().add_object_vctor(e), "CoEdge2D");
		}

		// called by vector at UniqueBase creation, replaces reflection check for constructor
		static unsafe UniqueBase create(CAPI_UNIQUE_BASE* handle)
		{
			// Assumes a 2D coedge handle. The result is also a CoEdge, so 'as Edge' style casts
			// elsewhere see its base type.
			return new CoEdge2D((CAPI_COEDGE_2D*)handle);
		}

		// constructor called by managed runtime
		private protected unsafe CoEdge2D(CAPI_COEDGE_2D* partner) : base((CAPI_COEDGE*)partner)
		{
		}

#pragma warning disable 0108
		// return partner object
		private protected unsafe CAPI_COEDGE_2D* getPartner()
		{
			// Hides CoEdge's getPartner again, narrowing the same pointer to the 2D type.
			return (CAPI_COEDGE_2D*)base.getPartner();
		}
#pragma warning restore 0108

  }
}
