/*
 * Request to the job server manager that fills the response's JobServerStates with the result of
 * GetRegisteredJobServers.
 */
using System; 
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Messaging.Serialization;


namespace GalbeRel.JobServer.ServerManager.Messaging
{
	[Serializable]
	public class GetRegisteredJobServersRequest : AbstractExecutableXmlRequest<IJobServerManager, GetRegisteredJobServersResponse>
	{
		public GetRegisteredJobServersRequest() : base()
		{
		}//GetRegisteredJobServersRequest()

		protected override void DoExecute( IJobServerManager jobServerManager, GetRegisteredJobServersResponse response )
		{
			response.JobServerStates = jobServerManager.GetRegisteredJobServers();
		}//DoExecute()

	}//class
	
}//namespace
