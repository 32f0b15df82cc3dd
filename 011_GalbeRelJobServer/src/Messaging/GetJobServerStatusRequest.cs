/*
 * Asks a job server for its JobServerStatus, optionally including backup jobs, and copies the
 * returned status into a GetJobServerStatusResponse when executed.
 */
using System;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.JobServer.States;

namespace GalbeRel.JobServer.Messaging
{
	[Serializable]
	public class GetJobServerStatusRequest : AbstractExecutableXmlRequest<IJobServer, GetJobServerStatusResponse>
	{
		private bool includeBackupJobs;

		/// <summary>
		/// The parameterless form leaves backup jobs excluded unless IncludeBackupJobs is set
		/// afterwards.
		/// </summary>
		public GetJobServerStatusRequest() : this(false)
		{
		}

		public GetJobServerStatusRequest(bool includeBackupJobs)
		{
			this.includeBackupJobs = includeBackupJobs;
		}

		public bool IncludeBackupJobs
		{
			get { return includeBackupJobs; }
			set { includeBackupJobs = value; }
		}

		protected override void DoExecute(IJobServer jobServer, GetJobServerStatusResponse response)
		{
			response.Status = jobServer.GetJobServerStatus(includeBackupJobs);
		}
	}
}
