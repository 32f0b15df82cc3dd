/*
 * Wraps native face tessellation data: vertex coordinates and normals as managed float arrays, a
 * triangle count, and raw pointers to native float arrays. The managed arrays come from Module1
 * queries with result checking. The pointer and count getters read straight from CAPI_Tesselation,
 * which returns no result code. Disposal at this level runs ReleaseArrays and then the Base
 * disposal.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace GalbeRel.Osdm
{
    [Guid("1A6016A0-77BB-4bd2-B47F-609666C161C7")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [Description ("Object holding face tesselation data.")]
    [ComVisible(true)]
    public class Tesselation : Base, ITesselation
    {
        /// <summary>
        /// The constructor is internal and no creation callback is registered, so only code in this
        /// assembly makes Tesselation objects.
        /// </summary>
        internal unsafe Tesselation (Internal.CAPI_TESSELATION *partner) : base ((Internal.CAPI_BASE *)partner)
        {
            coords = null;
            normals = null;
        }

        [Description("Pointer to C-style array of float values representing triangle vertex coordinates.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual IntPtr TrianglesInproc
        {
            get
            {
                unsafe
                {
                    // The IntPtr points into native memory of this process, and GC.KeepAlive
                    // covers only this getter, so a caller reading through the pointer should keep
                    // the Tesselation reachable meanwhile.
                    IntPtr ret =  new IntPtr(CAPI_Tesselation.CAPI_GetTrianglesInproc (getPartner ()));
                    GC.KeepAlive(this);
                    return ret;
                }
            }
        }
        [Description("Pointer to C-style array of float values representing triangle vertex normals.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual IntPtr NormalsInproc
        {
            get
            {
                unsafe
                {
                    IntPtr ret = new IntPtr(CAPI_Tesselation.CAPI_GetNormalsInproc(getPartner()));
                    GC.KeepAlive(this);
                    return ret;
                }
            }
        }

        public virtual int TriangleCount
        {
            get
            {
                unsafe
                {
                    int ret = CAPI_Tesselation.CAPI_GetTriangleCount (getPartner ());
                    GC.KeepAlive (this);
                    return ret;
                }
            }
        }

        void ReleaseArrays()
        {            
            coords = null; 
            normals = null;
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The try/finally ensures base.Dispose(false) still runs if ReleaseArrays throws, so
            // the base class's disposal is not skipped.
            if (!disposing)
            {
                try
                {
                    ReleaseArrays();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }

        private protected unsafe Internal.CAPI_TESSELATION* getPartner()
        {
            return (Internal.CAPI_TESSELATION*) base.getPartner();
        }

        private float[] coords;
        private float[] normals;

        [Description("Array of float values representing triangle vertex normals.")]
        public virtual float[] Normals
        {
            get
            {
                unsafe
                {
                    float[] value;
                    // Unlike NormalsInproc, this yields a managed array, which stays usable after
                    // the Tesselation itself is gone; each read is a new native query.
                    GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqTesselationNormals(getPartner(), out value);
                    if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                    {
                        Module1.RaiseOsdmError(result, "Error in Tesselation.get_Normals");
                    }
                    GC.KeepAlive(this);
                    return value;
                }
            }
        }

        [Description("Array of float values representing triangle vertex coordinates.")]
        public virtual float[] Triangles
        {
            get
            {
                unsafe
                {
                    float[] value;
                    // Managed counterpart of TrianglesInproc, fetched with the same result check
                    // as Normals.
                    GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqTesselationTriangles(getPartner(), out value);
                    if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
                    {
                        Module1.RaiseOsdmError(result, "Error in Tesselation.get_Triangles");
                    }
                    GC.KeepAlive(this);
                    return value;
                }
            }
        }
    }
}
