/*
 * Discovers job servers on the network over UDP. JobServerFinder ties together three parts: a
 * discovery message server, a MessageBroadcaster that regularly sends status requests from that
 * server, and a JobServerPool that handles the messages the server receives. Start attaches the
 * pool as the handler before the broadcast loop begins, and Dispose stops the loop before closing
 * the message server. XmlMessageServerProvider owns the datagram message server and gives the
 * broadcaster access to it.
 */
using System;

using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Communication;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.AutomationCore.Messaging.Server;
using GalbeRel.JobServer.Proxies;

namespace GalbeRel.JobServer.ServerManager.Discovery
{
    public class JobServerFinder
    {
        public static JobServerFinder CreateInstance(int sleepIntervalInSeconds, int broadcastPort)
        {
            // Falls back to a fixed default display name.
            return CreateInstance("GalbeRel Job Server", sleepIntervalInSeconds, broadcastPort);
        }

        public static JobServerFinder CreateInstance(string displayName, int sleepIntervalInSeconds, int broadcastPort)
        {
            XmlMessageServerProvider provider = new XmlMessageServerProvider(displayName);
            return new JobServerFinder(provider, sleepIntervalInSeconds, broadcastPort);
        }

        private JobServerFinder(XmlMessageServerProvider messageServerProvider, int sleepIntervalInSeconds, int broadcastPort)
        {
            // The broadcaster and the pool never reference each other. The broadcaster sends
            // through the provider's server, and messages arriving on that server go to the pool
            // once Start has attached it.
            this.serverFinder = new MessageBroadcaster(messageServerProvider, sleepIntervalInSeconds, broadcastPort);
            this.messageServerProvider = messageServerProvider;

            // The pool gets its proxies from a process-wide singleton factory.
            this.serverPool = new JobServerPool(Singleton<DefaultProxyFactory<IJobServer, JobServerMessagingProxy>>.GetInstance());
        }
        
        public void Start()
        {
            // Starting the provider first puts a handler in place before the first broadcast goes
            // out.
            if(messageServerProvider != null) 
            {
                this.messageServerProvider.Start(serverPool);
            }
            this.serverFinder.Start();    
        }
        
        /// <summary>
        /// After Dispose the provider is null, so a later Start skips it and a second Dispose only
        /// disposes the broadcaster again.
        /// </summary>
        public void Dispose()
        {
            serverFinder.Dispose();
            if(messageServerProvider != null) 
            {
                messageServerProvider.Dispose();
                messageServerProvider = null;
            }
        }
        
        public JobServerPool JobServerPool 
        {
            get {return serverPool;}
        }

        private MessageBroadcaster serverFinder;
        private JobServerPool serverPool;
        private XmlMessageServerProvider messageServerProvider;
    }
    
    #region class XmlMessageServerProvider
    
    class XmlMessageServerProvider : IXmlMessageServerProvider
    {
        internal XmlMessageServerProvider(string displayName)
        {
            // Port number 0 is passed for the datagram port, and the display name gets a "
            // Discovery" suffix.
            this.udpMessageServer = XmlMessageServer.CreateInstance(displayName + " Discovery", Singleton<DefaultListenerFactory>.GetInstance(), MessagePort.CreateDatagramInstance(0), true);
        }
         
        public void Start(GalbeRel.AutomationCore.Messaging.IXmlMessageHandler messageHandler)
        {
            if(udpMessageServer != null)
            {
                udpMessageServer.Start(messageHandler);
            }
        }     
        
        public void Dispose()
        {
            // Setting the server to null makes Dispose repeatable and makes the broadcaster's next
            // pass return early.
            if(udpMessageServer != null)
            {
                udpMessageServer.Dispose();
                udpMessageServer = null;
            }
        }

        public XmlMessageServer XmlMessageServer
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public XmlMessageServer UdpXmlMessageServer
        {
            get { return udpMessageServer; }
        }
      
        XmlMessageServer udpMessageServer;
    }
    #endregion
}
