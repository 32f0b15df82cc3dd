/*
 * Represents a protocol name and a port number, and is the base of MessageEndPoint. Protocol names
 * are compared without regard to case in the Is*Port checks, in IsProtocolSupported and in Equals,
 * and the hash lowercases the name to match. Static helpers map socket ProtocolType values to
 * these names and create a port for each supported protocol.
 */
using System;
using System.Net.Sockets;
using System.Xml.Serialization;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Net
{
	public class MessagePort : ICloneable
    {
		/// <summary>
		/// Protocol values that also serve as URI schemes; "socket" pairs with TCP and "datagram"
		/// with UDP, per GetUriScheme and IsTcpPort/IsUdpPort.
		/// </summary>
		public static readonly string SOCKET = "socket";
		public static readonly string DATAGRAM = "datagram";
		public static readonly string MEMORY = "memory";

		private string protocol;
		private int port;

		#region Constructors

		public MessagePort()
		{}

		protected MessagePort(string protocol, int port)
		{
			this.protocol = protocol;
			this.port = port;
		}

		#endregion

		#region Properties and Methods

		[XmlAttribute("Protocol")]
		public string Protocol
		{
			get { return this.protocol; }
			set { this.protocol = value; }
		}

		[XmlAttribute("Port")]
		public int Port
		{
			get { return this.port; }
			set { this.port = value; }
		}

		/// <summary>
		/// True for both TCP (socket) and UDP (datagram) ports; memory ports are excluded.
		/// </summary>
		public bool IsSocketPort
		{
			get {
				return IsTcpPort || IsUdpPort;
			}
		}

		public bool IsTcpPort
		{
            get {
				return Strings.EqualsIgnoreCase(SOCKET, this.protocol);
			}
		}

		public bool IsUdpPort
		{
            get {
				return Strings.EqualsIgnoreCase(DATAGRAM, this.protocol);
			}
		}
		
		public bool IsMemoryPort
		{
            get {
				return Strings.EqualsIgnoreCase(MEMORY, this.protocol);
			}
		}
		
		public override int GetHashCode()
		{
            int protocolHash = (protocol != null) ? protocol.ToLower().GetHashCode() : 0;
			// Example: protocols "Socket" and "socket" with equal ports hash alike, just as Equals
			// treats them as equal.
			return protocolHash ^ port;
		}
		
		public override bool Equals(object other)
		{
			if (this == other) { return true; }
			MessagePort otherMessagePort = other as MessagePort;

			if (otherMessagePort == null) { return false; }
			if (otherMessagePort.port != this.port) { return false; }
            if (!Strings.EqualsIgnoreCase(otherMessagePort.protocol, this.protocol)) { return false; }

			return true;
		}
		
		public object Clone()
		{
			// A shallow copy; the fields here are a string and an int, so the copy shares no
			// mutable state with the original.
			return MemberwiseClone();
		}

		public static bool IsProtocolSupported(string protocol)
		{
			if (Strings.EqualsIgnoreCase(protocol, SOCKET)) { return true; }
			if (Strings.EqualsIgnoreCase(protocol, DATAGRAM)) { return true; }
			if (Strings.EqualsIgnoreCase(protocol, MEMORY)) { return true; }

			return false;
		}

		public static string GetUriScheme(ProtocolType protocolType)
		{
			switch (protocolType)
			{
				case ProtocolType.Tcp : return SOCKET;
				case ProtocolType.Udp : return DATAGRAM;
			}
				
			Logger.Warning("Unexpected protocol : " + protocolType);
			// Other protocol types fall back to the enum name, such as "Icmp", which
			// IsProtocolSupported rejects, so CreateInstance returns null for it.
			return protocolType.ToString();
		}

		public static MessagePort CreateSocketInstance(int port)
		{
			return new MessagePort(MessagePort.SOCKET, port);
		}

		public static MessagePort CreateDatagramInstance(int port)
		{
			return new MessagePort(MessagePort.DATAGRAM, port);
		}		
		
		public static MessagePort CreateMemoryInstance(int port)
		{
			return new MessagePort(MessagePort.MEMORY, port);
		}
		#endregion
	}
}
