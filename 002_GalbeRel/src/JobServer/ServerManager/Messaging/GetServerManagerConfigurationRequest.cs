/*
 * Request that asks a job server manager for its configuration and returns it in a
 * GetServerManagerConfigurationResponse.
 */
using System;
using System.Xml.Serialization;
using GalbeRel.AutomationCore.Messaging;

namespace GalbeRel.JobServer.ServerManager.Messaging
{

	[Serializable]
	public class GetServerManagerConfigurationRequest : AbstractExecutableXmlRequest<IJobServerManager, GetServerManagerConfigurationResponse>
	{

		/// <summary>
		/// Public parameterless constructor, as required for XML serialization of this request.
		/// </summary>
		public GetServerManagerConfigurationRequest()
		{
		}
		
		/// <summary>
		/// Fills the response object it receives with the manager's current Configuration.
		/// </summary>
		protected override void DoExecute(IJobServerManager jobServerManager, GetServerManagerConfigurationResponse response)
		{
			response.Configuration = jobServerManager.Configuration;
		}
		
	}

}
