/*
 * Wraps the native assembly object in a managed class that the native side can construct itself.
 * When Base.RunningInServer() is true, the static constructor runs init once, before the type is
 * first used. init wraps create in a virtual_ctor delegate, stores it through
 * OsdmMgr.add_object_vctor and passes the returned value to the native setter. Later native
 * requests then reach create with a partner pointer.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

using GalbeRel.Internal;

namespace GalbeRel.Osdm
{
	/// <summary>
	/// Osdm Base class for Assembly
	/// </summary>
	[Guid("AA1F3DD4-AB64-4374-8FCE-4B993BE3567D")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [Description ("A component grouping a number of subcomponents.")]
    [ComVisible(true)]
    public class Assembly : Component, IAssembly
    {
        static Assembly()
        {
            if (Base.RunningInServer())
                init();
        }

        private static unsafe void init()
        {
             UniqueBase.virtual_ctor ap_init_method = new UniqueBase.virtual_ctor(create);
             CAPI_Assembly.CAPI_SetGalbeRelDotNetInteropFlagAndCreationCallbackForAssembly(OsdmMgr.getInstance().add_object_vctor(ap_init_method));
        }

        private static unsafe UniqueBase create(CAPI_UNIQUE_BASE* arg_ptr)
        {
            return new Assembly((CAPI_ASSEMBLY *) arg_ptr);
        }

        private protected unsafe Assembly (CAPI_ASSEMBLY *partner) : base ((CAPI_COMPONENT *)partner)
        {
        }

        /// <summary>
        /// Hides the base getPartner and reinterprets the stored pointer as CAPI_ASSEMBLY, so code
        /// in this class sees the assembly type.
        /// </summary>
        private protected unsafe CAPI_ASSEMBLY *getPartner()
        {
            return (CAPI_ASSEMBLY *) base.getPartner();
        }
    }
}
