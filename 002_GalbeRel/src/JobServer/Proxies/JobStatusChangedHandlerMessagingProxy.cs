/*
 * Client-side IJobStatusChangedHandler that forwards each status event as a
 * JobStatusChangedRequest through the message sender it was given.
 */
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Messaging.Client;
using GalbeRel.AutomationCore.Messaging.Proxies;
using GalbeRel.AutomationCore.Net;
using GalbeRel.JobServer.Messaging;
using GalbeRel.JobServer.Standalone;

namespace GalbeRel.JobServer.Proxies
{
    /// <summary>
    /// A proxy used by messaging clients to communicate with a JobServer.
    /// </summary>
    public class JobStatusChangedHandlerMessagingProxy : AbstractMessagingProxy, IJobStatusChangedHandler
    {
        /// <summary>
        /// The static constructor registers the job server message types once, before the first
        /// instance is built.
        /// </summary>
        static JobStatusChangedHandlerMessagingProxy()
        {
            JobServerMessageInitializer.InitMessages();
        }

        /// <summary>
        /// Constructor, taking all relevant information
        /// </summary>
        public JobStatusChangedHandlerMessagingProxy(IXmlMessageSender sender)
            : base(sender)
        {
        }

        #region IJobStatusChangedHandler Members

        /// <summary>
        /// Returns true only when the reply is a JobStatusChangedResponse. A null reply or a reply
        /// of any other type gives false.
        /// </summary>
        public bool JobStatusChanged(JobStatusChangedEvent jobStatusChangedEvent)
        {
            JobStatusChangedRequest request = new JobStatusChangedRequest(jobStatusChangedEvent);
            JobStatusChangedResponse response = Send(request) as JobStatusChangedResponse;
            return response != null;
        }

        #endregion
    }
}
