/*
 * Wraps a connected TCP socket as a channel whose input and output share one NetworkStream,
 * created on first use. A channel is either built around a socket the caller already has or opened
 * by connecting to an endpoint over IPv4. A failed connection is logged at information level and
 * produces null instead of an exception. Flush ends the sending direction, and Dispose closes the
 * stream and then the socket.
 */
using System;
using GalbeRel.AutomationCore.Logging;
using System.Net.Sockets;
using System.Net;
using System.IO;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Communication.Sockets
{
    /// <summary>
    /// A TCP socket based communication channel.
    /// </summary>
    public class SocketChannel : AbstractChannel
    {
        private Socket socket;
        private NetworkStream stream;

        protected SocketChannel(String name, Socket socket)
            : base(name)
        {
            this.socket = socket;
        }

        internal static SocketChannel CreateInstance(String name, Socket socket)
        {
            if (socket == null)
            {
                return null;
            }
            return new SocketChannel(name, socket);
        }

        internal static SocketChannel CreateInstance(String name, MessageEndPoint remoteEndPoint)
        {
            Socket socket = null;
            try
            {
                // AddressFamily.InterNetwork limits outgoing connections to IPv4 addresses.
                socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                IPEndPoint endPoint = new IPEndPoint(remoteEndPoint.IPAddress, remoteEndPoint.Port);
                socket.Connect(endPoint);
            }
            catch (Exception e)
            {
                Logger.Information("Couldn't connect to " + remoteEndPoint.Uri.ToString() + " - Reason : " + e.Message);
                return null;
            }
            return CreateInstance(name, socket);
        }

        public override void Dispose()
        {
            // The base call only sets the disposed flag or warns, and the cleanup below runs
            // either way. On a repeated call both fields are already null, so nothing further
            // happens.
            base.Dispose();
            if (stream != null)
            {
                // The NetworkStream is built without taking ownership of the socket, so closing it
                // leaves the socket to the block below.
                stream.Close();
                stream = null;
            }
            if (socket != null)
            {
                try
                {
                    // Shutdown throws on a socket that is not connected. That is ignored, and the
                    // finally block closes the socket and clears the field.
                    socket.Shutdown(SocketShutdown.Both);
                }
                catch (SocketException)
                {
                }
                finally
                {
                    socket.Close();
                    socket = null;
                }
            }
        }

        private Stream GetStream()
        {
            if (stream == null && socket != null)
            {
                // InputStream and OutputStream both return this same instance, so reads and writes
                // share one stream.
                stream = new NetworkStream(socket);
            }
            return stream;
        }

        private static string GetEndPointName(MessageEndPoint endPoint)
        {
            if (endPoint == null)
            {
                return null;
            }
            return endPoint.ToString();
        }

        public override String LocalEndPointName
        {
            get
            {
                return GetEndPointName(SocketUtilities.GetLocalEndPoint(socket));
            }
        }

        public override String RemoteEndPointName
        {
            get
            {
                return GetEndPointName(SocketUtilities.GetRemoteEndPoint(socket));
            }
        }

        public override Stream InputStream
        {
            get
            {
                return GetStream();
            }
        }

        public override Stream OutputStream
        {
            get
            {
                return GetStream();
            }
        }

        public override void Flush()
        {
            if (socket != null)
            {
                // Shutting down the send side tells the peer that no more data follows. After
                // Flush the channel can still read a reply but can no longer write.
                socket.Shutdown(SocketShutdown.Send);
            }
        }
    }
}
