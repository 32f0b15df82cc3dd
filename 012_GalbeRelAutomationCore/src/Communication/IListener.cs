using System.Net;
using System.Net.Sockets;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore.Communication
{
    /// <summary>
    /// The minimum set of methods to be implemented by a listener that
    /// listens on a given port.
    /// </summary>
    public interface IListener : IDisposable2
    {
        /// <summary>
        /// Listener's endpoint
        /// </summary>
        MessageEndPoint EndPoint { get; }

        /// <summary>
        /// Returns whether the listener is listening for connections.
        /// </summary>
        bool IsListening { get;}

        /// <summary>
        /// This is the method that should be called when listening for connections.
        /// </summary>
        /// <param name="reader">An object that implements interface 
        /// IChannelReader</param>
        void Listen(IChannelReader reader);


        /// <summary>
        /// Sends a raw datagram-style message to an explicit endpoint, separate from the
        /// channel-based Listen. Returns the count reported by the implementation.
        /// </summary>
        int SendTo(byte[] message, int length, IPEndPoint remoteEndPoint);
    }
}
