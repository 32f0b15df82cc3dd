using System;
using GalbeRel.JobServer.States;

using GalbeRel.AutomationCore.Messaging;

namespace GalbeRel.JobServer.ServerManager.Messaging
{
	// Query the job server manager to find the job servers available in the system.
	[Serializable]
	public class GetAvailableJobServersRequest : AbstractExecutableXmlRequest<IJobServerManager, GetAvailableJobServersResponse>
	{
		public GetAvailableJobServersRequest()
		{
		}
		
		/// <summary>
		/// Fills the response with the manager's available servers, as opposed to the full
		/// registered list.
		/// </summary>
		protected override void DoExecute(IJobServerManager jobServerManager, GetAvailableJobServersResponse response)
		{
			response.JobServerStates = jobServerManager.GetAvailableJobServers();
		}
	}
}
