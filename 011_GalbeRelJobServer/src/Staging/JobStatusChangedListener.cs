/*
 * Hosts an XML message server that receives job status change messages and hands them to a
 * status-change handler through a JobStatusChangedMessageHandler. CreateInstance builds the
 * server, but it handles messages only after Start attaches the handler. MessageEndPoint exposes
 * where the server can be reached.
 */
using System;

using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Communication;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Messaging.Server;
using GalbeRel.JobServer.Messaging;
using GalbeRel.JobServer.Types;

namespace GalbeRel.JobServer.Staging {
	internal class JobStatusChangedListener : IDisposable {
		private IJobStatusChangedHandler jobStatusChangedHandler;
		
		private XmlMessageServer xmlMessageServer;
		
		private JobStatusChangedListener(
                XmlMessageServer xmlMessageServer,
				IJobStatusChangedHandler jobStatusChangedHandler) {
				
			this.xmlMessageServer = xmlMessageServer;
            this.jobStatusChangedHandler = jobStatusChangedHandler;
		}
        
        public static JobStatusChangedListener CreateInstance(string name, IJobStatusChangedHandler jobStatusChangedHandler, IListenerFactory listenerFactory) {
            JobStatusChangedListener instance = null;

            XmlMessageServer xmlMessageServer = XmlMessageServer.CreateInstance(
                name + " XML Messaging",
                listenerFactory,
                MessagePort.CreateSocketInstance(0),
                true);

            if (xmlMessageServer != null) {
                instance = new JobStatusChangedListener(
                    xmlMessageServer,
                    jobStatusChangedHandler);
            }
            // Null when the message server cannot be created.
            return instance;
        }

        public MessageEndPoint MessageEndPoint {
            get {
                if (xmlMessageServer == null) {
                    return null;
                }

                return xmlMessageServer.EndPoint;
            }
        }
        
        public bool Start() {
            // After Dispose the server is gone, and Start returns true without doing anything.
            bool result = true;

            if (xmlMessageServer != null) {
                result &= xmlMessageServer.Start(new JobStatusChangedMessageHandler(jobStatusChangedHandler));
            }

			return result;
        }
        
        public void Dispose() {
            if (xmlMessageServer != null) {
                xmlMessageServer.Dispose();
                // Clearing the field makes repeated Dispose calls harmless and makes
                // MessageEndPoint return null.
                xmlMessageServer = null;
            }            
        }
    }
}
