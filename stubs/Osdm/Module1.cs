// Stand-in for the CAD system's native side: the native module's own globals and functions that
// the API calls on Module1.
using GalbeRel.Internal;

internal partial class Module1
{
	/// <summary>Whether the running-in-server check has run, and its answer (true at start).</summary>
	internal static bool runningInServerChecked;
	internal static bool runningInServer = true;

	private static CAPI_RESULT lastError = CAPI_RESULT.CAPI_SUCCESS;

	/// <summary>Remembers a native failure for CAPI_InqLastError and hands the code on.</summary>
	internal static CAPI_RESULT Fail(CAPI_RESULT result)
	{
		lastError = result;
		return result;
	}

	internal static CAPI_RESULT CAPI_InqLastError()
	{
		return lastError;
	}
}
