/*
 * Wraps a native viewport that native code can create on demand through a callback, which the
 * static constructor registers when running in the server. The wrapper answers its name, item
 * visibility by path and its camera. It copies native data into managed values and calls
 * GC.KeepAlive(this) after each native call.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

using GalbeRel.Internal;

namespace GalbeRel.Osdm
{
    /// <summary>
    /// Viewport
    /// </summary>
    [Guid("C194F563-3EDF-41c7-8D01-E9E60F9448A7")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [Description ("Base object for viewport structure.")]
    [ComVisible(true)]
    public partial class Viewport : UniqueBase, IViewport
    {
        static Viewport()
        {
            if (Base.RunningInServer())
                init();
        }

        private static unsafe void init()
        {
            UniqueBase.virtual_ctor ap_init_method = new UniqueBase.virtual_ctor(create);
            CAPI_Viewport.CAPI_SetGalbeRelDotNetInteropFlagAndCreationCallbackForViewport(OsdmMgr.getInstance().add_object_vctor(ap_init_method));
        }

        private protected unsafe Viewport (CAPI_VIEWPORT *partner) : base ((CAPI_UNIQUE_BASE *)partner)
        {

        }

        internal unsafe CAPI_VIEWPORT *getPartner()
        {
            return (CAPI_VIEWPORT *) base.getPartner();            
        }

        [Description ("Viewport name")]
        public virtual string Name
        {
            get
            {
                unsafe 
                {                    
                    char *name = CAPI_Viewport.CAPI_GetName (this.getPartner());
                    String ret = new String (name);                    
                    // The name buffer is released by this caller with Module1.free, so the copy
                    // into the managed string has to happen before it is freed.
                    Module1.free(name);

                    GC.KeepAlive(this);
                    return ret;
                }
            }
        }

        [Description ("viewport camera's interface")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual ICamera InqICamera ()
        {
            // Interface-typed adapter returning InqCamera's result, including null.
            return InqCamera();
        }

        private static unsafe UniqueBase create(CAPI_UNIQUE_BASE* arg_ptr)
        {
            // Reached through the registered callback; the pointer arrives as CAPI_UNIQUE_BASE and
            // is reinterpreted as a viewport.
            return new Viewport((CAPI_VIEWPORT*)arg_ptr);
        }

        [Description("Inquire if the component is visible in a viewport")]
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool isItemVisible(string path)
        {
            unsafe
            {
                bool visible;
                CAPI_RESULT ret = CAPI_Viewport.CAPI_IsItemVisible(this.getPartner(), path, out visible);
                if (ret != CAPI_RESULT.CAPI_SUCCESS)
                    Module1.RaiseOsdmError(ret, "Error in Viewport.isItemVisible");

                GC.KeepAlive(this);
                return visible;
            }
        }

        public virtual unsafe Camera InqCamera()
        {
            IntPtr item;
            CAPI_RESULT result = Module1.CAPI_InqViewportCamera(getPartner(), out item);
            if (result != CAPI_RESULT.CAPI_SUCCESS)
            {
                Module1.RaiseOsdmError(result, "Error in Viewport.InqCamera");
            }
            GC.KeepAlive(this);
            // A zero pointer yields null; otherwise each call builds a new Camera wrapper, so two
            // calls return different objects even for the same pointer.
            return item == IntPtr.Zero ? null : new Camera((CAPI_CAMERA*)item);
        }

    }
}
