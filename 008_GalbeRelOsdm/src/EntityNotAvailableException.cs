/*
 * Exception type for an OSDM partner entity that is not available. It adds nothing to
 * OsdmException, whose constructor sets HResult, Source and the help link. The internal
 * constructor means only this assembly creates it; the other serves deserialization.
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
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(false)]
	[Guid("26F581BC-F3CB-4502-8D31-7DFEC9145628")]
	[Description("OSDM partner entity not available")]
	public class EntityNotAvailableException : GalbeRel.Osdm.OsdmException, System.Runtime.Serialization.ISerializable, GalbeRel.Osdm.IOsdmException
	{
		private protected EntityNotAvailableException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		internal EntityNotAvailableException(int hresult, string err_msg)
			: base(hresult, err_msg)
		{
		}
	}
}
