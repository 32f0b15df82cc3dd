// Stand-in for the CAD system's native side: what the C++/CLI runtime support of the native module
// holds and does (its exit lists, its global lock, its array destructor helper, the module token
// type). Nothing calls that support here; calling its _initatexit_* methods aborts Mono, whose
// EncodePointer binding is not there.
using System;
using System.Runtime.InteropServices;

namespace b
{
	/// <summary>The type whose module stands for this module in GetThisModuleHandle.</summary>
	internal class ThisModule
	{
	}
}

internal partial class Module1
{
	/// <summary>The process exit list: its begin and end cursors and its capacity.</summary>
	internal static unsafe delegate*<void>* __onexitbegin_m;
	internal static unsafe delegate*<void>* __onexitend_m;
	internal static ulong __exit_list_size;

	/// <summary>Runs the destructor on each of count elements of size bytes, last first.</summary>
	internal static unsafe void __ehvec_dtor(void* ptr, ulong size, ulong count, delegate*<void*, void> destructor)
	{
		for (ulong i = count; i > 0; i--)
		{
			destructor((byte*)ptr + (i - 1) * size);
		}
	}

	/// <summary>Builds the global lock around value.</summary>
	internal static unsafe void SetLockObject(object value)
	{
		lockHandle = (void*)GCHandle.ToIntPtr(GCHandle.Alloc(value));
	}

	/// <summary>The global lock's object, or null when there is none.</summary>
	internal static unsafe object GetLockObject()
	{
		return lockHandle == null ? null : GCHandle.FromIntPtr((IntPtr)lockHandle).Target;
	}

	/// <summary>Tears the global lock down.</summary>
	internal static unsafe void FreeLockObject()
	{
		if (lockHandle != null)
		{
			GCHandle.FromIntPtr((IntPtr)lockHandle).Free();
			lockHandle = null;
		}
	}
}
