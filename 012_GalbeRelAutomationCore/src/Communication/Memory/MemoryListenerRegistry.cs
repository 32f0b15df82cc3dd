using System;

namespace GalbeRel.AutomationCore.Communication.Memory
{
    /// <summary>
    /// Registry for MemoryListener instances.
    /// </summary>
    /// <remarks>Singleton.</remarks>
    public class MemoryListenerRegistry : Singleton<MemoryListenerRegistry>
    {
        /// <summary>
        /// Maps ports to listeners.
        /// </summary>
        private ObjectRegistry<int, MemoryListener> listenerRegistry;

        /// <summary>
        /// Constructor.
        /// </summary>
        public MemoryListenerRegistry()
        {
            listenerRegistry = new ObjectRegistry<int, MemoryListener>();
        }

        /// <summary>
        /// Registers a listener.
        /// </summary>
        /// <param name="listener">The listener</param>
        public void RegisterListener(MemoryListener listener)
        {
            // Listeners are keyed by port, so registering a second listener on the same port
            // depends on how ObjectRegistry treats a duplicate key.
            listenerRegistry.Register(listener.EndPoint.Port, listener);
        }

        /// <summary>
        /// Retrieves the listener registered for the specified port.
        /// </summary>
        /// <param name="port">The port.</param>
        /// <returns>The listener, or null if no listener is associated with the port.</returns>
        public MemoryListener GetListener(int port)
        {
            return listenerRegistry.GetObject(port);
        }
    }
}
