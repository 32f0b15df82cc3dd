namespace GalbeRel.AutomationCore.Communication
{
    using GalbeRel.AutomationCore.Net;


    /// <summary>
    /// A factory capable of returning the correct type of listner for the port 
    /// specified
    /// </summary>
    public interface IListenerFactory
    {
        /// <summary>
        /// Accepts a port and optional name and returns a newly created 
        /// IListener instance.
        /// </summary>
        /// <param name="name">An optional friendly name for the listener</param>
        /// <param name="messagePort">Port to listen on</param>
        /// <param name="openFirewall">[in] If true, modify the firewall to allow opening the port.</param>
        /// <returns>A listener instance that listens to the port specified.</returns>
        IListener CreateListener(string name, MessagePort messagePort, bool openFirewall);
    }
}
