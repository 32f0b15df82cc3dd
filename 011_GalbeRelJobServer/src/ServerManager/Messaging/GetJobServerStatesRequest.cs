using System;
using GalbeRel.JobServer.States.Legacy;

using GalbeRel.AutomationCore.Messaging;

namespace GalbeRel.JobServer.ServerManager.Messaging
{
	// Query the job server manager to find the states of all job servers known to it
	[Serializable]
	public class GetJobServerStatesRequest : AbstractExecutableXmlRequest<IJobServerManager, GetJobServerStatesResponse>
	{
		public GetJobServerStatesRequest()
		{
		}
		
		/// <summary>
		/// Uses the legacy state type so that older clients can still read the reply.
		/// </summary>
		protected override void DoExecute(IJobServerManager jobServerManager, GetJobServerStatesResponse response)
		{
			response.JobServerStates = jobServerManager.GetJobServerStatesLegacy();
		}
	}
}
