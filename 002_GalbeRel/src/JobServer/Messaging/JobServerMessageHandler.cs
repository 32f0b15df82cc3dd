/*
 * Routes incoming XML messages that are executable requests against the job server or against a
 * job-status-changed handler to the wrapped job server, and passes any other message to the base
 * handler. The message types are registered once by the static constructor, before the first
 * instance is created or a static member is used.
 */
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Messaging;


namespace GalbeRel.JobServer.Messaging
{
	public class JobServerMessageHandler : BasicMessageHandler
	{
		#region class members
		private IJobServer jobServer;
		#endregion



		/// <summary>
		/// Runs once per application domain, before first use of the class, so the job server
		/// message types are set up before any message reaches this handler.
		/// </summary>
		static JobServerMessageHandler()
		{
			JobServerMessageInitializer.InitMessages();
		}
		
		#region construction
		public JobServerMessageHandler(IJobServer jobServer)
			: base(jobServer)
		{
			this.jobServer = jobServer;
		}
		#endregion

		/// <summary>
		/// Accepts both request kinds in addition to whatever the base handler accepts.
		/// </summary>
		public override bool CanHandle(XmlMessage message)
		{
		    if (message is IExecutableXmlRequest<IJobStatusChangedHandler>)
		        return true;

		    if (message is IExecutableXmlRequest<IJobServer>)
		        return true;
		        
		    return base.CanHandle(message);
		}
		
		/// <summary>
		/// A message implementing both request interfaces is executed as a status-changed request,
		/// since that test comes first. The job server is passed as the target in both branches,
		/// which the compiler allows only because it is accepted where an IJobStatusChangedHandler
		/// is expected.
		/// </summary>
		public override XmlMessage MessageReceived(XmlMessage message)
		{
		    IExecutableXmlRequest<IJobStatusChangedHandler> jobStatusChangedHandlerXmlRequest = message as IExecutableXmlRequest<IJobStatusChangedHandler>;
		    if (jobStatusChangedHandlerXmlRequest != null)
		    {
		        return jobStatusChangedHandlerXmlRequest.Execute(this.jobServer);
		    }
		    else
		    {
		        IExecutableXmlRequest<IJobServer> jobServerXmlRequest = message as IExecutableXmlRequest<IJobServer>;
		        if (jobServerXmlRequest != null)
		        {
		            return jobServerXmlRequest.Execute(this.jobServer);
		        }
		        else
		        {
		            return base.MessageReceived(message);
		        }
		    }
		}
		
		public override void MessageSent(XmlMessage message)
		{
		    base.MessageSent(message);
		}
	}
}
