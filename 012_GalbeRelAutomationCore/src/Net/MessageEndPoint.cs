/*
 * Describes a messaging endpoint as a protocol, a port and a host name, serializable as XML
 * attributes. The host's IPv4 address is resolved on the first read of IPAddressString and cached,
 * and the Uri forms are built on either the name or that address. Equality and hashing use the
 * protocol, the port and the host name without regard to case, and ignore the resolved address.
 * The CreateInstance creators check the protocol and host before constructing.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Xml.Serialization;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Net
{
	[Serializable]
	public class MessageEndPoint : MessagePort
    {
		private string hostname;
		private string ipAddressString;

		#region Constructors

		public MessageEndPoint()
		{}

		private MessageEndPoint(string protocol, string hostname, int port)
			: base(protocol, port)
		{
			this.hostname = hostname;
		}

		#endregion

		#region Properties and Methods

		[XmlAttribute("Host")]
		public string Hostname
		{
			get { return this.hostname; }
			set { this.hostname = value; }
		}

		[XmlAttribute("IPAddress")]
		public string IPAddressString
		{
			get {
				// A failed lookup leaves the field null, so later reads try again. Setting the
				// property, as XML deserialization does, skips resolution entirely.
				if (ipAddressString == null)
				{
					IPAddress address = NetUtilities.GetIPv4Address(hostname);
					if (address != null) {
						ipAddressString = address.ToString();
					}
				}
				return ipAddressString;
			}
			set { ipAddressString = value; }
		}

		[XmlIgnore]
		public bool IsIPAddressSet
		{
			// True once an address was assigned or a read of IPAddressString resolved one, so
			// reading that property can change this result.
			get { return (ipAddressString != null); }
		}

		[XmlIgnore]
		public IPAddress IPAddress
		{
			get {
				string ipAddressString = IPAddressString;

				if (ipAddressString != null)
				{
					try {
						IPAddress ipAddress = IPAddress.Parse(ipAddressString);
						return ipAddress;
					}
					catch (Exception ex) {
						Logger.Error(ex);
					}
				}
				return null;
			}
		}

		[XmlIgnore]
		public Uri Uri
		{
			get {
				UriBuilder builder = new UriBuilder(Protocol, hostname, Port);
				return builder.Uri;
			}
		}

		[XmlIgnore]
		public Uri IpUri
		{
			get {
				// Goes through IPAddressString, so building this Uri may trigger a DNS lookup.
				UriBuilder builder = new UriBuilder(Protocol, IPAddressString, Port);
				return builder.Uri;
			}
		}

		public override string ToString()
		{
			if (this.hostname == null) { return ""; }

			return Uri.ToString();
		}

		public override int GetHashCode()
		{
			// The name is lowercased so the hash agrees with the case-insensitive host comparison
			// in Equals.
			int hostnameHash = (hostname != null) ? this.hostname.ToLower().GetHashCode() : 0;
			return base.GetHashCode() ^ hostnameHash;
		}
		
		public override bool Equals(object other)
		{
			if (this == other) { return true; }
			MessageEndPoint otherMessageEndPoint = other as MessageEndPoint;

			if (otherMessageEndPoint == null) { return false; }
			// Protocol and port are compared through MessagePort.Equals before the host.
			if (!base.Equals(other)) { return false; }
			if (!Strings.EqualsIgnoreCase(this.hostname, otherMessageEndPoint.Hostname)) { return false; }

			return true;
		}
		
		#endregion

		#region Static Creators

		public static MessageEndPoint CreateInstance(string protocol, string hostname, int port)
		{
			if (!IsProtocolSupported(protocol))
			{
				Logger.Error("Unsupported protocol " + protocol);
				return null;
			}

			if (Strings.IsEmpty(hostname))
			{
				Logger.Error("Empty hostname");
				return null;
			}

			return new MessageEndPoint(protocol, hostname, port);
		}

		public static MessageEndPoint CreateInstance(Uri uri)
		{
			if (uri == null) { return null; }

			int port = ( uri.Port == -1 ) ? 0 : uri.Port;

			return CreateInstance(uri.Scheme, uri.Host, port);
		}

		public static MessageEndPoint CreateInstance(string uriString)
		{
			if (uriString == null) { return null; }

			try {
				UriBuilder uriBuilder = new UriBuilder(uriString);
				return CreateInstance(uriBuilder.Uri);
			}
			catch (Exception ex) {
				Logger.Error(ex);
			}
			return null;
		}		
		
        public static MessageEndPoint CreateInstance(ProtocolType protocolType, string hostname, int port)
		{
			string uriScheme = GetUriScheme(protocolType);
			return CreateInstance(uriScheme, hostname, port);
		}

        /// <summary>
        /// Unlike CreateInstance, the socket and memory creators check neither protocol nor host,
        /// so a null or empty host is accepted.
        /// </summary>
        public static MessageEndPoint CreateSocketInstance(string hostname)
		{
			return CreateSocketInstance(hostname, 0);
		}

		public static MessageEndPoint CreateSocketInstance(string hostname, int port)
		{
			return new MessageEndPoint(MessagePort.SOCKET, hostname, port);
		}
		
		public static MessageEndPoint CreateMemoryInstance(string hostname, int port)
		{
			return new MessageEndPoint(MessagePort.MEMORY, hostname, port);
		}
		#endregion
	}
}
