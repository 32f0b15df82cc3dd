/*
 * Request without fields, executed against a job server manager, that fills the response with the
 * states returned by GetJobServerStatesLegacy.
 */
using System;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.JobServer.Types;

namespace GalbeRel.JobServer.ServerManager.Messaging
{
	#region GetJobServerStatesRequest

	[Serializable()]
	public class GetJobServerStatesRequest : AbstractExecutableXmlRequest<IJobServerManager, GetJobServerStatesResponse>
	{
		public GetJobServerStatesRequest()
		{
		}

		protected override void DoExecute(IJobServerManager jobServerManager, GetJobServerStatesResponse response)
		{
			response.JobServerStates = jobServerManager.GetJobServerStatesLegacy();
		}
	}
	#endregion GetJobServerStatesRequest
}
