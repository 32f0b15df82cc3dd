/*
 * Routes incoming XML messages to one job server manager. Any message that implements
 * IExecutableXmlRequest<IJobServerManager> is accepted and executed against the manager, and the
 * message it returns becomes the reply. The static constructor registers this namespace's message
 * types before the handler is first used.
 */
using System;

using GalbeRel.AutomationCore.Messaging;

namespace GalbeRel.JobServer.ServerManager.Messaging
{
	public class JobServerManagerMessageHandler: BasicMessageHandler
	{
		private IJobServerManager jobServerManager;
		
		static JobServerManagerMessageHandler()
		{
			JobServerManagerMessageInitializer.InitMessages();
		}
		
		public JobServerManagerMessageHandler(IJobServerManager jobServerManager)
		{
			this.jobServerManager = jobServerManager;
		}
		
		public override bool CanHandle(XmlMessage message)
		{
			if (message is IExecutableXmlRequest<IJobServerManager>)
				return true;
			else
				return false;
		}
		
		public override XmlMessage MessageReceived(XmlMessage message)
		{
			// Messages that CanHandle would reject end up in the throw below.
			IExecutableXmlRequest<IJobServerManager> executableRequest = message as IExecutableXmlRequest<IJobServerManager>;
			if (executableRequest != null)
				return executableRequest.Execute(jobServerManager);
			else
				throw new ApplicationException("Type "+message.GetType()+" does not implement IExecutableRequest");
		}
		
		/// <summary>
		/// Nothing happens after a message is sent.
		/// </summary>
		public override void MessageSent(XmlMessage message)
		{
		}
	}
}
