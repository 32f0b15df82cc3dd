/*
 * A distinct OsdmException type with no members of its own, so callers can catch this busy
 * condition separately; only this assembly creates it.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace GalbeRel.Osdm
{
	//
	// Event is thrown if the requested processing needs too long.
	//
	[Description("Server is busy.")]
	[ComVisible(false)]
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("8BFED49A-E8A3-412c-9C5B-319908492AAB")]
	[Serializable()]
	public class BusyException : OsdmException
	{
#pragma warning disable 1591

		#region Serialize
		/// <summary>
		/// Lets the serializable exception be rebuilt from serialized data; private protected
		/// limits it to derived types in this assembly.
		/// </summary>
		private protected BusyException(System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{

		}
		#endregion

		internal BusyException(Int32 hresult, String err_msg)
			: base(hresult, err_msg)
		{
		}

#pragma warning restore 1591

	}
}
// namespace GalbeRel.Osdm
