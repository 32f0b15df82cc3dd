/*
 * An OsdmException subtype with nothing added, giving failed conversions their own catchable type;
 * only this assembly constructs it from a result code and message.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace GalbeRel.Osdm
{
	//
	// An exception is thrown when an object or value conversion failed.
	//
	[ComVisible(false)]
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("9296F766-66AB-43c3-B0D4-ADCCC3994977")]
	[Description("Object or value conversion failed.")]
	[Serializable()] 
	public class ConversionException : OsdmException
	{

#pragma warning disable 1591

		#region Serialize
		/// <summary>
		/// Required for rebuilding the serializable exception from serialized data; private
		/// protected confines it to derived types in this assembly.
		/// </summary>
		private protected ConversionException(System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{

		}
		#endregion

		internal ConversionException(Int32 hresult, String err_msg)
			: base(hresult, err_msg)
		{
		}

#pragma warning restore 1591

	}
}
// namespace GalbeRel.Osdm
