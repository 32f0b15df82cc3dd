using GalbeRel.Internal;
using GalbeRel.Osdm;

internal partial class Module1
{
	/// <summary>
	/// The exception the API raises for a native result: the subclass of OsdmException that names
	/// the failure, carrying the native code as its HRESULT and the caller's message.
	/// </summary>
	internal static OsdmException CreateOsdmException(CAPI_RESULT result, string message)
	{
		int hresult = (int)result;
		switch (result)
		{
			case CAPI_RESULT.CAPI_BUSY: return new BusyException(hresult, message);
			case CAPI_RESULT.CAPI_CONVERSION: return new ConversionException(hresult, message);
			case CAPI_RESULT.CAPI_ENTITY_NOT_AVAILABLE: return new EntityNotAvailableException(hresult, message);
			case CAPI_RESULT.CAPI_INVALID_PARAMETER: return new InvalidParameterException(hresult, message);
			case CAPI_RESULT.CAPI_LICENSE_NOT_ACTIVE: return new LicenseNotActiveException(hresult, message);
			case CAPI_RESULT.CAPI_LISP: return new LispException(hresult, message);
			case CAPI_RESULT.CAPI_LOAD_ADDIN: return new LoadAddinException(hresult, message);
			case CAPI_RESULT.CAPI_LOAD_FILE: return new LoadFileException(hresult, message);
			case CAPI_RESULT.CAPI_NO_GEOMETRY: return new NoGeometryException(hresult, message);
			case CAPI_RESULT.CAPI_NON_RATIONAL: return new NonRationalException(hresult, message);
			case CAPI_RESULT.CAPI_READ_ONLY: return new ReadOnlyException(hresult, message);
			default: return new OsdmException(hresult, message);
		}
	}

	/// <summary>
	/// Raises the exception for a native result; success passes without one.
	/// </summary>
	internal static void RaiseOsdmError(CAPI_RESULT result, string message)
	{
		if (result != CAPI_RESULT.CAPI_SUCCESS)
		{
			throw CreateOsdmException(result, message);
		}
	}

	/// <summary>
	/// Raises the exception for the native side's last failure, an internal error where it
	/// reports none.
	/// </summary>
	internal static void RaiseLastOsdmError(string message)
	{
		CAPI_RESULT last = CAPI_InqLastError();
		RaiseOsdmError(last != CAPI_RESULT.CAPI_SUCCESS ? last : CAPI_RESULT.CAPI_INTERNAL, message);
	}
}
