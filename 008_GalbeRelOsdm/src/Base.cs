/*
 * Root of all wrappers. It holds a raw pointer to a native partner together with one reference on
 * it. The finalizer, through Dispose(false), gives that reference back once via
 * CAPI_BASE_REFCOUNT.release. baseCnt counts wrappers whose partner is not yet released. While
 * profiling is set, baseProfilerHT also records a net count per class. getPartner raises
 * CAPI_ENTITY_NOT_AVAILABLE once the partner is gone. RunningInServer caches its process check in
 * Module1.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using GalbeRel.Internal;
using vc.cppcli.attributes.ag;
namespace GalbeRel.Osdm
{
	[Guid("6821B340-6D56-4356-8F0A-6EA02366F973")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	[Description("Internal usage only.")]
	public partial class Base : System.MarshalByRefObject, GalbeRel.Osdm.IBase
	{
		private unsafe GalbeRel.Internal.CAPI_BASE* _partner;
		/// <summary>
		/// Maps a class's full name to its created-minus-released count. Nothing is recorded while
		/// it is null.
		/// </summary>
		internal static Hashtable baseProfilerHT;
		/// <summary>
		/// Meant for derived classes; nothing in this class reads it.
		/// </summary>
		private protected bool _bKernelLockAcquiredInDerivedClass;
		internal unsafe Base(GalbeRel.Internal.CAPI_BASE* partner)
		{
			// Each wrapper holds one reference on its native partner and counts itself until
			// releasePartner lets both go.
			_partner = partner;
			System.Threading.Interlocked.Increment(ref baseCnt);
			Profile(1);
		}

		/// <summary>
		/// While profiling, counts the wrappers of each class that are created (+1) and released (-1).
		/// </summary>
		private void Profile(int change)
		{
			// The field is read once into a local, so a concurrent reset to null cannot strike
			// between the check and the lock. Example: two IEdge wrappers created and one released
			// leaves that class's entry at 1.
			Hashtable table = baseProfilerHT;
			if (profiling && table != null)
			{
				lock (table)
				{
					string key = GetType().FullName;
					table[key] = (table.ContainsKey(key) ? (int)table[key] : 0) + change;
				}
			}
		}

		/// <summary>
		/// The finalizer is the path that releases the native reference. See Dispose.
		/// </summary>
		~Base()
		{
			Dispose(false);
		}

		/// <summary>
		/// Releases the native partner once; a second call finds it gone and does nothing.
		/// </summary>
		private unsafe void releasePartner()
		{
			// Clearing the field before releasing makes a second call find null and do nothing, so
			// the reference is never released twice.
			GalbeRel.Internal.CAPI_BASE* partner = _partner;
			if (partner != null)
			{
				_partner = (GalbeRel.Internal.CAPI_BASE*)0L;
				GalbeRel.Internal.CAPI_BASE_REFCOUNT.release((GalbeRel.Internal.CAPI_BASE_REFCOUNT*)partner);
				System.Threading.Interlocked.Decrement(ref baseCnt);
				Profile(-1);
			}
		}

		internal unsafe GalbeRel.Internal.CAPI_BASE* getPartner()
		{
			GalbeRel.Internal.CAPI_BASE* result = _partner;
			if (result != null)
			{
				return result;
			}
			// Raised for a wrapper whose partner was released or nulled. A null pointer is
			// returned only if RaiseOsdmError returns at all.
			global::Module1.RaiseOsdmError(CAPI_RESULT.CAPI_ENTITY_NOT_AVAILABLE, "NULL partner for OsdmObject");
			System.GC.KeepAlive(this);
			return (GalbeRel.Internal.CAPI_BASE*)0L;
		}
		/// <summary>
		/// Drops the pointer without releasing the reference and without changing the counters.
		/// </summary>
		private protected unsafe void nullifyPartner()
		{
			_partner = (GalbeRel.Internal.CAPI_BASE*)0L;
		}
		/// <summary>
		/// The address as a number; UniqueBase uses it as the key of its wrapper table.
		/// </summary>
		private protected unsafe long getPartnerKey()
		{
			return (long)_partner;
		}
		public static int getBaseObjectCounter()
		{
			return GalbeRel.Osdm.Base.baseCnt;
		}
		[return: MarshalAs(UnmanagedType.U1)]
		private protected static bool RunningInServer()
		{
			// The check runs once per process. The flag stays true only if it was already true and
			// the process name matches exactly, because string.Compare is case-sensitive.
			if (!global::Module1.runningInServerChecked)
			{
				Process currentProcess = Process.GetCurrentProcess();
				if (currentProcess != null)
				{
					global::Module1.runningInServer = string.Compare(currentProcess.ProcessName, "SolidDesigner") == 0 && global::Module1.runningInServer;
				}
				global::Module1.runningInServerChecked = true;
			}
			return global::Module1.runningInServer;
		}
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Only the finalizer path, with disposing false, releases the partner. A call with
			// true does nothing in this class.
			if (!disposing)
			{
				releasePartner();
			}
		}
		private static int baseCnt;
		internal static bool profiling;

		/// <summary>
		/// Whether this object implements the interface of the given name, short (IEdge) or full
		/// (GalbeRel.Osdm.IEdge).
		/// </summary>
		[Description("Check if the object implements the given interface")]
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool ImplementsInterface(string inf)
		{
			// GetInterfaces also lists interfaces inherited from base classes, so a derived
			// wrapper matches IBase too. Names are compared case-sensitively.
			foreach (System.Type type in GetType().GetInterfaces())
			{
				if (type.Name == inf || type.FullName == inf)
				{
					return true;
				}
			}
			return false;
		}
	}
}
