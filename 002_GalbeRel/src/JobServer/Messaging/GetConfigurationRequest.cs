/*
 * Request without fields whose execution copies the job server's ConfigurationValues, a newly
 * built snapshot, into the response.
 */
using System;

using GalbeRel.AutomationCore.Messaging;

namespace GalbeRel.JobServer.Messaging
{
	#region GetConfigurationRequest

	[Serializable()]
	public class GetConfigurationRequest : AbstractExecutableXmlRequest<IJobServer, GetConfigurationResponse>
	{
		public GetConfigurationRequest()
		{
		}

		protected override void DoExecute(IJobServer jobServer, GetConfigurationResponse response)
		{
			response.ConfigurationValues = jobServer.ConfigurationValues;
		}
	}
	#endregion GetConfigurationRequest
}
