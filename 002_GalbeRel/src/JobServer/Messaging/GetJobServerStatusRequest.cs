/*
 * Request for the server's status; DoExecute passes includeBackupJobs to GetJobServerStatus and
 * places the result in the response's Status.
 */
using System; 
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Messaging.Serialization;


namespace GalbeRel.JobServer.Messaging
{
	[Serializable]
	public class GetJobServerStatusRequest : AbstractExecutableXmlRequest<IJobServer, GetJobServerStatusResponse>
	{
		
		private bool includeBackupJobs;

		/// <summary>
		/// Chains to the other constructor, so by default backup jobs are left out of the status.
		/// </summary>
		public GetJobServerStatusRequest() : this(false)
		{
		}//GetJobServerStatusRequest()
		
		public GetJobServerStatusRequest(bool includeBackupJobs) : base()
		{
			this.includeBackupJobs = includeBackupJobs;
		}//GetJobServerStatusRequest()
		
		public bool IncludeBackupJobs
		{
			get { return includeBackupJobs; }
			set { includeBackupJobs = value ;}
		}//IncludeBackupJobs

		protected override void DoExecute( IJobServer jobServer, GetJobServerStatusResponse response )
		{
			response.Status    = jobServer.GetJobServerStatus (includeBackupJobs);
		}//DoExecute()

	}//class  
	
}//namespace
