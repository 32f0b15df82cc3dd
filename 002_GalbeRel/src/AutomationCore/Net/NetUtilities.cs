using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Net {

    /// <summary>
    /// Provides methods wrapping various framework network/ip-address related methods
    /// </summary>
    public static class NetUtilities {

        /// <summary>
        /// Returns the host/domain name for an ip address as per the DNS 
        /// or returns the ip address as string in case no DNS entry is found 
        /// </summary>
        public static string ReadHostNameFromDns(IPAddress address) {
            // Falls back to the text form of the address when the lookup fails or returns nothing.
            string result = address.ToString();
            try {
                IPHostEntry hostEntry = Dns.GetHostEntry(address);
                if (null != hostEntry) {
                    result = hostEntry.HostName;
                }
            } catch (Exception e) {
                Logger.Error("Failed to lookup '" + address + "' from DNS", e);
            }
            return result;
        }

        /// <summary>
        /// Returns the host/domain name for an ip address
        /// Will return local host computer name when address is 0.0.0.0
        /// Returns null when address is null.        
        /// </summary>
        public static string GetHostName(IPAddress address) {
            if (null == address) {
                Logger.Warning("IPAddress is 'null'");
                return null;
            }
            if (address.Equals(IPAddress.Any)) {
                // When connecting to 0.0.0.0 we will connect to the local machine
                return LocalHost.GetInstance().GetHostName();
            } else {
                // Try to do a reverse DNS lookup with this address
                return ReadHostNameFromDns(address);
            }
        }

        /// <summary>
        /// Returns the ip addresses for a host/domain name        
        /// Returns an empty array if the host was not found
        /// </summary>
        private static IPAddress[] GetIPAddresses(string host) {
            // NOTE: this is a dirty fix that makes IPRefresh happy when using LISTEN_IPADDRESS="localhost"
            string s = host.Equals("localhost") ? "" : host;
            // Any resolution failure gives an empty array instead of an exception.
            try {
                return Dns.GetHostAddresses(s);
            } catch (Exception) {
                Logger.Warning("Can't resolve host " + s);
            }
            return new IPAddress[] { };
        }

        /// <summary>
        /// Returns the as an IPv4-address
        /// Will return 127.0.0.1 (loopback) in the unlikely/impossible case that local host is null
        /// </summary>
        public static IPAddress GetIPv4Address(string host) {
            // A null host gives null, whereas an empty host counts as local host.
            if (null == host) {
                return null;
            }

            IPAddress address;
            if (IsLocalHost(host)) {
                address = LocalHost.GetInstance().GetIPv4Address();
                if (null == address) {
                    Logger.Warning("Couldn't obtain IP address for local host - using loopback");
                    address = IPAddress.Loopback;
                }
                return address;
            }

            IPAddress[] addresses = GetIPAddresses(host);
            // Only the first IPv4 address is used; when the host has only IPv6 addresses, null is
            // returned.
            foreach (IPAddress curAddress in addresses) {
                if (curAddress.AddressFamily == AddressFamily.InterNetwork) {
                    return curAddress;
                }
            }
            return null;
        }

        /// <summary>
        /// Indicates whether an ip address responds to pings (sent from this machine)
        /// </summary>
        public static bool IsMachineResponding(IPAddress ipAddress) {
            bool result = false;
            try {
                Ping ping = new Ping();
                // Any exception from the ping is logged and gives false; otherwise the result is
                // true only for a successful reply.
                PingReply pingReply = ping.Send(ipAddress);
                result = pingReply.Status == IPStatus.Success;
            } catch (Exception e) {
                Logger.Error(e);
            }
            return result;
        }

        /// <summary>
        /// Indicates whether both host names refer to the same machine (is the same host)
        /// The flag allowDNSLookup can be used to avoid or actively promote DNS lookups
        /// </summary>
        public static bool IsHostIdentical(string host1, string host2, bool allowDNSLookup) {

            // Try ignoring case - this works for equal machine names
            if (Strings.EqualsIgnoreCase(host1, host2)) {
                return true;
            }

            // Placed after the case-insensitive test, so two nulls count as identical but a single
            // null does not.
            if (null == host1 || null == host2) {
                return false;
            }

            // Only the part before the first dot is kept: "build01.corp.local" and "BUILD01" count
            // as the same host.
            string name1 = NameWithoutDomain(host1);
            string name2 = NameWithoutDomain(host2);

            // Try ignoring case again, without the domain - this works for equal machine names in the same domain
            if (Strings.EqualsIgnoreCase(name1, name2)) {
                return true;
            }

            // Comparing names failed. Try comparing IP addresses. These are very reliable, except for DHCP assigned NICs.
            // Note that this one is only allowed for IPv4 IP addresses as the rest of the AutomationCore only supports IPv4 for this.
            if (allowDNSLookup) {
                // Passing false here lets IsLocalHost call this method without triggering DNS
                // lookups.
                IPAddress ipAddress1 = GetIPv4Address(host1);
                IPAddress ipAddress2 = GetIPv4Address(host2);
                if (null != ipAddress1 && null != ipAddress2 && ipAddress1.Equals(ipAddress2)) {
                    return true;
                }
            }
            return false;
        }

        private static string NameWithoutDomain(string host) {
            // A string with no dot is returned whole; an empty string stays empty.
            // An address literal is returned whole, since its dots do not separate a domain.
            IPAddress literal;
            if (IPAddress.TryParse(host, out literal)) {
                return host;
            }
            return host.Split(new char[] { '.' })[0];
        }

        /// <summary>
        /// Indicates whether a host name refers to the local machine (is this host)
        /// Returns true when the host name is empty, false when it is null
        /// </summary>        
        public static bool IsLocalHost(string host) {
            // Protect against null strings
            if (null == host) {
                return false;
            }

            // Blank or whitespace-only names count as the local machine.
            if (host.Trim().Length == 0) {
                return true;
            }

            // Check for "localhost" (may be aliased)
            if (NetUtilities.IsHostIdentical(host, "localhost", false)) {
                return true;
            }

            // Check for local host name (may be aliased)
            if (NetUtilities.IsHostIdentical(LocalHost.GetInstance().GetHostName(), host, false)) {
                return true;
            }
            return false;
        }
    }
}
