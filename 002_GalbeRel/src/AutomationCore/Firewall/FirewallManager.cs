using System;
using System.Collections.Generic;
using System.ServiceProcess;
using System.Net.Sockets;

using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Threading;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Firewall
{
	/// <summary>
	/// This class allows to open and close incoming firewall ports.
	/// </summary>
	public class FirewallManager : Singleton<FirewallManager>
	{
		/// <summary>
		/// Null when neither firewall API could be created or construction threw. Every public
		/// member checks for this.
		/// </summary>
		private IFirewall firewall;

		public FirewallManager() : base()
		{
			try {
				// try Windows Firewall first
				firewall = WinAdvancedFirewall.CreateInstance();
				// The older API is tried only when the advanced one cannot be created.
				if(firewall == null) {
					// if it failed, try Windows XP SP2 Firewall
					firewall = WinXPSP2Firewall.CreateInstance();
				}

				// log
				if(FirewallAccessible) {
					string status = firewall.Enabled ? "enabled" : "disabled";
					Logger.Information("Firewall service available - firewall is " + status);
				}
				else {
					Logger.Information("No Windows firewall found");
				}
			}
			catch(Exception e) {
				Logger.Error(e);
				// After a failure the manager stays usable, and queries report false, zero or
				// empty.
				this.firewall = null;
			}
		}

		private bool FirewallAccessible
		{
			// Needs both an instance and an available service. The instance can exist while the
			// service is not available.
			get { return firewall != null && firewall.ServiceAvailable; }
		}

		public bool FirewallEnabled
		{
			get { return FirewallAccessible && firewall.Enabled; }
		}

		public bool IsAdvanced
		{
			get { return firewall is WinAdvancedFirewall; }
		}
		
		/// <summary>
		/// This method requires admin rights.
		/// </summary>
		public bool SetFirewallEnabled(bool enabled)
		{
			// can't do if firewall not accessible
			if(FirewallAccessible == false) {
				return false;
			}

			// if value already set
			if(FirewallEnabled == enabled) {
				// The returned value is the requested state. It is not read back from the
				// firewall.
				return enabled;
			}

			// set enabled and return new state
			firewall.Enabled = enabled;
			return enabled;
		}

		public bool IsPortOpen(ProtocolType protocolType, int port)
		{
			// While the firewall is disabled, this and the port and application members below
			// report false, zero or empty without querying rules.
			if(FirewallEnabled == false) {
				return false;
			}

			PortDescriptor port2 = firewall.GetOpenPort(protocolType, port);
			return port2 != null;
		}

		/// <summary>
		/// Gets all open ports with the given name.
		/// </summary>
		public List<PortDescriptor> GetOpenPorts(string displayName)
		{
			if(FirewallEnabled == false) {
				return new List<PortDescriptor>();
			}
			return firewall.GetOpenPorts(displayName);
		}

		/// <summary>
		/// Opens the firewall port for the specified protocol.
		/// </summary>
		public bool AddOpenPort(ProtocolType protocolType, int port, string name)
		{
			if(FirewallEnabled == false) {
				return false;
			}
			return firewall.AddOpenPort(protocolType, port, name);
		}

		/// <summary>
		/// Closes the firewall port for the specified protocol.
		/// </summary>
		public bool RemoveOpenPort(ProtocolType protocolType, int port)
		{
			if(FirewallEnabled == false) {
				return false;
			}
			PortDescriptor portDescriptor = firewall.RemoveOpenPort(protocolType, port);
			return portDescriptor != null;
		}

		public int RemoveOpenPorts(string displayName, ProtocolType protocolType)
		{
			// -1 matches no real port, so every port with this name and protocol is removed.
			return RemoveOpenPorts(displayName, protocolType, -1);
		}

		public int RemoveOpenPorts(string displayName, ProtocolType protocolType, int portToKeep)
		{
			if(FirewallEnabled == false) {
				return 0;
			}

			int removeCount = 0;
			List<PortDescriptor> ports = firewall.GetOpenPorts(displayName);
			foreach(PortDescriptor port in ports) {

				// remove only ports with given protocol, except the excluded port
				if(port.ProtocolType.Equals(protocolType) && port.Port != portToKeep) {
					Logger.Warning("Found different port with name '" + displayName + "' - cleaning up");
					firewall.RemoveOpenPort(port.ProtocolType, port.Port);
					removeCount++;
				}
			}
			return removeCount;
		}

		/// <summary>
		/// Returns at once. The port is opened from a background loop that retries while the
		/// firewall service is not accessible.
		/// </summary>
		public void SafeAddOpenPort(ProtocolType protocolType, int port, string name, bool cleanupOld, int retryIntervalInSeconds, int maxNumRetries)
		{
			// check in parameters
			if(firewall == null) {
				return;
			}

			// background tread etc.
			FirewallPortOpener portOpener = new FirewallPortOpener(this, protocolType, port, name, cleanupOld, retryIntervalInSeconds, maxNumRetries);
			portOpener.Start();
		}

		/// <summary>
		/// Gets a value indicating whether an application is enabled.
		/// </summary>
		public bool IsApplicationEnabled(string applicationPath)
		{
			if(FirewallEnabled == false) {
				return false;
			}
			return firewall.IsApplicationEnabled(applicationPath);
		}

		/// <summary>
		/// Adds an application to the firewall.
		/// </summary>
		public bool AddApplication(string applicationPath, string displayName)
		{
			if(FirewallEnabled == false) {
				return false;
			}
			return firewall.AddApplication(applicationPath, displayName);
		}

		/// <summary>
		/// Removes an application from the firewall.
		/// </summary>
		public bool RemoveApplication(string applicationPath)
		{
			if(FirewallEnabled == false) {
				return false;
			}
			return firewall.RemoveApplication(applicationPath);
		}

		/// <summary>
		/// Retries every retryIntervalInSeconds until the service is accessible or maxNumRetries
		/// attempts have failed.
		/// </summary>
		private class FirewallPortOpener : BackgroundLoop
		{
			private readonly FirewallManager firewallMgr;
			private readonly ProtocolType protocolType;
			private readonly int port;
			private readonly string name;
			private readonly bool cleanupOld;
			private readonly int maxNumRetries;

			private int retryCount;

			internal FirewallPortOpener(FirewallManager firewallMgr, ProtocolType protocolType, int port, string name, bool cleanupOld, int retryIntervalInSeconds, int maxNumRetries) : base(retryIntervalInSeconds)
			{
				this.firewallMgr = firewallMgr;
				this.protocolType = protocolType;
				this.port = port;
				this.name = name;
				this.cleanupOld = cleanupOld;
				this.maxNumRetries = maxNumRetries;

				retryCount = 0;
			}

			protected override bool Action()
			{
				// remove and add ports
				if(firewallMgr.FirewallAccessible) {

					if(retryCount > 0) {
						Logger.Information("Firewall accessible after " + (retryCount+1) + " retries");
					}

					// close old ports
					if(cleanupOld) {
						// Stale ports with the same name and protocol are closed first, but the
						// target port itself is kept.
						firewallMgr.RemoveOpenPorts(name, protocolType, port);
					}

					// open new port
					firewallMgr.AddOpenPort(protocolType, port, name);
					// False stops further attempts once the service was accessible, whatever
					// AddOpenPort returned.
					return false;
				}

				// try again
				this.retryCount++;
				// With maxNumRetries 3, counts 1 and 2 continue and 3 stops, giving three
				// attempts. A value of 0 or 1 allows exactly one attempt.
				return retryCount < maxNumRetries;
			}
		}
	}
}
