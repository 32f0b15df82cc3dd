/*
 * Exception type for a face or edge that has no underlying geometry. It adds nothing to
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
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("908FB397-BD94-4ea8-BEC4-B38449A0E180")]
	[Description("Encountered face / edge without underlying geometry")]
	public class NoGeometryException : GalbeRel.Osdm.OsdmException, System.Runtime.Serialization.ISerializable, GalbeRel.Osdm.IOsdmException
	{
		private protected NoGeometryException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		internal NoGeometryException(int hresult, string err_msg)
			: base(hresult, err_msg)
		{
		}
	}
}
