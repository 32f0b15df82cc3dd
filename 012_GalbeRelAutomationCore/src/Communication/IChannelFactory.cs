using GalbeRel.AutomationCore.Net;

namespace GalbeRel.AutomationCore.Communication
{
    /// <summary>
    /// A factory that given the friendly name of the endpoint and a socket creates a stream that
    /// implements the IChannel interface. 
    /// </summary>
    public interface IChannelFactory
    {
        /// <summary>
        /// Creates a channel with the name and the given endpoint 
        /// </summary>
        /// <returns>A channel to the connection made from a remote endpoint to the passed friendly name</returns>
        IChannel CreateChannel(string name, MessageEndPoint remoteEndPoint);
    }
}
