/*
 * Exception type for a file that failed to load into the designer. It adds nothing to
 * OsdmException, which stores the result code, Source and help link. Only this assembly creates
 * it; the other constructor serves deserialization.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using GalbeRel.Internal;
using vc.cppcli.attributes.ag;
namespace GalbeRel.Osdm
{
	[Serializable]
	[ComVisible(false)]
	[Guid("3BA68114-E4B7-40ed-845C-2001E8555DD1")]
	[Description("Failure to load file into designer")]
	[ClassInterface(ClassInterfaceType.None)]
	public class LoadFileException : GalbeRel.Osdm.OsdmException, System.Runtime.Serialization.ISerializable, GalbeRel.Osdm.IOsdmException
	{
		private protected LoadFileException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		internal LoadFileException(int hresult, string err_msg)
			: base(hresult, err_msg)
		{
		}
	}
}
