/*
 * Chooses a listener implementation for a message port by asking the socket factory first and then
 * the memory factory, returning null with a logged warning when neither supports the port.
 */
using System.Net.Sockets;

using GalbeRel.AutomationCore.Communication.Memory;
using GalbeRel.AutomationCore.Communication.Sockets;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Communication
{
	public class DefaultListenerFactory : Singleton<DefaultListenerFactory>, IListenerFactory
	{
		public virtual IListener CreateListener(string name, MessagePort messagePort, bool openFirewall)
		{
			IListener listener = null;
			// The socket check comes first, so a port that both factories accept gets a socket
			// listener, and openFirewall takes effect only on this branch.
			if(SocketListenerFactory.GetInstance().IsSupported(messagePort)) {
				listener = SocketListenerFactory.GetInstance().CreateListener(name, messagePort, openFirewall);
			}
			else if(MemoryListenerFactory.GetInstance().IsSupported(messagePort)) {
				listener = MemoryListenerFactory.GetInstance().CreateListener(name, messagePort);
			}
			else {
				Logger.Warning("Unsupported protocol " + messagePort.Protocol);
			}
			return listener;
		}
	}
}
