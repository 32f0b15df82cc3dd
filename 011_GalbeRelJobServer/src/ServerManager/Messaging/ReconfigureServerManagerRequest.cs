/*
 * Carries a new job server manager configuration to the manager. DoExecute passes it to
 * Reconfigure and stores the returned flag in the response. A request built with the parameterless
 * constructor sends a null configuration unless Configuration is set.
 */
using System;

using GalbeRel.AutomationCore.Messaging;

namespace GalbeRel.JobServer.ServerManager.Messaging
{
	/// <summary>
	/// A client requests that the job server manager use the specified configuration after restarting
	/// </summary>
	[Serializable]
	public class ReconfigureServerManagerRequest : AbstractExecutableXmlRequest<IJobServerManager, ReconfigureServerManagerResponse>
	{
		JobServerManagerConfiguration configuration;
		
		public ReconfigureServerManagerRequest()
		{
		}
		
		public ReconfigureServerManagerRequest(JobServerManagerConfiguration configuration)
		{
			this.configuration = configuration;
		}
		
		public JobServerManagerConfiguration Configuration
		{
			get { return configuration; }
			set { configuration = value; }
		}
		
		protected override void DoExecute(IJobServerManager jobServerManager, ReconfigureServerManagerResponse response)
		{
			response.Reconfigured = jobServerManager.Reconfigure(configuration);
		}
	}
}
