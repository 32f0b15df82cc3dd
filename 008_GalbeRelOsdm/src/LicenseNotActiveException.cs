/*
 * A separate OsdmException type with no added members, hidden from editor browsing; only this
 * assembly creates it from a result code and message.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace GalbeRel.Osdm
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	[ComVisible(false)]
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("8617E2EE-66C6-4807-9314-C12079ACE1F6")]
	[Description("Object or value conversion failed.")]
	[Serializable()]
	public class LicenseNotActiveException : OsdmException
	{
#pragma warning disable 1591

		#region Serialize
		/// <summary>
		/// Lets the serializable exception be recreated from serialized data; private protected
		/// keeps it to derived types in this assembly.
		/// </summary>
		private protected LicenseNotActiveException(System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{

		}
		#endregion

		internal LicenseNotActiveException(Int32 hresult, String err_msg)
			: base(hresult, err_msg)
		{
		}

#pragma warning restore 1591

	}
}
// namespace GalbeRel.Osdm
