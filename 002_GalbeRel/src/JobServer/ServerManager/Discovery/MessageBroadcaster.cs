/*
 * Background loop that, on each interval, sends a job-server status request from the discovery UDP
 * server to the broadcast address and to localhost, both on the configured port. It fetches the
 * server from its provider on every pass, so once the provider has released the server the loop
 * sends nothing.
 */
using System;
using System.Net;

using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Threading;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Messaging.Server;
using GalbeRel.JobServer.ServerManager;


namespace GalbeRel.JobServer.ServerManager.Discovery
{
    public class MessageBroadcaster : BackgroundLoop
    {
        public MessageBroadcaster(IXmlMessageServerProvider messageServerProvider, int sleepIntervalInSeconds, int broadcastPort) : base(sleepIntervalInSeconds)
        {
            this.messageServerProvider = messageServerProvider;
            this.broadcastPort = broadcastPort;
        }

        /// <summary>
        /// Always returns true, even after a failed send, because SendBroadcast logs errors instead
        /// of throwing them.
        /// </summary>
        protected override bool Action()
        {
            SendBroadcast();
            return true;
        }

        void SendBroadcast()
        {
            XmlMessageServer xmlMessageServer = messageServerProvider != null ? messageServerProvider.UdpXmlMessageServer : null;

            // With no provider, or with a server already released, this pass is skipped quietly.
            if(xmlMessageServer == null)
            {
                return;
            }

            try
            {
                // Get the local job server status
                XmlMessage requestMessage = new GalbeRel.JobServer.Messaging.GetJobServerStatusRequest();
                
                if(xmlMessageServer != null)
                {
                    // Locks the server object so both sends complete without interleaving with any
                    // other code that locks the same server.
                    lock(xmlMessageServer)
                    {
                        IPEndPoint ipEndPointBroadcast = new IPEndPoint(IPAddress.Broadcast, broadcastPort); 
                        xmlMessageServer.SendMessage(requestMessage, ipEndPointBroadcast);

                        // Also sent straight to this machine's IPv4 localhost address, so a server
                        // on the same host is addressed directly and not only through the
                        // broadcast.
                        IPEndPoint ipEndPointLocalHost = new IPEndPoint(NetUtilities.GetIPv4Address("localhost"), broadcastPort);
                        xmlMessageServer.SendMessage(requestMessage, ipEndPointLocalHost);
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and swallowed so that one failed send does not end later
                // passes.
                Logger.Error(e);
            }
        }

        private int broadcastPort;
        private IXmlMessageServerProvider messageServerProvider;
    }
}
