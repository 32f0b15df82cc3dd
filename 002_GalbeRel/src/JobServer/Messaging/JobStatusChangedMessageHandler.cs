using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.JobServer.Messaging
{
    public class JobStatusChangedMessageHandler : BasicMessageHandler
    {
        private IJobStatusChangedHandler jobStatusChangedHandler;

        /// <summary>
        /// Runs JobServerMessageInitializer.InitMessages once, before the first instance is
        /// created, so message setup always comes before any handling.
        /// </summary>
        static JobStatusChangedMessageHandler()
        {
            JobServerMessageInitializer.InitMessages();
        }

        /// <summary>
        /// Initializes a new instance of JobStatusChangedMessageHandler.
        /// </summary>
        public JobStatusChangedMessageHandler(IJobStatusChangedHandler jobStatusChangedHandler) : base(jobStatusChangedHandler)
        {
            this.jobStatusChangedHandler = jobStatusChangedHandler;
        }

        /// <summary>
        /// Defines whether or not a message can be handled by this instance.
        /// </summary>
        /// <param name="message">The message in question.</param>
        /// <returns>True, if the message can be handled by this object, false otherwise.</returns>
        public override bool CanHandle(XmlMessage message)
        {
            // Only JobStatusChangedRequest is claimed here; any other message is decided by the
            // base handler.
            if (message is JobStatusChangedRequest)
                return true;
            
            return base.CanHandle(message);
        }

        /// <summary>
        /// Handles the received message.
        /// </summary>
        /// <param name="message">The message to handle.</param>
        /// <returns>The response to the message.</returns>
        public override XmlMessage MessageReceived(XmlMessage message)
        {
            JobStatusChangedRequest request = message as JobStatusChangedRequest;
            if (request != null)
            {
                // The request runs itself against the handler, and whatever it returns is sent
                // back as the response.
                return request.Execute(jobStatusChangedHandler);
            }
            
            return base.MessageReceived(message);
        }
        
        public override void MessageSent(XmlMessage message)
        {
            base.MessageSent(message);
        }
    }
}
