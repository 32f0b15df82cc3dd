/*
 * Process-wide table of in-memory listeners, keyed by the port of each listener's endpoint.
 * Registering a listener on a port that is already taken is refused by the underlying registry,
 * and that result is dropped here. A listener that has been disposed drops out of the table, and
 * GetListener then returns null for its port.
 */
using System;
using System.Net;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Communication.Memory
{
	public class MemoryListenerRegistry : Singleton<MemoryListenerRegistry>
	{
		// Constructor ////////////////////////////////////////////////////////

		public MemoryListenerRegistry()
		{
			listenerRegistry = new ObjectRegistry<int, MemoryListener>();
		}

		// Public interface ///////////////////////////////////////////////////

		public void RegisterListener(MemoryListener listener)
		{
			listenerRegistry.Register(listener.EndPoint.Port, listener);
		}

		public MemoryListener GetListener(int port)
		{
			return listenerRegistry.GetObject(port);
		}

		// Member variables ///////////////////////////////////////////////////

		ObjectRegistry<int, MemoryListener> listenerRegistry;
	}
}
