internal partial class Module1
{
	/// <summary>
	/// FixedAddressValueType keeps this static at one address, so unmanaged code can hold a pointer
	/// to it. This is the end of the app-domain exit list.
	/// </summary>
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitend_app_domain;

	/// <summary>
	/// A GCHandle stored as a raw pointer. Null means no lock object exists.
	/// </summary>
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static unsafe void* lockHandle;

	/// <summary>
	/// The number of AddLockRef calls not yet matched by RemoveLockRef. The lock object is freed
	/// when it drops to zero.
	/// </summary>
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static int lockRefCount;

	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static ulong __exit_list_size_app_domain;

	/// <summary>
	/// The start of the app-domain exit list. It equals the end while the list is empty.
	/// </summary>
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitbegin_app_domain;

	[System.Runtime.InteropServices.DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Security.SecurityCritical]
	[System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
	public static extern unsafe void* EncodePointer(void* _Ptr);

	[System.Security.SecurityCritical]
	[System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
	internal static unsafe void __ehvec_dtor(void* ptr, ulong size, int count, delegate*<void*, void> destructor)
	{
		// Widens count to ulong and forwards to the overload that takes the wider count.
		__ehvec_dtor(ptr, size, (ulong)count, destructor);
	}

	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe System.ValueType GetLockHandle()
	{
		// Rebuilds the GCHandle from the stored pointer and returns it boxed, or null when no
		// handle is stored.
		if (Module1.lockHandle != null)
		{
			nint value = (nint)(System.IntPtr)Module1.lockHandle;
			return (System.ValueType)System.Runtime.InteropServices.GCHandle.FromIntPtr(value);
		}
		return null;
	}

	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe void ConstructLock(object value)
	{
		// The handle is cleared first, so SetLockObject starts from "no lock".
		Module1.lockHandle = null;
		SetLockObject(value);
	}

	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static bool IsLockInitialized()
	{
		byte b;
		// The lock counts as initialized exactly when a lock object can be obtained.
		if (GetLockObject() != null)
		{
			b = 1;
		}
		else
		{
			int num = 0;
			b = (byte)num;
		}
		return (uint)b > 0u;
	}

	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal static void AddLockRef()
	{
		// The first call creates the lock object and resets the count, so it ends at 1. Example:
		// two AllocGlobalLock calls give 2, and two DeallocGlobalLock calls then bring it to 0 and
		// free the lock.
		if (!IsLockInitialized())
		{
			object value = new object();
			ConstructLock(value);
			Module1.lockRefCount = 0;
		}
		Module1.lockRefCount++;
	}

	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal static void RemoveLockRef()
	{
		int num = Module1.lockRefCount - 1;
		Module1.lockRefCount = num;
		// The lock is freed only when the count reaches exactly zero.
		if (num == 0)
		{
			FreeLockObject();
		}
	}

	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal static void EnterLock()
	{
		// Every EnterLock must be paired with ExitLock on the same thread, because Monitor is
		// re-entrant and owned per thread.
		System.Threading.Monitor.Enter(GetLockObject());
	}

	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal static void ExitLock()
	{
		System.Threading.Monitor.Exit(GetLockObject());
	}

	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static bool EnterLockIfInitialized()
	{
		// The return value tells the caller whether it entered, and so whether it must call
		// ExitLockIfInitialized later.
		bool result = false;
		if (IsLockInitialized())
		{
			EnterLock();
			result = true;
		}
		return result;
	}

	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static bool ExitLockIfInitialized()
	{
		bool result = false;
		if (IsLockInitialized())
		{
			ExitLock();
			result = true;
		}
		return result;
	}

	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static bool AllocGlobalLock()
	{
		AddLockRef();
		return IsLockInitialized();
	}

	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal static void DeallocGlobalLock()
	{
		RemoveLockRef();
	}

	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal unsafe static int _initatexit_m()
	{
		// Allocates 256 bytes, enough for 32 entries of 8 bytes each. Begin and end hold the same
		// encoded pointer, which marks an empty list. Returns 0 when no lock could be obtained.
		if (AllocGlobalLock())
		{
			System.IntPtr intPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(256);
			Module1.__onexitbegin_m = (delegate*<void>*)(Module1.__onexitend_m = (delegate*<void>*)EncodePointer(intPtr.ToPointer()));
			Module1.__exit_list_size = 32uL;
			return 1;
		}
		return 0;
	}

	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal unsafe static int _initatexit_app_domain()
	{
		// Same set-up for the app-domain list, except that it returns 1 even when no lock was
		// obtained.
		if (AllocGlobalLock())
		{
			System.IntPtr intPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(256);
			Module1.__onexitend_app_domain = (Module1.__onexitbegin_app_domain = (delegate*<void>*)EncodePointer(intPtr.ToPointer()));
			Module1.__exit_list_size_app_domain = 32uL;
		}
		return 1;
	}

	[System.Diagnostics.DebuggerStepThrough]
	internal static System.ModuleHandle GetThisModuleHandle()
	{
		// The module that holds this code; ResolveMethod resolves tokens against it.
		return typeof(b.ThisModule).Module.ModuleHandle;
	}

	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal unsafe static delegate*<void*> ResolveMethod(delegate*<void*> methodToken)
	{
		// The pointer's value is read as a metadata token. It is resolved to a method in this
		// module, and that method's native entry point is returned.
		System.ModuleHandle moduleHandle = GetThisModuleHandle();
		System.RuntimeMethodHandle methodHandle = moduleHandle.ResolveMethodHandle((int)(nint)methodToken);
		System.IntPtr functionPointer = methodHandle.GetFunctionPointer();
		return (delegate* <void*>)functionPointer.ToPointer();
	}
}
