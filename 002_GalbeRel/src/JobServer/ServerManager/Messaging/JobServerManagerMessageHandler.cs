/*
 * Server-side handler that accepts any message executable against an IJobServerManager and runs it
 * on the manager it wraps, returning the reply the request produces. Its static constructor runs
 * the same message initialization as the messaging proxy.
 */
using System;

using GalbeRel.AutomationCore.Messaging;

using GalbeRel.JobServer.Messaging;

namespace GalbeRel.JobServer.ServerManager.Messaging
{
    public class JobServerManagerMessageHandler : 
		BasicMessageHandler
    {
		static JobServerManagerMessageHandler()
        {
			JobServerManagerMessageInitializer.InitMessages();
        }

        public JobServerManagerMessageHandler(IJobServerManager jobServerManager)
        {
			this.jobServerManager = jobServerManager;
		}

		override public bool CanHandle(XmlMessage message)
		{
			if (message is IExecutableXmlRequest<IJobServerManager>)
			{
				return true;
			}

			return false;
		}

		override public XmlMessage MessageReceived(XmlMessage message)
		{
			IExecutableXmlRequest<IJobServerManager> executableRequest =
				message as IExecutableXmlRequest<IJobServerManager>;

			if (executableRequest != null)
			{
				return executableRequest.Execute(jobServerManager);
			}

			// Reached only when MessageReceived gets a message that CanHandle would have rejected.
			throw new ApplicationException("Type " + message.GetType()
				+ " does not implement IExecutableRequest");
		}

		/// <summary>
		/// Nothing needs doing after a reply is sent.
		/// </summary>
		override public void MessageSent(XmlMessage message)
		{
		}

		IJobServerManager jobServerManager;
    }
}
