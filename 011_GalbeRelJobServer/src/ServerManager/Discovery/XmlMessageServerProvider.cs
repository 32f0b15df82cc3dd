/*
 * Owns the UDP XML message server used for job server discovery. It is created at construction on
 * a datagram port with port number 0 and named after the display name plus " Discovery". Start
 * attaches the given handler. Dispose releases the server and clears the reference, after which
 * Start does nothing and UdpXmlMessageServer returns null.
 */
using System;
using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Communication;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Messaging.Server;
using GalbeRel.AutomationCore.Net;

namespace GalbeRel.JobServer.ServerManager.Discovery
{
   internal class XmlMessageServerProvider : IXmlMessageServerProvider
   {
      #region Fields

      private XmlMessageServer udpMessageServer;

      #endregion

      #region Constructor and destructor

      internal XmlMessageServerProvider(string displayName)
      {
         udpMessageServer = XmlMessageServer.CreateInstance(displayName + " Discovery",
                                                            Singleton<DefaultListenerFactory>.GetInstance(),
                                                            MessagePort.CreateDatagramInstance(0),
                                                            true);
      }

      #endregion

      #region Public methods

      public void Start(IXmlMessageHandler messageHandler)
      {
         if (udpMessageServer != null)
         {
            udpMessageServer.Start(messageHandler);
         }
      }

      public void Dispose()
      {
         if (udpMessageServer != null)
         {
            udpMessageServer.Dispose();
            // Clearing the field makes a second Dispose harmless and lets the broadcaster see null
            // and skip sending.
            udpMessageServer = null;
         }
      }

      public XmlMessageServer XmlMessageServer
      {
         get
         {
            throw new Exception("The method or operation is not implemented.");
         }
      }

      public XmlMessageServer UdpXmlMessageServer
      {
         get
         {
            return udpMessageServer;
         }
      }


      #endregion
   }

}
