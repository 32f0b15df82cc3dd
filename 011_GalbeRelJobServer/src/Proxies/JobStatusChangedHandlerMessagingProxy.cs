/*
 * Forwards job status change events to a remote handler as XML messages, registering the job
 * server message types in the static constructor before first use.
 */
using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Messaging.Client;
using GalbeRel.AutomationCore.Messaging.Proxies;
using GalbeRel.JobServer.Messaging;

namespace GalbeRel.JobServer.Proxies
{
    public class JobStatusChangedHandlerMessagingProxy : AbstractMessagingProxy, IJobStatusChangedHandler
    {
        static JobStatusChangedHandlerMessagingProxy()
        {
            JobServerMessageInitializer.InitMessages();
        }

        public JobStatusChangedHandlerMessagingProxy(IXmlMessageSender sender)
            : base(sender)
        {
        }

        public bool JobStatusChanged(JobStatusChangedEvent jobStatusChangedEvent)
        {
            JobStatusChangedRequest request = new JobStatusChangedRequest(jobStatusChangedEvent);
            JobStatusChangedResponse response = this.Send(request) as JobStatusChangedResponse;
            // True only means a response of the expected type came back; its contents are not
            // inspected.
            return !(response == null);
        }
    }
}
