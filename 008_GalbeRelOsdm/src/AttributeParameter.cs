/*
 * Wraps one native key-value parameter of an attribute. It forwards typed setters and getters for
 * string, double, integer and three-component vector values to native calls, and raises an OSDM
 * error on any nonzero result. Which getter fits a stored value is decided by the native side. In
 * the server process, the static constructor registers create as the factory, just as Attribute
 * does, so UniqueBase.createObject can wrap native parameters.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using GalbeRel.Internal;
using vc.cppcli.attributes.ag;
namespace GalbeRel.Osdm
{
	[ClassInterface(ClassInterfaceType.AutoDispatch)]
	[Guid("C02BF860-5D3B-4466-93C2-D0D4E6C4C244")]
	[ComVisible(true)]
	[Description("")]
	public class AttributeParameter : GalbeRel.Osdm.Meta, GalbeRel.Osdm.IAttributeParameter
	{
		/// <summary>
		/// Only in the server process is the factory registered from here.
		/// </summary>
		static AttributeParameter()
		{
			if (RunningInServer())
			{
				init();
			}
		}

		/// <summary>
		/// Hands create to OsdmMgr and passes the result to
		/// Module1.set_AttributeParameter_constructor, which ties native parameters to this
		/// factory.
		/// </summary>
		private static unsafe void init()
		{
			GalbeRel.Osdm.UniqueBase.virtual_ctor createdFuncPtr = create;
			global::Module1.set_AttributeParameter_constructor(OsdmMgr.getInstance().add_object_vctor(createdFuncPtr));
		}

		/// <summary>
		/// Must only be given pointers to native attribute parameters, because the cast is not
		/// checked.
		/// </summary>
		private static unsafe GalbeRel.Osdm.UniqueBase create(GalbeRel.Internal.CAPI_UNIQUE_BASE* partner)
		{
			return new GalbeRel.Osdm.AttributeParameter((GalbeRel.Internal.CAPI_ATTRIBUTE_PARAMETER*)partner);
		}

		/// <summary>
		/// Narrows the pointer kept in Base. A released partner raises an error there.
		/// </summary>
		private protected unsafe GalbeRel.Internal.CAPI_ATTRIBUTE_PARAMETER* getPartner()
		{
			return (GalbeRel.Internal.CAPI_ATTRIBUTE_PARAMETER*)base.getPartner();
		}

		internal unsafe AttributeParameter(GalbeRel.Internal.CAPI_ATTRIBUTE_PARAMETER* partner)
			: base((GalbeRel.Internal.CAPI_META*)partner)
		{
		}

		/// <summary>
		/// Copies the text into an unmanaged UTF-16 buffer and passes its address. The buffer is
		/// freed before the result is checked, so it is freed on the error path too. A null value
		/// gives IntPtr.Zero, and freeing that does nothing.
		/// </summary>
		public virtual unsafe void SetStringValue(string value)
		{
			CAPI_ATTRIBUTE_PARAMETER* partner = getPartner();
			IntPtr intPtr = Marshal.StringToHGlobalUni(value);
			CAPI_RESULT cAPI_RESULT = global::Module1.CAPI_SetAttributeParameterStringValue(partner, (char*)intPtr.ToPointer());
			Marshal.FreeHGlobal(intPtr);
			if (cAPI_RESULT != 0)
			{
				global::Module1.RaiseOsdmError(cAPI_RESULT, "String value could not be set.");
			}
			System.GC.KeepAlive(this);
		}

		public virtual unsafe void SetDoubleValue(double value)
		{
			CAPI_RESULT cAPI_RESULT = global::Module1.CAPI_SetAttributeParameterDoubleValue(getPartner(), value);
			if (cAPI_RESULT != 0)
			{
				global::Module1.RaiseOsdmError(cAPI_RESULT, "Double value could not be set.");
			}
			System.GC.KeepAlive(this);
		}

		public virtual unsafe void SetIntegerValue(int value)
		{
			CAPI_RESULT cAPI_RESULT = global::Module1.CAPI_SetAttributeParameterIntegerValue(getPartner(), value);
			if (cAPI_RESULT != 0)
			{
				global::Module1.RaiseOsdmError(cAPI_RESULT, "Integer value could not be set.");
			}
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// The three components are passed separately and stored as one vector value.
		/// </summary>
		public virtual unsafe void SetVectorValue(double x_val, double y_val, double z_val)
		{
			CAPI_RESULT cAPI_RESULT = global::Module1.CAPI_SetAttributeParameterVectorValue(getPartner(), x_val, y_val, z_val);
			if (cAPI_RESULT != 0)
			{
				global::Module1.RaiseOsdmError(cAPI_RESULT, "Vector value could not be set.");
			}
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// The value comes back through an out parameter. A nonzero result raises before it is
		/// returned.
		/// </summary>
		[Description("Read the value as a double-precision floating-point.")]
		public virtual double GetDoubleValue()
		{
			unsafe
			{
				double value;
				CAPI_RESULT result = Module1.CAPI_InqAttributeParameterGetDoubleValue(getPartner(), out value);
				if (result != CAPI_RESULT.CAPI_SUCCESS)
				{
					Module1.RaiseOsdmError(result, "Error in AttributeParameter.GetDoubleValue");
				}
				GC.KeepAlive(this);
				return value;
			}
		}

		[Description("Read the value as an integer.")]
		public virtual int GetIntegerValue()
		{
			unsafe
			{
				int value;
				CAPI_RESULT result = Module1.CAPI_InqAttributeParameterGetIntegerValue(getPartner(), out value);
				if (result != CAPI_RESULT.CAPI_SUCCESS)
				{
					Module1.RaiseOsdmError(result, "Error in AttributeParameter.GetIntegerValue");
				}
				GC.KeepAlive(this);
				return value;
			}
		}

		[Description("Read the value as a string.")]
		public virtual string GetStringValue()
		{
			unsafe
			{
				string value;
				CAPI_RESULT result = Module1.CAPI_InqAttributeParameterGetStringValue(getPartner(), out value);
				if (result != CAPI_RESULT.CAPI_SUCCESS)
				{
					Module1.RaiseOsdmError(result, "Error in AttributeParameter.GetStringValue");
				}
				GC.KeepAlive(this);
				return value;
			}
		}

		[Description("Read the value as a 3D vector of double-precision floating-points.")]
		public virtual double[] GetVectorValue()
		{
			unsafe
			{
				double[] value;
				CAPI_RESULT result = Module1.CAPI_InqAttributeParameterGetVectorValue(getPartner(), out value);
				if (result != CAPI_RESULT.CAPI_SUCCESS)
				{
					Module1.RaiseOsdmError(result, "Error in AttributeParameter.GetVectorValue");
				}
				GC.KeepAlive(this);
				return value;
			}
		}

		[Description("Key name of this key-value pair.")]
		public virtual string KeyName
		{
			get
			{
				unsafe
				{
					string value;
					CAPI_RESULT result = Module1.CAPI_InqAttributeParameterKeyName(getPartner(), out value);
					if (result != CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in AttributeParameter.get_KeyName");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}
	}
}
