/*
 * A dedicated OsdmException type with nothing added, for attempts to change a read-only object;
 * its internal constructor means only this assembly throws it.
 */
using System;
using System.Runtime.InteropServices;
using System.Data;
using System.ComponentModel;

namespace GalbeRel.Osdm
{
	//
	// Event thrown on operation attempt on an entitiy in read only mode.
	//
	[Description("Trying to modify a read only object")]
	[ComVisible(false)]
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("D1F8A2F3-AAAC-4f53-B643-29050184F1FD")]
	[Serializable()]
	public class ReadOnlyException : OsdmException
	{

#pragma warning disable 1591
#region Serialize
		/// <summary>
		/// Allows the serializable exception to be reconstructed from serialized data; private
		/// protected confines it to derived types in this assembly.
		/// </summary>
		private protected ReadOnlyException(System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{

		}
#endregion

		internal ReadOnlyException(Int32 hresult, String err_msg)
			: base(hresult, err_msg)
		{
		}
#pragma warning restore 1591

	}
}
// namespace GalbeRel.Osdm
