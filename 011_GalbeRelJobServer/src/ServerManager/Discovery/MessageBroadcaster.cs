/*
 * Background loop that, on each iteration, sends a job server status request over UDP to a
 * broadcast endpoint and to localhost on the same port, using the UDP server held by the provider.
 * Responses are not handled here; they arrive through whatever handler the provider's server was
 * started with. Send failures are logged, and the loop keeps running.
 */
using System;
using GalbeRel.AutomationCore.Threading;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.JobServer.Messaging;
using GalbeRel.AutomationCore.Net;
using System.Net;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Messaging.Server;

namespace GalbeRel.JobServer.ServerManager.Discovery
{
   public class MessageBroadcaster : BackgroundLoop
   {
      #region Fields

      #region External references

      private IPAddress broadcastAddress;
      private int broadcastPort;
      private IXmlMessageServerProvider messageServerProvider;
      #endregion

      #endregion

      /// <summary>
      /// Defaults the target to the limited broadcast address, 255.255.255.255.
      /// </summary>
      public MessageBroadcaster(IXmlMessageServerProvider messageServerProvider, int sleepIntervalInSeconds, int broadcastPort)
         : this(messageServerProvider, sleepIntervalInSeconds, IPAddress.Broadcast, broadcastPort)
      {
      }

      public MessageBroadcaster(IXmlMessageServerProvider messageServerProvider, int sleepIntervalInSeconds, IPAddress broadcastAddress, int broadcastPort)
         : base(sleepIntervalInSeconds)
      {
         this.broadcastAddress = broadcastAddress;
         this.messageServerProvider = messageServerProvider;
         this.broadcastPort = broadcastPort;
      }

      // This method gets called for every loop iteration
      // If this method returns false, processing stops
      protected override bool Action()
      {
         SendBroadcast();
         // Returning true keeps the loop alive even after a failed send, because SendBroadcast
         // logs errors instead of throwing them.
         return true;
      }

      #region Private methods

      private void SendBroadcast()
      {
         XmlMessageServer udpMessageServer = this.messageServerProvider != null ? this.messageServerProvider.UdpXmlMessageServer : null;
         // When there is no server, because the provider is missing or already disposed, this
         // round is skipped quietly and the next iteration tries again.
         if (udpMessageServer == null)
         {
            return;
         }

         try
         {
            XmlMessage request = new JobServer.Messaging.GetJobServerStatusRequest();

            // Broadcast
            lock (udpMessageServer)
            {
               // Both sends run under a lock on the server object, so other code that locks the
               // same server cannot interleave with this round.
               IPEndPoint targetAddress = new IPEndPoint(broadcastAddress, broadcastPort);
               udpMessageServer.SendMessage(request, targetAddress);

               // Also send message to localhost for detecting servers that run on same machine
               IPEndPoint localhostAddress = new IPEndPoint(NetUtilities.GetIPv4Address("localhost"), broadcastPort);
               udpMessageServer.SendMessage(request, localhostAddress);
            }

         }
         catch (Exception ex)
         {
            Logger.Error(ex);
         }
      }

      #endregion

   }
}
