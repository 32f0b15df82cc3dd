/*
 * Exception type for an OSDM non-rational B-spline. It adds nothing to OsdmException, which stores
 * the result code, Source and help link. Only this assembly creates it; the other constructor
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
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("30AD61BC-1B58-4691-ACFF-FBCDE1A98861")]
	[Description("OSDM encountered non-rational B-Spline")]
	public class NonRationalException : GalbeRel.Osdm.OsdmException, System.Runtime.Serialization.ISerializable, GalbeRel.Osdm.IOsdmException
	{
		private protected NonRationalException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		internal NonRationalException(int hresult, string err_msg)
			: base(hresult, err_msg)
		{
		}
	}
}
