/*
 * Gives read-only access to a native camera's field of view, projection mode, position, reference
 * point and up vector. Each getter casts the partner through getPartner and runs one native
 * inquiry. It passes a failed result to the Module1 error routine with the getter's name, then
 * keeps the wrapper reachable until the inquiry has returned. Nothing is cached: every read
 * queries the native camera again, and each array property returns the array that inquiry
 * produced.
 */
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

		internal unsafe Camera(CAPI_CAMERA *partner)
			: base((CAPI_BASE*)partner)
		{
		}
	#endregion


		/// <summary>
		/// Private protected, so only derived classes in this assembly can reach the native camera
		/// pointer; the cast holds because the constructor was given a camera pointer.
		/// </summary>
		private protected unsafe CAPI_CAMERA* getPartner()
		{
			return (CAPI_CAMERA*)(void*)base.getPartner();
		}

		[Description("Angular field of view in degrees.")]
		public virtual double FieldOfView
		{
			get
			{
				unsafe
				{
					double value;
					CAPI_RESULT result = Module1.CAPI_InqCameraFieldOfView(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in Camera.get_FieldOfView");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		[Description("Camera position as double[3] = {camera.x, camera.y, camera.z}")]
		public virtual double[] Position
		{
			get
			{
				unsafe
				{
					double[] value;
					// A new native read is made on every access, so two reads return two separate
					// arrays.
					CAPI_RESULT result = Module1.CAPI_InqCameraPosition(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in Camera.get_Position");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		[Description("Inquire the projection type for the camera")]
		public virtual ProjectionType ProjectionMode
		{
			get
			{
				unsafe
				{
					ProjectionType value;
					CAPI_RESULT result = Module1.CAPI_InqCameraProjectionMode(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in Camera.get_ProjectionMode");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		[Description("Camera reference point as double[3] = {ref.x, ref.y, ref.z}")]
		public virtual double[] Reference
		{
			get
			{
				unsafe
				{
					double[] value;
					// Reference and UpVector use the same three-element x, y, z layout as
					// Position.
					CAPI_RESULT result = Module1.CAPI_InqCameraReference(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in Camera.get_Reference");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		[Description("Camera UpVector as double[3] = {up.x, up.y, up.z}")]
		public virtual double[] UpVector
		{
			get
			{
				unsafe
				{
					double[] value;
					CAPI_RESULT result = Module1.CAPI_InqCameraUpVector(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in Camera.get_UpVector");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}
	}
}
