/*
 * Creates socket listeners for TCP or UDP message ports. It opens a listening socket on the port's
 * number and wraps it in the matching listener type, passing on the firewall flag. An unsupported
 * port or a failed socket creation results in null.
 */
using System.Net.Sockets;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Communication.Sockets
{
    public class SocketListenerFactory : Singleton<SocketListenerFactory>
    {
        public bool IsSupported(MessagePort messagePort)
        {
            return (messagePort != null && messagePort.IsSocketPort);
        }

        public AbstractSocketListener CreateListener(string name, MessagePort messagePort, bool openFirewall)
        {
            AbstractSocketListener listener = null;
            if (IsSupported(messagePort))
            {
                // Any socket port that is not TCP gets a UDP socket.
                ProtocolType protocolType =
                    messagePort.IsTcpPort ? 
                      ProtocolType.Tcp 
                    : ProtocolType.Udp;
                Socket socket = SocketUtilities.CreateListeningSocket(protocolType, messagePort.Port);
                if (socket != null)
                {
                    if (messagePort.IsTcpPort)
                    {
                        listener = new TcpSocketListener(name, socket, openFirewall);
                    }
                    else if (messagePort.IsUdpPort)
                    {
                        listener = new UdpSocketListener(name,  socket, openFirewall);
                    }
                }
            }
            return listener;
        }
    }
}
