/*
 * Holds process-wide interop state: a lazily created single instance that hands out integer
 * handles for managed objects, plus two static conversion callbacks registered with Module1.
 * add_object_vctor stores an object in a list and returns its position plus one as a pointer, and
 * get_object_vctor reverses that. One callback lets native code turn an entity pointer into its
 * managed wrapper. The other turns a managed entity back into its pointer.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using GalbeRel.Internal;

namespace GalbeRel.Osdm
{
	[ComVisible(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class OsdmMgr
	{
		static OsdmMgr instance;

        private static System.Collections.ArrayList ObjectVctorArr;

		/// <summary>
		/// The list is static but is created here, once, when getInstance first builds the
		/// instance.
		/// </summary>
		private OsdmMgr()
		{
            ObjectVctorArr = new System.Collections.ArrayList(50);
		}

		internal static OsdmMgr getInstance()
		{
			if (instance != null)
				return instance;
			instance = new OsdmMgr();
			return instance;
		}

        internal unsafe void* add_object_vctor(object vctor)
        {
            Int32 ind = ObjectVctorArr.Count;
            ObjectVctorArr.Add(vctor);
            // Adding one keeps every handle non-null: the first object, stored at index 0, gets
            // handle 1.
            return (void*)(ind + 1);
        }

        internal unsafe object get_object_vctor(void* vctor_ind)
        {
            // Reverses the offset, so handle 3 maps back to index 2; nothing in this class removes
            // entries, so a handle stays valid while the list exists.
            Int32 ind = ((int)vctor_ind) - 1;
            return ObjectVctorArr[ind];
        }

        internal static unsafe void initialize_Delegates()
        {
            convertCAPItoCOMDelegate    convertCAPItoCOM_delegate = new convertCAPItoCOMDelegate(convertCAPItoCOM);
            // Each delegate is held in a GCHandle so it cannot be collected while native code
            // keeps its function pointer.
            convertCAPItoCOMreference = GCHandle.Alloc(convertCAPItoCOM_delegate);
            Module1.subscribeCAPItoCOM(convertCAPItoCOM_delegate);

            convertCOMtoCAPIDelegate    convertCOMtoCAPI_delegate = new convertCOMtoCAPIDelegate(convertCOMtoCAPI);
            convertCOMtoCAPIreference = GCHandle.Alloc(convertCOMtoCAPI_delegate);
            Module1.subscribeCOMtoCAPI(convertCOMtoCAPI_delegate);
        }


        private static GCHandle convertCAPItoCOMreference                     = new GCHandle();
        internal unsafe delegate IEntity convertCAPItoCOMDelegate([In] CAPI_ENTITY *capi_ent);
        [return: MarshalAs(UnmanagedType.IDispatch)]
        internal static unsafe IEntity convertCAPItoCOM([In] CAPI_ENTITY *capi_ent)
        {

            if (capi_ent == null)
                return null;

            Module1.CAPI_AddReference((CAPI_BASE_REFCOUNT*)capi_ent);
            
            UniqueBase unique_owner = UniqueBase.createObject((CAPI_UNIQUE_BASE*)capi_ent);
            Object object_owner = unique_owner;
            
            // If createObject yields something that is not an Entity, the as-cast makes the
            // callback return null.
            Entity entity_owner = object_owner as Entity;
            return entity_owner;
        }


        private static GCHandle convertCOMtoCAPIreference = new GCHandle();
        internal unsafe delegate CAPI_ENTITY* convertCOMtoCAPIDelegate(IEntity entity);
        internal static unsafe CAPI_ENTITY* convertCOMtoCAPI([MarshalAs(UnmanagedType.IDispatch)]IEntity COMEntity)
        {

            CAPI_ENTITY* my_partner = null;
            if (COMEntity != null)
            {
                try
                {
                    Entity my_entity = COMEntity as Entity;
                    // Only this library's Entity class carries a partner; any other IEntity
                    // implementation, like a null argument, yields a null pointer, and any
                    // exception is swallowed with the same result.
                    if (my_entity != null)
                        my_partner = my_entity.getPartner();
                }
                catch (Exception)
                { 
                }
			}

            return my_partner;
            
        }
	}
}
// namespace GalbeRel.Osdm
