/*
 * An OsdmException subtype with no members of its own, so a failed addin load can be caught on its
 * own; only code in this assembly creates it.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace GalbeRel.Osdm
{
	//
	// Event thrown if the loading of the addin failed.
	//
	[Description("Failure to load addin into designer")]
	[ComVisible(false)]
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("5DECD207-0509-473f-8DD5-409D6E9BB458")]
	[Serializable()]
	public class LoadAddinException : OsdmException
	{
#pragma warning disable 1591

		#region Serialize
		/// <summary>
		/// Rebuilds the serializable exception from serialized data; private protected means only
		/// derived types in this assembly can call it.
		/// </summary>
		private protected LoadAddinException(System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{

		}
		#endregion

		internal LoadAddinException(Int32 hresult, String err_msg)
			: base(hresult, err_msg)
		{
		}

#pragma warning restore 1591

	}
	// class LoadAddinException
}
// namespace GalbeRel.Osdm
