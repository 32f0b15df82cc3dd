/*
 * Owns an XML message server that receives messages and passes them to a
 * JobStatusChangedMessageHandler wrapping the given IJobStatusChangedHandler. The expected order
 * is CreateInstance, then reading MessageEndPoint so senders know where to connect, then Start,
 * and finally Dispose, which shuts the server down.
 */
using System;

using GalbeRel.AutomationCore.Communication;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Messaging.Server;
using GalbeRel.AutomationCore.Net;

using GalbeRel.JobServer.Messaging;

namespace GalbeRel.JobServer.Staging
{
    class JobStatusChangedListener
        : IDisposable
    { 
        /// <summary>
        /// Private; instances come only from CreateInstance.
        /// </summary>
        JobStatusChangedListener(XmlMessageServer xmlMessageServer,
            IJobStatusChangedHandler jobStatusChangedHandler)
        {
            this.xmlMessageServer = xmlMessageServer;
            this.jobStatusChangedHandler = jobStatusChangedHandler;
        }

        public static JobStatusChangedListener CreateInstance(
            string name, 
            IJobStatusChangedHandler jobStatusChangedHandler, 
            IListenerFactory listenerFactory)
        {
            JobStatusChangedListener instance = null;

            // The server is requested on port 0 rather than a fixed port, so the actual endpoint
            // has to be read back through MessageEndPoint; the name passed in is only used to
            // label the server.
            XmlMessageServer xmlMessageServer = 
                XmlMessageServer.CreateInstance(name + " XML Messaging", listenerFactory,
                    MessagePort.CreateSocketInstance(0), true);

            // When the server cannot be created the method returns null rather than a listener
            // without a server.
            if (xmlMessageServer != null)
            {
                instance = new JobStatusChangedListener(xmlMessageServer, jobStatusChangedHandler);
            }

            return instance;
        }

        public MessageEndPoint MessageEndPoint
        {
            get 
            { 
                // Null after Dispose.
                return xmlMessageServer != null ? xmlMessageServer.EndPoint : null; 
            }
        }

        public bool Start()
        {
            // With no server, for example after Dispose, Start reports success without doing
            // anything.
            bool success = true;
            if (xmlMessageServer != null)
            {
                // Each Start call builds a new handler around the same status-changed handler.
                JobStatusChangedMessageHandler messageHandler =
                    new JobStatusChangedMessageHandler(jobStatusChangedHandler);

                success &= xmlMessageServer.Start(messageHandler);
            }

            return success;
        }

        public void Dispose()
        {
            if (xmlMessageServer != null)
            {
                xmlMessageServer.Dispose();
                // Clearing the field makes a second Dispose a no-op and makes Start and
                // MessageEndPoint act as if there were no server.
                xmlMessageServer = null;
            }
        }

        // Data
        IJobStatusChangedHandler jobStatusChangedHandler;
        XmlMessageServer xmlMessageServer;
    }
}
