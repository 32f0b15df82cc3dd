/*
 * Sends a job id to the job server's KillJob and places the returned KillJobResult into the
 * KillJobResponse.
 */
using System;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.JobServer.States;
using GalbeRel.JobServer.Types;

namespace GalbeRel.JobServer.Messaging
{
	[Serializable]
	public class KillJobRequest : AbstractExecutableXmlRequest<IJobServer, KillJobResponse>
	{
		/// <summary>
		/// Guid.Empty when built with the parameterless constructor, until Guid is set.
		/// </summary>
		private Guid guid;

		public KillJobRequest()
		{
		}

		public KillJobRequest(Guid guid)
		{
			this.guid = guid;
		}

		public Guid Guid
		{
			get { return guid; }
			set { guid = value; }
		}

		protected override void DoExecute(IJobServer jobServer, KillJobResponse response)
		{
			response.KillJobResult = jobServer.KillJob(guid);
		}
	}
}
