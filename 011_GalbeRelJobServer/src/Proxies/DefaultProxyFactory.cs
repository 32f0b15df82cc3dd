/*
 * Hands out proxies of type T for a target given as a MessageEndPoint, Uri or string. Proxies
 * passed to RegisterProxy are looked up first by the target's string form. Otherwise a message
 * sender is built for the target and a new S is constructed around it. Singleton provides one
 * instance per closed T and S pair, and Initialize or the MessageSenderFactory setter must supply
 * the sender factory before the first unregistered lookup.
 */
using System;
using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Messaging.Client;
using GalbeRel.AutomationCore.Net;

namespace GalbeRel.JobServer.Proxies
{
/// <summary>
/// <c>ProxyFactory</c> offers the capability to create proxies for different <c>MessageEndPoint</c>s.
/// Created proxies are cached per target address.
/// </summary>
public class DefaultProxyFactory <T, S> : Singleton <DefaultProxyFactory <T, S>>, IInitializable, IProxyFactory <T>
where T : class
where S : T
{
    // +----------------------------------------------------------------+
    // | Constructors                                                   |
    // +----------------------------------------------------------------+
    
    public DefaultProxyFactory ()
    {
        // Keys are address strings, so an endpoint, a Uri and a plain string with the same
        // ToString text share one entry.
        proxyRegistry = new ObjectRegistry <string, IDisposable2> ();
    }
    
    public void Initialize ()
    {
        this.messageSenderFactory = DefaultXmlMessageSenderFactory.GetInstance();
    }

    // +----------------------------------------------------------------+
    // | IProxyFactory                                                  |
    // +----------------------------------------------------------------+
    
    public IXmlMessageSenderFactory MessageSenderFactory
    {
        get { return messageSenderFactory; }
        set { messageSenderFactory = value; }
    }
    
    public bool RegisterProxy <U> (MessageEndPoint messageEndPoint, U proxy) where U : T, IDisposable2
    {
        // A null endpoint becomes a null key, which is handed to Register as is.
        string address = messageEndPoint == null ? null : messageEndPoint.ToString();
        return RegisterProxy <U> (address, proxy);
    }
    
    public bool RegisterProxy <U> (Uri uri, U proxy) where U : T, IDisposable2
    {
        string address = uri == null ? null : uri.ToString();
        return RegisterProxy <U> (address, proxy);
    }

    public bool RegisterProxy <U> (string address, U proxy) where U : T, IDisposable2
    {
        return proxyRegistry.Register (address, proxy);
    }

    public T CreateProxy (MessageEndPoint messageEndPoint)
    {
        // Only proxies given to RegisterProxy are found here; a proxy built below is returned
        // without being registered, so each call for an unregistered target builds a new one.
        T registeredProxy = GetRegisteredProxy (messageEndPoint);
        if (registeredProxy != null)
        {
            return registeredProxy;
        }
        IXmlMessageSender messageSender = this.messageSenderFactory.CreateMessageSender (messageEndPoint);
        return CreateProxy (messageSender);
    }
    
    public T CreateProxy (Uri uri)
    {
        T registeredProxy = GetRegisteredProxy (uri);
        if (registeredProxy != null)
        {
            return registeredProxy;
        }
        IXmlMessageSender messageSender = this.messageSenderFactory.CreateMessageSender (uri);
        return CreateProxy (messageSender);
    }
    
    public T CreateProxy (string address)
    {
        T registeredProxy = GetRegisteredProxy (address);
        if (registeredProxy != null)
        {
            return registeredProxy;
        }
        IXmlMessageSender messageSender = this.messageSenderFactory.CreateMessageSender (address);
        return CreateProxy (messageSender);
    }
    
    // +----------------------------------------------------------------+
    // | Miscellaneous                                                  |
    // +----------------------------------------------------------------+
    
    private T GetRegisteredProxy (object obj)
    {
        // A null target skips the lookup, and an entry that is not a T also yields null through
        // the as cast, so the caller then builds a new proxy.
        T result = default(T);
        if (obj != null)
        {
            result = proxyRegistry.GetObject (obj.ToString()) as T;
        }
        return result;
    }
    
    private static T CreateProxy (IXmlMessageSender messageSender)
    {
        T result = default(T);
        if (messageSender != null)
        {
            // S needs a public constructor that takes the message sender, and a null sender gives
            // a null proxy instead.
            result = Activator.CreateInstance (typeof (S), messageSender) as T;
        }
        return result;
    }

    // +----------------------------------------------------------------+
    // | Data                                                           |
    // +----------------------------------------------------------------+

    private ObjectRegistry <string, IDisposable2> proxyRegistry;
    
    private IXmlMessageSenderFactory messageSenderFactory;
}
}
