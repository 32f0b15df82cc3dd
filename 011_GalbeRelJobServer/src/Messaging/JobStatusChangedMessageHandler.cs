/*
 * Extends the basic message handler so that incoming JobStatusChangedRequest messages are executed
 * against a status-change handler. All other messages fall through to the base class.
 */
using System.Net.Sockets;

using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.JobServer;

namespace GalbeRel.JobServer.Messaging {
	public class JobStatusChangedMessageHandler : BasicMessageHandler {
        private IJobStatusChangedHandler jobStatusChangedHandler;
        
        static JobStatusChangedMessageHandler() {
            // Runs once before the type is first used, so the job server message types are
            // initialized before any handler instance exists.
            JobServerMessageInitializer.InitMessages();
		}

		public JobStatusChangedMessageHandler(IJobStatusChangedHandler jobStatusChangedHandler) :
            base(jobStatusChangedHandler) {

            this.jobStatusChangedHandler = jobStatusChangedHandler;
		}
		
		public override bool CanHandle(XmlMessage message) {
            if (message is JobStatusChangedRequest) {
                return true;
            }

            return base.CanHandle(message);
		}

		public override XmlMessage MessageReceived(XmlMessage message) {
            JobStatusChangedRequest jobStatusChangedRequest =
                message as JobStatusChangedRequest;
            
            if (jobStatusChangedRequest != null) {
				// The request applies itself to the handler, and its return value becomes this
				// method's reply message.
				return jobStatusChangedRequest.Execute(jobStatusChangedHandler);
            }
            
			return base.MessageReceived(message);
		}
		
		public override void MessageSent(XmlMessage message) {
			base.MessageSent(message);
		}
	}
}
