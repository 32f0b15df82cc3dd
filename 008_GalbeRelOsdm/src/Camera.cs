using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using GalbeRel.Internal;

namespace GalbeRel.Osdm
{
	//
	// Special Entity holds Camera information.
	//
	[ClassInterface(ClassInterfaceType.AutoDispatch)]
	[ComVisible(true)]
	[Guid("72B3A9BD-6258-44be-A852-F67470A9BAAD")]
	[Description("Camera Object")]
	public class Camera : Base, ICamera
	{

	#region Constructors, Destructor

		/// <summary>
		/// Wraps a native camera. Base holds the partner pointer.
		/// </summary>
		internal unsafe Camera(CAPI_CAMERA *partner)
			: base((CAPI_BASE*)partner)
		{
		}
	#endregion


		private protected unsafe CAPI_CAMERA* getPartner()
		{
			return (CAPI_CAMERA*)(void*)base.getPartner();
		}
	}
}
