/*
 * Hands out client proxies of interface T for a remote address. A proxy registered under the
 * address's text is reused; otherwise a new S is built around a message sender from the sender
 * factory. Registration and lookup share one registry keyed by the ToString form of an endpoint,
 * URI or plain string, so an address must give the same text both times for its registered proxy
 * to be found. Initialize or the MessageSenderFactory setter must run before an unregistered
 * address is resolved, because the factory field starts out null. The four empty subclasses bind
 * the generic pair to concrete interface and messaging-proxy types.
 */
using System;
using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Messaging.Client;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Printing;
using GalbeRel.AutomationCore.Messaging.Proxies;


namespace GalbeRel.JobServer.Proxies
{
    public class DefaultProxyFactory<T, S> : Singleton<DefaultProxyFactory<T, S>>, IInitializable, IProxyFactory<T>
                                                       where T : class  
                                                       where S : T
    {      
        private ObjectRegistry<string, IDisposable2> proxyRegistry;
        private IXmlMessageSenderFactory             messageSenderFactory;

        
        public DefaultProxyFactory() 
        {
            proxyRegistry = new ObjectRegistry<string, IDisposable2>();
        }

        public void Initialize()
        {
            messageSenderFactory = Singleton<DefaultXmlMessageSenderFactory>.GetInstance();
        }

        public IXmlMessageSenderFactory MessageSenderFactory
        {
            get { return messageSenderFactory; }
            set { messageSenderFactory = value; }
        }

        public bool RegisterProxy<U>(MessageEndPoint messageEndPoint, U proxy) where U : T, IDisposable2
        {
            // A null endpoint becomes a null key, which is handed to the registry unchanged.
            string key = (messageEndPoint != null) ? messageEndPoint.ToString() : null;
            return this.RegisterProxy<U>(key, proxy);
        }

        public bool RegisterProxy<U>(Uri uri, U proxy)  where U : T, IDisposable2
        {
            string key = (uri != null) ? uri.ToString() : null;
            return this.RegisterProxy<U>(key, proxy);
        }

        public bool RegisterProxy<U>(string address, U proxy)  where U : T, IDisposable2
        {
            return proxyRegistry.Register(address, proxy);
        }

        public T CreateProxy(MessageEndPoint messageEndPoint)
        {
            // A registered object that is not a T comes back from the lookup as null, so a new
            // proxy is built instead.
            T proxy = GetRegisteredProxy(messageEndPoint);
            if (proxy != null)
                return proxy;

            IXmlMessageSender messageSender = messageSenderFactory.CreateMessageSender(messageEndPoint);
            // This resolves to the private static overload that takes an IXmlMessageSender; it is
            // not a recursive call.
            return CreateProxy(messageSender);
        }

        public T CreateProxy(Uri uri)
        {
            T proxy = GetRegisteredProxy(uri);
            if (proxy != null)
                return proxy;

            IXmlMessageSender messageSender = messageSenderFactory.CreateMessageSender(uri);
            return CreateProxy(messageSender);
        }

        public T CreateProxy(string address)
        {
            T proxy = GetRegisteredProxy(address);
            if (proxy != null)
                return proxy;

            IXmlMessageSender messageSender = messageSenderFactory.CreateMessageSender(address);
            return CreateProxy(messageSender);
        }

        private T GetRegisteredProxy(Object obj)
        {
            T proxy = null;
            // Keys are compared as text: a Uri is looked up by uri.ToString(), exactly as
            // RegisterProxy stored it; a null address finds nothing.
            if (obj != null)
                proxy = proxyRegistry.GetObject(obj.ToString()) as T;
            return proxy;
        }
        
        private static T CreateProxy(IXmlMessageSender messageSender)
        {
            T proxy = null;
            // Activator needs S to have a public constructor that accepts the sender; a null
            // sender gives a null proxy and no construction is attempted.
            if (messageSender != null)
                proxy = Activator.CreateInstance(typeof(S), messageSender) as T;
            return proxy;            
        }
    }

    public class DefaultJobServerProxyFactory : DefaultProxyFactory<IJobServer, JobServerMessagingProxy>
    {
    }

    public class DefaultJobServerManagerProxyFactory : DefaultProxyFactory<ServerManager.IJobServerManager, JobServerManagerMessagingProxy>
    {
    }

    public class DefaultPrinterManagerProxyFactory : DefaultProxyFactory<IPrinterManager, PrinterManagerMessagingProxy>
    {
    }

    public class DefaultJobStatusChangedHandlerProxyFactory : DefaultProxyFactory<IJobStatusChangedHandler, JobStatusChangedHandlerMessagingProxy>
    {
    }
}
