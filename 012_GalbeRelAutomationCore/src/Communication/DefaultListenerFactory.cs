/*
 * Picks a listener factory for a message port, asking the socket factory first and the memory
 * factory second. When neither supports the port, it logs a warning and returns null.
 */
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Communication.Sockets;
using GalbeRel.AutomationCore.Communication.Memory;

namespace GalbeRel.AutomationCore.Communication
{
    public class DefaultListenerFactory : Singleton<DefaultListenerFactory>, IListenerFactory
    {
        public virtual IListener CreateListener(string name, MessagePort messagePort, bool openFirewall)
        {
            IListener listener = null;
            if (SocketListenerFactory.GetInstance().IsSupported(messagePort))
            {
                listener = SocketListenerFactory.GetInstance().CreateListener(name, messagePort, openFirewall);
            }
            else if (MemoryListenerFactory.GetInstance().IsSupported(messagePort))
            {
                // The memory factory takes no firewall flag, so openFirewall only affects socket
                // listeners.
                listener = MemoryListenerFactory.GetInstance().CreateListener(name, messagePort);
            }
            else
            {
                Logger.Warning("Unsupported protocol " + messagePort.Protocol);
            }
            return listener;
        }
    }
}
