/*
 * Read-only record of one open port: its protocol, port number and the rule or entry name, built
 * inside the assembly from the COM protocol enum.
 */
using System.Net.Sockets;
using GalbeRel.AutomationCore.Utilities;
using NetFwTypeLib;

namespace GalbeRel.AutomationCore.Firewall
{
    public class PortDescriptor
    {
        private ProtocolType protocolType;
        private int port;
        private string name;

        internal PortDescriptor(NET_FW_IP_PROTOCOL_ protocol, int port, string name)
        {
            // Protocols other than TCP and UDP leave protocolType at the enum's default value 0.
            if (protocol == NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP)
                protocolType = ProtocolType.Tcp;
            else if (protocol == NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP)
                protocolType = ProtocolType.Udp;

            this.port = port;
            this.name = name;
        }


        public ProtocolType ProtocolType
        {
            get { return protocolType; }
        }

        public int Port
        {
            get { return port; }
        }

        public string Name
        {
            get { return name; }
        }
    }
}
