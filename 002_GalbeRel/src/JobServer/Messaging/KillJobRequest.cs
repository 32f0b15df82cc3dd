/*
 * Request to kill one job, identified by its GUID; DoExecute forwards that GUID to
 * IJobServer.KillJob and stores the outcome in KillJobResult.
 */
using System; 

using GalbeRel.AutomationCore.Messaging;

namespace GalbeRel.JobServer.Messaging
{
	[Serializable]
	public class KillJobRequest : AbstractExecutableXmlRequest<IJobServer, KillJobResponse>
	{
		/// <summary>
		/// Guid.Empty until set, when the parameterless constructor is used.
		/// </summary>
		private Guid guid;
		
		public KillJobRequest() : base()
		{
		}//KillJobRequest()

		public KillJobRequest(Guid guid)
		{
			this.guid = guid;
		}//KillJobRequest()

		public Guid Guid
		{
			get { return this.guid; }
			set { this.guid = value; }
		}//Guid

		protected override void DoExecute( IJobServer jobServer, KillJobResponse response )
		{
			response.KillJobResult  = jobServer.KillJob( guid );
		}//DoExecute()

	}//class
}//namespace
