/*
 * Builds listeners for message ports that report themselves as socket ports. It opens a listening
 * socket on the port, using TCP or UDP as the port says, and wraps that socket in the matching
 * listener class. CreateListener returns null when the port is null or not a socket port, when no
 * socket could be created, or when the port is neither TCP nor UDP.
 */
using System.Net.Sockets;

using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Threading;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Communication.Sockets {
    /// <summary>
    /// ListenerFactory specialized on TCP listeners
    /// </summary>
    public class SocketListenerFactory : Singleton<SocketListenerFactory> {

        public bool IsSupported(MessagePort messagePort) {
            return (null != messagePort) && messagePort.IsSocketPort;
        }

        public AbstractSocketListener CreateListener(string name, MessagePort messagePort, bool openFirewall) {
            AbstractSocketListener result = null;
            if (IsSupported(messagePort)) {
              // Any socket port that is not TCP gets a UDP socket here, but a listener is only
              // built if IsUdpPort also holds.
              ProtocolType protocolType = messagePort.IsTcpPort ? ProtocolType.Tcp : ProtocolType.Udp;
              Socket socket = SocketUtilities.CreateListeningSocket(protocolType, messagePort.Port);
              if (socket != null) {
                if (messagePort.IsTcpPort) {
                  result = new TcpSocketListener(name, socket, openFirewall);
                } else if (messagePort.IsUdpPort) {
                  result = new UdpSocketListener(name, socket, openFirewall);
                }
              }
            }            
            return result;
        }
    }
}
