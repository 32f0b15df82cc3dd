/*
 * Converts a socket's local or remote IP address into a MessageEndPoint. It also creates IPv4
 * sockets bound to a port on all interfaces.
 */
using System;
using System.Net;
using System.Net.Sockets;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore.Utilities {
    public static class SocketUtilities {
        /// <summary>
        /// The host name comes from the LocalHost singleton, not from the bound address; only the
        /// port and protocol come from the socket. A null socket, or one without an IP end point
        /// such as an unbound one, gives null.
        /// </summary>
        public static MessageEndPoint GetLocalEndPoint(Socket socket) {
            if (( ((socket == null) 
                        || ((socket.LocalEndPoint as IPEndPoint) == null)))) {
                return null;
            }
            IPEndPoint ipLocalEP = (socket.LocalEndPoint as IPEndPoint);
            int port = ipLocalEP.Port;
            String hostname = Singleton<LocalHost>.GetInstance().GetHostName();
            return MessageEndPoint.CreateInstance(socket.ProtocolType, hostname, port);
        }

        /// <summary>
        /// The host name is resolved from the peer's address by NetUtilities.GetHostName. The
        /// result is null when the socket is null or has no IP remote end point.
        /// </summary>
        public static MessageEndPoint GetRemoteEndPoint(Socket socket) {
            if (( ((socket == null) 
                        || ((socket.RemoteEndPoint as IPEndPoint) == null)))) {
                return null;
            }
            IPEndPoint ipLocalEP = (socket.RemoteEndPoint as IPEndPoint);
            int port = ipLocalEP.Port;
            String hostname = NetUtilities.GetHostName(ipLocalEP.Address);
            return MessageEndPoint.CreateInstance(socket.ProtocolType, hostname, port);
        }

        /// <summary>
        /// Tcp selects a stream socket and every other protocol a datagram socket. The socket is
        /// bound to IPAddress.Any on the port, and no Listen call is made here. Any exception, such
        /// as a port already in use, is logged and gives null.
        /// </summary>
        public static Socket CreateListeningSocket(ProtocolType protocolType, int port) {
            try {
                SocketType socketType = ((SocketType)((protocolType 
                                == ProtocolType.Tcp) 
                                ? SocketType.Stream : SocketType.Dgram));
                Socket listenSocket =
                        new Socket(AddressFamily.InterNetwork, socketType, protocolType);
                IPEndPoint desiredEP = new IPEndPoint(IPAddress.Any, port);
                listenSocket.Bind(desiredEP);
                return listenSocket;
            } catch (Exception ex) {
                Logger.Error(ex.ToString());
                return null;
            }
        }
    }
}
