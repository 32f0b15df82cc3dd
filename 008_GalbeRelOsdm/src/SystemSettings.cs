/*
 * Exposes the native user-interface unit settings as read-only properties. In a server process the
 * static constructor registers create with OsdmMgr, so that native handles become SystemSettings
 * wrappers. Each getter calls one Module1 inquiry with the typed partner and an out value, reports
 * any result other than CAPI_SUCCESS through RaiseOsdmError under the getter's name, and returns
 * the value. The angle, length and mass settings each come as a pair of a factor and a unit.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

#pragma warning disable 1591

namespace GalbeRel.Osdm
{
	[ComVisible(true)]
	[Guid("F4DD0B53-A3C2-480f-AE01-277283C66258")]
	[ClassInterface(ClassInterfaceType.AutoDispatch)]
	[Description(@"Access to System Settings.")]
	public partial class SystemSettings : Meta, ISystemSettings
    {
		/// <summary>
		/// Runs once before SystemSettings is first used; the factory is registered only in a
		/// server process.
		/// </summary>
		static SystemSettings()
		{
			// activate only for OsdmServer processes
			if (Base.RunningInServer())
			{
				init ();
			}
		}

		static unsafe void init()
		{
			// The value that add_object_vctor returns for the create delegate goes to
			// Module1.set_SystemSettings_constructor.
			GalbeRel.Osdm.UniqueBase.virtual_ctor cons = new GalbeRel.Osdm.UniqueBase.virtual_ctor(create);
			Module1.set_SystemSettings_constructor(OsdmMgr.getInstance().add_object_vctor(cons));
		}

		unsafe static UniqueBase create(GalbeRel.Internal.CAPI_UNIQUE_BASE* partner)
		{
			// The partner is cast without a check, so the caller must pass a system-settings
			// handle.
			return new SystemSettings((GalbeRel.Internal.CAPI_SYSTEM_SETTINGS*)partner);
		}

		unsafe private protected SystemSettings(GalbeRel.Internal.CAPI_SYSTEM_SETTINGS * partner)
			: base((GalbeRel.Internal.CAPI_META *)partner)
		{ }

		/// <summary>
		/// Typed view of the partner, valid because the constructor passed a CAPI_SYSTEM_SETTINGS
		/// up through Meta.
		/// </summary>
		unsafe private protected new GalbeRel.Internal.CAPI_SYSTEM_SETTINGS* getPartner()
		{
			return (GalbeRel.Internal.CAPI_SYSTEM_SETTINGS *)(base.getPartner());
		}

		[Description("Scaling factor for angles in the user interface.")]
		public virtual double UserAngleFactor
		{
			get
			{
				unsafe
				{
					double value;
					// Each access asks the native side again, so nothing is cached here and a
					// change there shows up on the next read.
					GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqSystemSettingsUserAngleFactor(getPartner(), out value);
					if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in SystemSettings.get_UserAngleFactor");
					}
					// Keeps this wrapper reachable until the inquiry that used its partner has
					// returned.
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		[Description("Unit for angles in the user interface.")]
		public virtual AngleUnit UserAngleUnit
		{
			get
			{
				unsafe
				{
					AngleUnit value;
					// The unit getters follow the same pattern as the factor getters and differ
					// only in the out type.
					GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqSystemSettingsUserAngleUnit(getPartner(), out value);
					if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in SystemSettings.get_UserAngleUnit");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		[Description("Scaling factor for length values in the user interface.")]
		public virtual double UserLengthFactor
		{
			get
			{
				unsafe
				{
					double value;
					GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqSystemSettingsUserLengthFactor(getPartner(), out value);
					if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in SystemSettings.get_UserLengthFactor");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		[Description("Unit for length values in the user interface.")]
		public virtual LengthUnit UserLengthUnit
		{
			get
			{
				unsafe
				{
					LengthUnit value;
					GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqSystemSettingsUserLengthUnit(getPartner(), out value);
					if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in SystemSettings.get_UserLengthUnit");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		[Description("Scaling factor for mass values in the user interface.")]
		public virtual double UserMassFactor
		{
			get
			{
				unsafe
				{
					double value;
					GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqSystemSettingsUserMassFactor(getPartner(), out value);
					if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in SystemSettings.get_UserMassFactor");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		[Description("Unit for mass values in the user interface.")]
		public virtual MassUnit UserMassUnit
		{
			get
			{
				unsafe
				{
					MassUnit value;
					GalbeRel.Internal.CAPI_RESULT result = Module1.CAPI_InqSystemSettingsUserMassUnit(getPartner(), out value);
					if (result != GalbeRel.Internal.CAPI_RESULT.CAPI_SUCCESS)
					{
						Module1.RaiseOsdmError(result, "Error in SystemSettings.get_UserMassUnit");
					}
					GC.KeepAlive(this);
					return value;
				}
			}
		}
	}
}
