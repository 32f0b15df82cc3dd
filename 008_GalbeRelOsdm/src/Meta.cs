/*
 * Intermediate wrapper between UniqueBase and native meta objects such as AttributeParameter. It
 * only passes the narrowed partner pointer down, and only derived classes can construct it.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using GalbeRel.Internal;
using vc.cppcli.attributes.ag;
namespace GalbeRel.Osdm
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	[Guid("E478D261-E29E-4e96-BA2B-D1B35421403F")]
	public class Meta : GalbeRel.Osdm.UniqueBase, GalbeRel.Osdm.IMeta
	{
		private protected unsafe Meta(GalbeRel.Internal.CAPI_META* partner)
			: base((GalbeRel.Internal.CAPI_UNIQUE_BASE*)partner)
		{
		}
	}
}
