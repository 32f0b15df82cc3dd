/*
 * Finds and caches the local machine's IPv4 address and host name in a singleton. GetIPv4Address
 * scans adapters that are up, support IPv4 and aren't loopback, and collects their IPv4 unicast
 * addresses. It then picks either the configured preferred address or the first one found.
 * GetHostName does a reverse DNS lookup on that address, so the address is resolved first. Both
 * results are cached under a lock on the instance, and SetPreferredIPAddress clears both caches so
 * the next calls recompute them.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Net
{
	public class LocalHost : Singleton<LocalHost>
	{
		#region Private Members

		private string hostname;
		private IPAddress iPv4Address;
		private IPAddress preferredIPAddress;

		/// <summary>
		/// Adapter descriptions, not interface names, that count as loopback in addition to
		/// adapters typed Loopback; compared without regard to case.
		/// </summary>
		private static readonly string[] LOOPBACK_ADAPTER_NAMES = new string[] {
			"Microsoft Loopback Adapter",
			"Microsoft Loopbackadapter"
		};

		#endregion

		#region Constructors

		public LocalHost()
		{}

		#endregion
        
		#region Properties and Methods

		/// <summary>
		/// A null result is not cached, so after a failed scan every call repeats the adapter scan
		/// until an address is found.
		/// </summary>
		public IPAddress GetIPv4Address()
		{
			lock (this)
			{
				if (iPv4Address == null)
				{
					iPv4Address = DetermineIPv4Address();
				}
			}
			return iPv4Address;
		}

		private IPAddress DetermineIPv4Address()
		{
			List<IPAddress> ipAddresses = new List<IPAddress>();

			NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();

			foreach (NetworkInterface adapter in adapters)
			{
				// An error reading one adapter is logged and only that adapter is skipped, so the
				// remaining adapters can still supply an address.
				try
				{
					if (adapter.OperationalStatus != OperationalStatus.Up) { continue; }
					if (!adapter.Supports(NetworkInterfaceComponent.IPv4)) { continue; }
					if (IsLoopbackAdapter(adapter)) { continue; }

					IPInterfaceProperties ipv4Properties = adapter.GetIPProperties();

					if (ipv4Properties == null) { continue; }

					UnicastIPAddressInformationCollection unicastAddresses =
						ipv4Properties.UnicastAddresses;

					if (unicastAddresses == null) { continue; }

					// Only IPv4 (InterNetwork) addresses are kept; the adapter's IPv6 unicast
					// addresses are dropped.
					foreach (UnicastIPAddressInformation unicast in unicastAddresses)
					{
						IPAddress address = unicast.Address;

						if (address != null && address.AddressFamily == AddressFamily.InterNetwork)
						{
							ipAddresses.Add(address);
						}
					}
				}
				catch (Exception ex)
				{
					Logger.Error(ex.ToString());
				}
			}

			if (ipAddresses.Count == 0)
			{
				Logger.Error("No IPv4 adapter found");
				return null;
			}

			// Runs while GetIPv4Address holds the instance lock, which SetPreferredIPAddress also
			// takes, so the preference can't change mid-selection.
			return SelectIPAddress(ipAddresses, preferredIPAddress);
		}

		private static IPAddress SelectIPAddress(List<IPAddress> ipAddresses, IPAddress preferredIPAddress)
		{
			IPAddress addressToUse = null;
			int addressCount;

			if (preferredIPAddress != null)
			{
				foreach (IPAddress address in ipAddresses)
				{
					if (preferredIPAddress.Equals(address))
					{
						Logger.Information("Using preferred IP Address " + preferredIPAddress);
						addressToUse = address;
						break;
					}
				}
				
				if (addressToUse == null)
				{
					Logger.Warning("Configured preferred IP address " + preferredIPAddress + " not found in network interfaces");
				}
			}
			else
			{
				addressCount = ipAddresses.Count;

				if (addressCount > 0)
				{
					addressToUse = ipAddresses[0];

					if (addressCount > 1)
					{
						Logger.Information("Found " + addressCount + " valid IPv4 addresses - using " + addressToUse);
					}
				}
			}

			return addressToUse;
		}

		public string GetHostName()
		{
			// The lock is re-entrant, so DetermineHostName can call GetIPv4Address, which takes
			// the same lock, on this thread.
			lock (this)
			{
				if (hostname == null)
				{
					hostname = DetermineHostName();
				}
			}
			return hostname;
		}

		private string DetermineHostName()
		{
			string localName = "localhost";

			try
			{
				IPAddress address = GetIPv4Address();

				if (address != null)
				{
					localName = NetUtilities.ReadHostNameFromDns(address);
				}
				else
				{
					localName = Dns.GetHostName().ToLower();
				}
			}
			catch (Exception ex)
			{
				Logger.Error(ex);
			}

			return localName;
		}

		/// <summary>
		/// An empty string clears the preference; unparsable text is logged and leaves the current
		/// preference and caches untouched.
		/// </summary>
		public void SetPreferredIPAddress(string preferredIPAddressString)
		{
			IPAddress preferredIPAddress = null;

			if (!Strings.IsEmpty(preferredIPAddressString))
			{
				try
				{
					preferredIPAddress = IPAddress.Parse(preferredIPAddressString);
				}
				catch (Exception ex)
				{
					Logger.Error(ex);
					return;
				}
			}

			SetPreferredIPAddress(preferredIPAddress);
		}

		public void SetPreferredIPAddress(IPAddress preferredIPAddress)
		{
			lock (this)
			{
				Logger.Information("Setting preferred IP Address " + preferredIPAddress);

				this.preferredIPAddress = preferredIPAddress;

				// Clearing both caches forces a new address selection and, since the name is
				// looked up from the address, a new host name lookup too.
				if (iPv4Address != null)
				{
					iPv4Address = null;
				}

				if (hostname != null)
				{
					hostname = null;
				}
			}
		}

		/// <summary>
		/// Checks the interface type first and then the description, so the name list only matters
		/// for adapters whose type isn't Loopback.
		/// </summary>
		private static bool IsLoopbackAdapter(NetworkInterface adapter)
		{
			if (adapter.NetworkInterfaceType == NetworkInterfaceType.Loopback) { return true; }

			foreach (string name in LOOPBACK_ADAPTER_NAMES)
			{
				// The 'Description' of the network interface appears as 'Name' in the
				// network connections control panel, so that's what this code is checking

				if (Strings.EqualsIgnoreCase(name, adapter.Description)) { return true; }
			}

			return false;
		}

		/// <summary>
		/// Builds one log entry with every adapter's details and closes it at the end; an exception
		/// anywhere is logged as an error and ends the report.
		/// </summary>
		public void LogIPConfiguration()
		{
			try
			{
				IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();

				string hostinfo = String.Format("Network interfaces for {0}.{1}",
					ipGlobalProperties.HostName, ipGlobalProperties.DomainName);

				LoggerEntry le = Logger.CreateEntry(hostinfo);

				NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();
				if (adapters == null || adapters.Length < 1)
				{
					le.AppendLine("  No network interfaces found.");
				}
				else
				{
					le.AppendFormat("  Number of interfaces .................... : {0}\n", adapters.Length);
					foreach (NetworkInterface adapter in adapters)
					{
						le.AppendLine();

						string description = adapter.Description;
						le.AppendLine(description);
						le.AppendLine(String.Empty.PadLeft(description.Length, '-'));
						le.AppendFormat("  Interface name .......................... : {0}\n", adapter.Name);
						le.AppendFormat("  Interface type .......................... : {0}\n", adapter.NetworkInterfaceType);
						le.AppendFormat("  Physical Address ........................ : {0}\n", adapter.GetPhysicalAddress().ToString());
						le.AppendFormat("  Operational status ...................... : {0}\n", adapter.OperationalStatus);

						string versions = "";

						if (adapter.Supports(NetworkInterfaceComponent.IPv4))
						{
							versions = "IPv4";
						}

						if (adapter.Supports(NetworkInterfaceComponent.IPv6))
						{
							// Joins the supported versions with a space, e.g. "IPv4 IPv6", or
							// gives just "IPv6" when IPv4 is absent; empty when neither.
							versions += (Strings.IsEmpty(versions)) ? "IPv6" : " IPv6" ;
						}

						le.AppendFormat("  IP version .............................. : {0}\n", versions);

						IPInterfaceProperties properties = adapter.GetIPProperties();

						UnicastIPAddressInformationCollection unicastAddresses = properties.UnicastAddresses;
						if (unicastAddresses != null)
						{
							foreach (UnicastIPAddressInformation unicast in unicastAddresses)
							{
								le.AppendFormat("  IP Address .............................. : {0}\n", unicast.Address);
							}
						}

						if (IsLoopbackAdapter(adapter))
						{
							le.AppendLine("Warning : This is a loopback adapter !!!");
						}
						else
						{
							le.AppendFormat("  DNS suffix .............................. : {0}\n", properties.DnsSuffix);
							le.AppendFormat("  DNS enabled ............................. : {0}\n", properties.IsDnsEnabled);
							le.AppendFormat("  Dynamically configured DNS .............. : {0}\n", properties.IsDynamicDnsEnabled);
						}
					}
				}

				// Reports the address that selection actually yields, which is null when a
				// configured preference isn't found; this also fills the singleton's address cache
				// if it was empty.
				IPAddress localAddress = LocalHost.GetInstance().GetIPv4Address();
				le.AppendLine();

				string title = "Configuration used";
				le.AppendLine(title);
				le.AppendLine(String.Empty.PadLeft(title.Length, '-'));

				if (localAddress != null)
				{
					le.AppendLine("IP address : " + localAddress.ToString());
				}
				else
				{
					le.AppendLine("No valid IP address found");
				}
				le.AppendLine();
				le.Close();
			}
			catch (Exception ex)
			{
				Logger.Error(ex.ToString());
			}
		}

		#endregion
	}
}
