/*
 * Base for wrappers of native data objects; it only passes the data pointer on to Base, and its
 * private protected constructor allows only derived classes in this assembly to create it.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using GalbeRel.Internal;

namespace GalbeRel.Osdm
{
	//
	// Abstract base class data
	//
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("111BB41B-007F-4df8-B9D4-147E096574AA")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Description("Internal usage only.")]
	public class Data : Base, IData
	{
		private protected unsafe Data(CAPI_DATA *partner)
			: base((CAPI_BASE*)partner)
		{
		}
	}
}
