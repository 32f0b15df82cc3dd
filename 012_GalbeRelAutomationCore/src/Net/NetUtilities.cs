/*
 * Static helpers for host names and addresses, built on System.Net DNS and ping. Names that refer
 * to this machine are resolved through the LocalHost singleton. Hosts count as identical by exact
 * match, by first label, or optionally by resolved IPv4 address, and IsLocalHost uses that
 * comparison against "localhost" and the local host name.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Net
{
	public static class NetUtilities
    {
		public static string ReadHostNameFromDns(IPAddress address)
		{
			string hostname = address.ToString();

			try {
				IPHostEntry hostEntry = Dns.GetHostEntry(address);
				if (hostEntry != null) {
					hostname = hostEntry.HostName;
				}
			}
			catch(Exception ex) {
				Logger.Error("Failed to lookup '" + address + "' from DNS", ex);
			}

			return hostname;
		}

		public static string GetHostName(IPAddress address)
		{
			if (address == null) {
				Logger.Warning("IPAddress is 'null'");
				return null;
			}

			if (address.Equals(IPAddress.Any)) {
				return LocalHost.GetInstance().GetHostName();
			}

			return ReadHostNameFromDns(address);
		}

		private static IPAddress[] GetIPAddresses(string host)
		{
			// we "heuristically" interpret 'localhost' as '' (v4 and v6)
			// when resolving host' IP addresses with .NET

			string dnsHost = (host.Equals("localhost")) ? "" : host;

			try {
				return Dns.GetHostAddresses(dnsHost);
			}
			catch (Exception) {
				Logger.Warning("Can't resolve host " + dnsHost);
			}

			return new IPAddress[0];
		}

		public static IPAddress GetIPv4Address(string host)
		{
			if (host == null) { return null; }

			if (IsLocalHost(host))
			{
				IPAddress address = LocalHost.GetInstance().GetIPv4Address();

				if (address == null)
				{
					Logger.Warning("Couldn't obtain IP address for local host - using loopback");
					address = System.Net.IPAddress.Loopback;
				}
				return address;
			}

			IPAddress[] ip_addrs = GetIPAddresses(host);

			// limit the results to IPv4 addresses :
			foreach (IPAddress ip_addr in ip_addrs)
			{
				if (ip_addr.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
				{
					return ip_addr;
				}
			}

			return null;
		}

		public static bool IsMachineResponding(IPAddress ipAddress)
		{
			bool isResponding = false;

			try
			{
				Ping pinger = new Ping();
				// A single ping; any exception counts as not responding.
				PingReply reply = pinger.Send(ipAddress);
				isResponding = (reply.Status == IPStatus.Success);
			}
			catch (Exception ex)
			{
				Logger.Error(ex);
			}

			return isResponding;
		}

		/// <summary>
		/// Names match if they are equal without regard to case, or if their first labels match
		/// (IP address literals excepted);
		/// "srv1.a.com" matches "srv1.b.org". Only when allowed does it fall back to comparing
		/// resolved IPv4 addresses.
		/// </summary>
		public static bool IsHostIdentical(string host1, string host2, bool allowDNSLookup)
		{
			if (Strings.EqualsIgnoreCase(host1, host2)) { return true; }
			if (host1 == null || host2 == null) {return false; }

			string baseName1 = NameWithoutDomain(host1);
			string baseName2 = NameWithoutDomain(host2);

			IPAddress literal;
			bool isAddressLiteral = IPAddress.TryParse(host1, out literal) || IPAddress.TryParse(host2, out literal);

			if (!isAddressLiteral && Strings.EqualsIgnoreCase(baseName1, baseName2)) { return true; }

			if (allowDNSLookup)
			{
				IPAddress address1 = GetIPv4Address(host1);
				IPAddress address2 = GetIPv4Address(host2);

				if (address1 != null && address2 != null && address1.Equals(address2)) {
					return true;
				}
			}
			return false;
		}

		private static string NameWithoutDomain(string host)
		{
			// Example: "srv1.a.com" gives "srv1"; a name without dots is returned whole.
			return host.Split('.')[0];
		}

		public static bool IsLocalHost(string host)
		{
			if (host == null) { return false; }

			// Null is not local, but an empty or whitespace-only name is.
			if (host.Trim().Length == 0) { return true; }

			// Matches "LOCALHOST" or "localhost.domain" by first label, then this machine's name
			// or any name sharing its first label; neither comparison does DNS, though fetching
			// the local name may do one lookup the first time.
			if (IsHostIdentical(host, "localhost", false)) { return true; }
			if (IsHostIdentical(LocalHost.GetInstance().GetHostName(), host, false)) { return true; }

			return false;
		}
	}
}
