/*
 * Routes incoming XML messages to the job server: a request that can run against
 * IJobStatusChangedHandler or IJobServer is executed on the wrapped server object and its reply is
 * returned, while any other message falls through to BasicMessageHandler. The static constructor
 * registers the message types once, before the first handler is built.
 */
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.JobServer.Messaging
{
    public class JobServerMessageHandler : BasicMessageHandler
    {
        private IJobServer jobServer;

        static JobServerMessageHandler()
        {
            JobServerMessageInitializer.InitMessages();
        }

        public JobServerMessageHandler(IJobServer jobServer)
            : base(jobServer)
        {
            this.jobServer = jobServer;
        }

        public override bool CanHandle(XmlMessage message)
        {
            // Checked first, so a request implementing both interfaces is treated as a
            // status-change request, matching the order in MessageReceived.
            if (message is IExecutableXmlRequest<IJobStatusChangedHandler>)
                return true;

            if (message is IExecutableXmlRequest<IJobServer>)
                return true;

            return base.CanHandle(message);
        }

        public override XmlMessage MessageReceived(XmlMessage message)
        {
            // request messages executable on jobStatusChangedHandler
            IExecutableXmlRequest<IJobStatusChangedHandler> executableXmlRequest1
                 = message as IExecutableXmlRequest<IJobStatusChangedHandler>;

            if (executableXmlRequest1 != null)
            {
                // The cast assumes the server passed to the constructor also implements
                // IJobStatusChangedHandler; otherwise it throws InvalidCastException.
                return executableXmlRequest1.Execute((IJobStatusChangedHandler)jobServer);
            }

            // request messages executable on jobServer
            IExecutableXmlRequest<IJobServer> executableXmlRequest2
                = message as IExecutableXmlRequest<IJobServer>;

            if (executableXmlRequest2 != null)
            {
                return executableXmlRequest2.Execute(jobServer);
            }

            return base.MessageReceived(message);
        }

        public override void MessageSent(XmlMessage message)
        {
            base.MessageSent(message);
        }
    }
}
