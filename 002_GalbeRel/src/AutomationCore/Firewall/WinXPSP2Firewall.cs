/*
 * Firewall backend built on the COM HNetCfg.FwMgr object that manages authorized applications and
 * globally open ports through the inherited NetFwProfile. The overrides catch exceptions, log them
 * as warnings and report failure as false, null or an empty list. CreateInstance returns null when
 * the manager object can't be created, which lets a caller fall back to another backend.
 */
using System;
using System.Collections.Generic;
using NetFwTypeLib;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Firewall
{
	/// <summary>
	/// Legacy Windows XP SP2 firewall implementation
	/// </summary>
	class WinXPSP2Firewall : AbstractWindowsFirewall
	{
		internal static WinXPSP2Firewall CreateInstance()
		{
			WinXPSP2Firewall instance = null;

			INetFwMgr netFwMgr = (INetFwMgr)CreateObjectFromProgID("HNetCfg.FwMgr");
			// A null object from CreateObjectFromProgID makes CreateInstance return null rather
			// than a half-built firewall.
			if(netFwMgr != null) {
				instance = new WinXPSP2Firewall(netFwMgr);
			}

			return instance;
		}

		private WinXPSP2Firewall(INetFwMgr netFwMgr) : base(netFwMgr)
		{
			Logger.Information("Found Windows XP SP2 Firewall");
		}

		#region IFirewall

		public override bool IsApplicationEnabled(string applicationPath)
		{
			if(Strings.IsEmpty(applicationPath)) {
				return false;
			}
			try {
				INetFwAuthorizedApplications aaps = NetFwProfile.AuthorizedApplications;
				// Item throws FileNotFoundException for a path that is not authorized; that case
				// silently means "not enabled", while any other error is logged.
				INetFwAuthorizedApplication aap = aaps.Item(applicationPath);
				return aap.Enabled;
			}
			catch(System.IO.FileNotFoundException) {
		        /* No authorized application found in the firewall for any profile and provider. */
			}
			catch(Exception e) {
				Logger.Warning(e.ToString());
			}
			return false;
		}
		
		public override bool AddApplication(string applicationPath, string displayName)
		{
			// check in parameters
			if(Strings.IsEmpty(applicationPath)) {
				Logger.Warning("No application path specified");
				return false;
			}
			if(Strings.IsEmpty(displayName)) {
				Logger.Warning("No display name specified");
				return false;
			}

			// check if already added
			if(IsApplicationEnabled(applicationPath)) {
				return true;
			}

			// add
			try {
				INetFwAuthorizedApplication aap =
					(INetFwAuthorizedApplication)CreateObjectFromProgID("HNetCfg.FwAuthorizedApplication");
				if(aap != null) {
					aap.ProcessImageFileName = applicationPath;
					aap.Name = displayName;
					INetFwAuthorizedApplications aaps = NetFwProfile.AuthorizedApplications;
					aaps.Add(aap);
					return true;
				}
				else {
					Logger.Warning("Couldn't instantiate 'HNetCfg.FwAuthorizedApplication'");
				}
			}
			catch(Exception e) {
				Logger.Warning(e.ToString());
			}
			return false;
		}

		public override bool RemoveApplication(string applicationPath)
		{
			// check and remove
			if(IsApplicationEnabled(applicationPath)) {
				try {
					INetFwAuthorizedApplications aaps = NetFwProfile.AuthorizedApplications;
					aaps.Remove(applicationPath);
					return true;
				}
				catch(Exception e) {
					Logger.Warning(e.ToString());
				}
			}
			return false;
		}

		public override List<PortDescriptor> GetOpenPorts(string displayName)
		{
			List<PortDescriptor> ports = new List<PortDescriptor>();

			try {
				INetFwOpenPorts netFwOpenPorts = NetFwProfile.GloballyOpenPorts;
				if(netFwOpenPorts != null) {
					foreach(INetFwOpenPort item in netFwOpenPorts) {
						// Only enabled ports whose name exactly equals displayName are collected;
						// a port with the same number but another name is skipped.
						if(item.Enabled && displayName.Equals(item.Name)) {
							ports.Add(new PortDescriptor(item.Protocol, item.Port, item.Name));
						}
					}
				}
			}
			catch(Exception e) {
				Logger.Warning(e.ToString());
			}
			return ports;
		}

		#endregion

		#region AbstractWindowsFirewall

		protected override bool AddOpenPort(NET_FW_IP_PROTOCOL_ protocol, int port, string displayName)
		{
			try {
				INetFwOpenPorts netFwOpenPorts = NetFwProfile.GloballyOpenPorts;
				INetFwOpenPort netFwOpenPort = (INetFwOpenPort)CreateObjectFromProgID("HNetCfg.FWOpenPort");
				if(netFwOpenPort == null) {
					return false;
				}

				// The new open-port object is filled with port, protocol and name before being
				// added to the globally open ports of the current profile.
				netFwOpenPort.Port = port;
				netFwOpenPort.Protocol = protocol;
				netFwOpenPort.Name = displayName;
				netFwOpenPorts.Add(netFwOpenPort);
				return true;
			}
			catch(Exception e) {
				Logger.Warning(e.ToString());
			}
			return false;
		}

		protected override bool RemoveOpenPort(NET_FW_IP_PROTOCOL_ protocol, int port)
		{
			bool ret = false;

			try {
				INetFwOpenPorts netFwOpenPorts = NetFwProfile.GloballyOpenPorts;
				// Remove is keyed by port and protocol; true means only that no exception was
				// thrown.
				netFwOpenPorts.Remove(port, protocol);
				return true;
			}
			catch(Exception e) {
				Logger.Warning(e.ToString());
			}
			return ret;
		}

		protected override PortDescriptor GetOpenPort(NET_FW_IP_PROTOCOL_ protocol, int port)
		{
			try {
				INetFwOpenPorts netFwOpenPorts = NetFwProfile.GloballyOpenPorts;
				// Item throws FileNotFoundException for a port that is not listed, which is
				// treated as not open; a listed but disabled port also yields null.
				INetFwOpenPort netFwOpenPort = netFwOpenPorts.Item(port, protocol);
				if(netFwOpenPort != null && netFwOpenPort.Enabled) {
					return new PortDescriptor(netFwOpenPort.Protocol, netFwOpenPort.Port, netFwOpenPort.Name);
				}
			}
			catch(System.IO.FileNotFoundException) {
				// pass
			}
			catch(Exception e) {
				Logger.Warning(e.ToString());
			}
			return null;
		}

		#endregion
	}
}
