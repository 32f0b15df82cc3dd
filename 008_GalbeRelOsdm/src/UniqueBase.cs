using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using GalbeRel.Internal;
using vc.cppcli.attributes.ag;
namespace GalbeRel.Osdm
{
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	[Guid("982AB031-62C2-4231-8194-8742A1FACE4D")]
	public partial class UniqueBase : GalbeRel.Osdm.Base, GalbeRel.Osdm.IUniqueBase
	{
		/// <summary>
		/// A unique base is also a base, so the pointer is passed up the chain unchanged.
		/// </summary>
		private protected unsafe UniqueBase(GalbeRel.Internal.CAPI_UNIQUE_BASE* partner)
			: base((GalbeRel.Internal.CAPI_BASE*)partner)
		{
		}
		internal static unsafe GalbeRel.Osdm.UniqueBase createObject(GalbeRel.Internal.CAPI_UNIQUE_BASE* src)
		{
			// Always calls the overload with the flag set to true.
			return createObject(src, true);
		}
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
		{
			if (!A_0)
			{
				// The finally block makes sure base cleanup runs even when this level's cleanup
				// throws.
				try
				{
					bal();
				}
				finally
				{
					base.Dispose(false);
				}
			}
		}
		/// <summary>
		/// Factory signature the server uses to wrap a native object in the right managed subclass.
		/// </summary>
		public unsafe delegate GalbeRel.Osdm.UniqueBase virtual_ctor(GalbeRel.Internal.CAPI_UNIQUE_BASE* A_0);
	}
}
