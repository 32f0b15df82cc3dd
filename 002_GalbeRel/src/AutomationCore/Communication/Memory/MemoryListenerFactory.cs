/*
 * Creates in-memory listeners for memory ports and registers each one with the shared listener
 * registry, assigning a port number when the port asks for none.
 */
using System;

using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Net;

namespace GalbeRel.AutomationCore.Communication.Memory
{
	public class MemoryListenerFactory : Singleton<MemoryListenerFactory>
	{
		private int freePort;

		public MemoryListenerFactory()
		{
			freePort = 1024;
		}

		public bool IsSupported(MessagePort messagePort)
		{
			return messagePort != null && messagePort.IsMemoryPort;
		}

		public MemoryListener CreateListener(string name, MessagePort messagePort)
		{
			MemoryListener listener = null;
			if(IsSupported(messagePort)) {

				int port = messagePort.Port;
				if(port == 0) {
					// Port 0 means that any port will do; the pre-increment makes the first
					// assigned port 1025, then 1026, counted by this factory instance.
					port = ++freePort;
				}

				listener = new MemoryListener(name, port);

				// register (register will remove old listeners with same name)
				Singleton<MemoryListenerRegistry>.GetInstance().RegisterListener(listener);
			}
			return listener;
		}
	}
}
