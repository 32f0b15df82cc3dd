using System;
using System.Xml.Serialization;
using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Messaging.Client;
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.JobServer.Proxies
{
    /// <summary>
    /// Proxy factory API.
    /// </summary>
    /// <typeparam name="T">The type of the proxied interface.</typeparam>
    public interface IProxyFactory<T>
    {
        /// <summary>
        /// Gets or sets the message sender factory used to create the connection to a message server addressed by its end point uri.
        /// </summary>
        /// <value>The message sender factory.</value>
        IXmlMessageSenderFactory MessageSenderFactory { get; set; }

        /// <summary>
        /// Registers a remoting proxy using the given address.
        /// </summary>
        /// <param name="address">The object's address.</param>
        /// <param name="proxy">The remoting proxy.</param>
        /// <returns>Whether a proxy with the given address already existed.</returns>
        bool RegisterProxy<U>(string address, U proxy)
            where U : T, IDisposable2;

        /// <summary>
        /// Registers a proxy using the given URI.
        /// </summary>
        /// <param name="uri">The object's server URI.</param>
        /// <param name="proxy">The proxy.</param>
        /// <returns>Whether a proxy with the given URI already existed.</returns>
        bool RegisterProxy<U>(Uri uri, U proxy)
            where U : T, IDisposable2;

        /// <summary>
        /// Registers a proxy using the given message end point.
        /// </summary>
        /// <param name="messageEndPoint">The message end point.</param>
        /// <param name="proxy">The proxy.</param>
        /// <returns>Whether a proxy with the given message end point already existed.</returns>
        bool RegisterProxy<U>(MessageEndPoint messageEndPoint, U proxy)
            where U : T, IDisposable2;

        /// <summary>
        /// Creates a remoting proxy for the remote object identified by the given address.
        /// </summary>
        /// <param name="address">The server's address</param>
        /// <returns>The remoting proxy</returns>
        T CreateProxy(string address);

        /// <summary>
        /// Creates a local proxy for the object identified by the given server URI.
        /// </summary>
        /// <param name="uri">The local object's server URI</param>
        /// <returns>The corresponding server proxy</returns>
        T CreateProxy(Uri uri);

        /// <summary>
        /// Creates a local proxy for the object identified by the given message end point.
        /// </summary>
        /// <param name="messageEndPoint">The local object's message end point</param>
        /// <returns>The corresponding server proxy</returns>
        T CreateProxy(MessageEndPoint messageEndPoint);
    }
}
