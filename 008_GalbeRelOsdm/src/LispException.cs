/*
 * Exception type for a LISP error reported by OSDM. It adds nothing to OsdmException, which stores
 * the result code, Source and help link. Only this assembly can create it; the other constructor
 * serves deserialization.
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
	[Guid("1506261D-0EB9-4e19-80B7-13B76CCF99C4")]
	[ClassInterface(ClassInterfaceType.None)]
	[Description("OSDM LISP exception occurred")]
	public class LispException : GalbeRel.Osdm.OsdmException, System.Runtime.Serialization.ISerializable, GalbeRel.Osdm.IOsdmException
	{
		private protected LispException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		internal LispException(int hresult, string err_msg)
			: base(hresult, err_msg)
		{
		}
	}
}
