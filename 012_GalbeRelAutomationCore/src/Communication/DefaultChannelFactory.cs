/*
 * Builds a client channel by endpoint kind. Socket endpoints get a connected SocketChannel, and
 * memory endpoints get a MemoryChannel bound to the listener registered on that port. A null
 * endpoint or an unsupported protocol yields null, and either branch can also return null when
 * connecting fails or no listener is found.
 */
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Communication.Sockets;
using GalbeRel.AutomationCore.Communication.Memory;

namespace GalbeRel.AutomationCore.Communication
{
    public class DefaultChannelFactory : Singleton<DefaultChannelFactory>, IChannelFactory
    {
        public virtual IChannel CreateChannel(string name, MessageEndPoint remoteEndPoint)
        {
            IChannel channel = null;
            if (remoteEndPoint != null)
            {
                if (remoteEndPoint.IsSocketPort)
                {
                    channel = SocketChannel.CreateInstance(name, remoteEndPoint);
                }
                else if (remoteEndPoint.IsMemoryPort)
                {
                    channel = MemoryChannel.CreateInstance(name, remoteEndPoint);
                }
                else
                {
                    Logger.Warning("Unsupported protocol " + remoteEndPoint.Protocol);
                }
            }
            return channel;
        }
    }
}
