using System;
using GalbeRel.JobServer.States;

using GalbeRel.AutomationCore.Messaging;

namespace GalbeRel.JobServer.ServerManager.Messaging
{
	/// <summary>
	/// Query the job server manager to find the states of all job servers registered with it
	/// </summary>
	[Serializable]
	public class GetRegisteredJobServersRequest : AbstractExecutableXmlRequest<IJobServerManager, GetRegisteredJobServersResponse>
	{
		public GetRegisteredJobServersRequest()
		{
		}
		
		/// <summary>
		/// The reply contains all registered servers, whether or not they are currently reachable.
		/// </summary>
		protected override void DoExecute(IJobServerManager jobServerManager, GetRegisteredJobServersResponse response)
		{
			response.JobServerStates = jobServerManager.GetRegisteredJobServers();
		}
	}
}
