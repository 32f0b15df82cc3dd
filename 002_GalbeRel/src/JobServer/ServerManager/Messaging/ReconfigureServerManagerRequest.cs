/*
 * Serializable request carrying a JobServerManagerConfiguration. When executed, it passes that
 * configuration to the server manager's Reconfigure method and copies the returned boolean into
 * the response's Reconfigured flag.
 */
using System;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.JobServer.Messaging;

namespace GalbeRel.JobServer.ServerManager.Messaging
{
	/// <summary>
	/// Summary description for ReconfigureServerManagerRequest.
	/// </summary>
	[Serializable()]
	public class ReconfigureServerManagerRequest : AbstractExecutableXmlRequest<IJobServerManager, ReconfigureServerManagerResponse>
	{
		private JobServerManagerConfiguration configuration;

		public ReconfigureServerManagerRequest() { }

		public ReconfigureServerManagerRequest(JobServerManagerConfiguration configuration)
		{
			this.configuration = configuration;
		}

		public JobServerManagerConfiguration Configuration
		{
			set
			{
				this.configuration = value;
			}
			get
			{
				return this.configuration;
			}
		}
		/// <summary>
		/// The configuration goes through exactly as held, which is null if the parameterless
		/// constructor was used and the property never set.
		/// </summary>
		protected override void DoExecute(IJobServerManager jobServerManager, ReconfigureServerManagerResponse response)
		{
			response.Reconfigured = jobServerManager.Reconfigure(this.configuration);
		}
	}
}
