/*
 * Finds and caches this machine's IPv4 address and host name. The address is chosen from adapters
 * that are up, support IPv4 and are not loopback, preferring a configured address when one is set.
 * The host name is then looked up from that address through DNS, or taken from the local machine
 * name when there is no address. Both values are cached under a lock on the instance, and setting
 * a preferred address clears both caches so the next call recomputes them. LogIPConfiguration
 * writes a readable summary of every adapter and of the address actually chosen.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore.Net
{
    public class LocalHost : Singleton<LocalHost>
    {
        #region constructor
        public LocalHost()
        {
        }

        #endregion constructor
        #region public methods

        /// <summary>
        /// The address is computed only while the cache is null, and a null result is not stored,
        /// so with no usable adapter, or a preferred address that is not found, every call scans
        /// the interfaces again.
        /// </summary>
        public IPAddress GetIPv4Address()
        {
            lock (this)
            {
                if (iPv4Address == null)
                {
                    iPv4Address = DetermineIPv4Address();
                }
                return iPv4Address;
            }
        }

        private IPAddress DetermineIPv4Address()
        {
            List<IPAddress> ipAddresses = new List<IPAddress>();

            NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface adapter in adapters)
            {
                // Each adapter is checked inside its own try, so an exception from one adapter is
                // logged and the scan continues with the next.
                try
                {
                    // An adapter is skipped if it is not up, lacks IPv4 support, or counts as
                    // loopback by type or by description.
                    if (adapter.OperationalStatus != OperationalStatus.Up)
                        continue;
                    else if (!adapter.Supports(NetworkInterfaceComponent.IPv4))
                        continue;
                    else if (IsLoopbackAdapter(adapter))
                        continue;

                    IPInterfaceProperties props = adapter.GetIPProperties();
                    if (props == null)
                        continue;
                    UnicastIPAddressInformationCollection uniCast = props.UnicastAddresses;
                    if (uniCast == null)
                        continue;

                    foreach (UnicastIPAddressInformation theIpAddr in uniCast)
                    {
                        IPAddress ipAddr = theIpAddr.Address;
                        // An IPv4-capable adapter can also list IPv6 unicast addresses, so only
                        // InterNetwork (IPv4) entries are collected.
                        if (ipAddr != null && ipAddr.AddressFamily == AddressFamily.InterNetwork)
                        {
                            ipAddresses.Add(ipAddr);
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e.ToString());
                }
            }

            if (ipAddresses.Count == 0)
            {
                Logger.Error("No IPv4 adapter found");
                return null;
            }

            // With no preference, the first address collected wins, in the order in which the
            // adapters and their unicast addresses are reported.
            return SelectIPAddress(ipAddresses, preferredIPAddress);
        }

        private static IPAddress SelectIPAddress(List<IPAddress> ipAddresses, IPAddress preferredIPAddress)
        {
            IPAddress ipAddress = null;
            if (preferredIPAddress != null)
            {
                foreach (IPAddress ip in ipAddresses)
                {
                    if (preferredIPAddress.Equals(ip))
                    {
                        Logger.Information("Using preferred IP Address " + preferredIPAddress);
                        ipAddress = ip;
                        break;
                    }
                }

                if (ipAddress == null)
                {
                    Logger.Warning("Configured preferred IP address " + preferredIPAddress + " not found in network interfaces");                    
                }
            }
            else
            {
                int count = ipAddresses.Count;
                if (count > 0)
                {
                    ipAddress = ipAddresses[0];
                    if (count > 1)
                    {
                        Logger.Information("Found " + count + " valid IPv4 addresses - using " + ipAddress);
                    }
                }
            }
            return ipAddress;
        }

        public string GetHostName()
        {
            lock (this)
            {
                if (hostname == null)
                {
                    // DetermineHostName calls GetIPv4Address, which locks the same instance again;
                    // Monitor locks are reentrant, so this does not deadlock.
                    hostname = DetermineHostName();
                }
            }
            return hostname;
        }

        private string DetermineHostName()
        {
            // Starting from "localhost" means an exception from the address or DNS lookup still
            // yields a name. Without an IPv4 address the lower-cased machine name is used instead.
            string hostname = X_HOST_NAME;
            try
            {
                IPAddress ipAddress = GetIPv4Address();
                if (ipAddress != null)
                {
                    hostname = NetUtilities.ReadHostNameFromDns(ipAddress);
                }
                else
                {
                    hostname = System.Net.Dns.GetHostName().ToLower();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            return hostname;
        }

        /// <summary>
        /// A null or empty string clears the preference by passing null on. A string that cannot be
        /// parsed is logged and leaves both the preference and the caches unchanged.
        /// </summary>
        public void SetPreferredIPAddress(string preferredIPAddressString)
        {
            IPAddress ipAddress = null;
            if (!Strings.IsEmpty(preferredIPAddressString))
            {
                try
                {
                    ipAddress = IPAddress.Parse(preferredIPAddressString);
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                    return;
                }
            }
            SetPreferredIPAddress(ipAddress);
        }

        /// <summary>
        /// Both cached values are cleared so that the next GetIPv4Address and GetHostName recompute
        /// them with the new preference; the host name has to be cleared too because it is derived
        /// from the address.
        /// </summary>
        public void SetPreferredIPAddress(IPAddress preferredIPAddress)
        {
            lock (this)
            {
                Logger.Information("Setting preferred IP Address " + preferredIPAddress);
                this.preferredIPAddress = preferredIPAddress;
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
        /// An adapter counts as loopback if its reported type is Loopback, or if its description
        /// matches one of LOOPBACK_ADAPTER_NAMES ignoring case, even when its type is something
        /// else.
        /// </summary>
        private static bool IsLoopbackAdapter(NetworkInterface adapter)
        {
            if (adapter.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                return true;

            foreach (string adap in LOOPBACK_ADAPTER_NAMES)
            {
                if (Strings.EqualsIgnoreCase(adap, adapter.Description))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Builds one log entry with each adapter's details followed by the address that
        /// GetIPv4Address chooses, so calling this also fills the address cache. Any exception
        /// stops the entry and is logged instead.
        /// </summary>
        public void LogIPConfiguration()
        {
            try
            {
                IPGlobalProperties global = IPGlobalProperties.GetIPGlobalProperties();
                string name = String.Format("Network interfaces for {0}.{1}", global.HostName, global.DomainName);
                LoggerEntry entry = Logger.CreateEntry(name);
                NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();
                if ((adapters == null) || (adapters.Length < 1))
                {
                    entry.AppendLine( "  No network interfaces found.");
                }
                else
                {
                    entry.AppendFormat("  Number of interfaces .................... : {0}\n", adapters.Length);
                    foreach (NetworkInterface adapter in adapters)
                    {
                        entry.AppendLine();

                        entry.AppendLine(adapter.Description);
                        // Underlines the description with a row of dashes of the same length.
                        entry.AppendLine(String.Empty.PadLeft(adapter.Description.Length, '-'));
                        entry.AppendFormat("  Interface name .......................... : {0}\n", adapter.Name);
                        entry.AppendFormat("  Interface type .......................... : {0}\n", adapter.NetworkInterfaceType);
                        entry.AppendFormat("  Physical Address ........................ : {0}\n", adapter.GetPhysicalAddress().ToString());
                        entry.AppendFormat("  Operational status ...................... : {0}\n", adapter.OperationalStatus);
                        string versions = "";
                        if (adapter.Supports(NetworkInterfaceComponent.IPv4))
                        {
                            versions = "IPv4";
                        }
                        if (adapter.Supports(NetworkInterfaceComponent.IPv6))
                        {
                            // The result reads "IPv4", "IPv6" or "IPv4 IPv6", or stays empty when
                            // neither version is supported.
                            versions += Strings.IsEmpty(versions) ? "IPv6" : " IPv6";
                        }
                        entry.AppendFormat("  IP version .............................. : {0}\n", versions);

                        IPInterfaceProperties properties = adapter.GetIPProperties();
                        UnicastIPAddressInformationCollection uniCast = properties.UnicastAddresses;
                        if (uniCast != null)
                        {
                            foreach (UnicastIPAddressInformation unicast in uniCast)
                            {
                                entry.AppendFormat("  IP Address .............................. : {0}\n", unicast.Address);
                            }
                        }

                        // DNS settings are logged only for adapters that are not loopback.
                        if (IsLoopbackAdapter(adapter))
                            entry.AppendLine("Warning : This is a loopback adapter !!!");
                        else
                        {
                            entry.AppendFormat("  DNS suffix .............................. : {0}\n", properties.DnsSuffix);
                            entry.AppendFormat("  DNS enabled ............................. : {0}\n", properties.IsDnsEnabled);
                            entry.AppendFormat("  Dynamically configured DNS .............. : {0}\n", properties.IsDynamicDnsEnabled);
                        }
                    }
                }

                IPAddress ipAddress = LocalHost.GetInstance().GetIPv4Address();
                entry.AppendLine();
                
                string title = "Configuration used";
                entry.AppendLine(title);
                entry.AppendLine(String.Empty.PadLeft(title.Length, '-'));

                if (ipAddress != null)
                {
                    entry.AppendLine("IP address : " + ipAddress.ToString());
                }
                else
                {
                    entry.AppendLine("No valid IP address found");
                }
                entry.AppendLine();
                entry.Close();
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
            }
        }

        #endregion public methods
        #region private members

        /// <summary>
        /// Cached host name, null until first computed and cleared by SetPreferredIPAddress.
        /// </summary>
        private string hostname = null;
        /// <summary>
        /// Cached chosen address, null until a lookup succeeds and cleared when the preference
        /// changes.
        /// </summary>
        private IPAddress iPv4Address;
        private IPAddress preferredIPAddress = null;

        /// <summary>
        /// Fallback host name used when the lookup throws.
        /// </summary>
        private const string X_HOST_NAME = "localhost";

        // adapters of this type are loopback adapters
        private static readonly string[] LOOPBACK_ADAPTER_NAMES = {
													"Microsoft Loopback Adapter", 
													"Microsoft Loopbackadapter"
												 };

        #endregion private members
    }
}
