/*
 * Gives invalid-parameter failures their own OsdmException type with no extra members; the
 * internal constructor means only this assembly raises it.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace GalbeRel.Osdm
{
	//
	//  Event raised when an invalid parameter was passed.
	//
	[Description("An invalid parameter was passed.")]
	[ComVisible(false)]
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("3C049CCB-DAC5-4ce5-B515-11D7B3FA3D91")]
	[Serializable()]
	public class InvalidParameterException : OsdmException
	{
#pragma warning disable 1591

		#region Serialize
		/// <summary>
		/// Serialization constructor so the serializable exception can be restored; private
		/// protected restricts it to derived types in this assembly.
		/// </summary>
		private protected InvalidParameterException(System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{

		}
		#endregion

		internal InvalidParameterException(Int32 hresult, String err_msg)
			: base(hresult, err_msg)
		{
		}

#pragma warning restore 1591

	}
}
// namespace GalbeRel.Osdm
