/*
 * Request asking the job server manager to refresh its server states; DoExecute passes
 * WaitInSeconds to RefreshJobServerStates and stores the returned states in the response's
 * JobServerStates.
 */
using System; 
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Messaging.Serialization;


namespace GalbeRel.JobServer.ServerManager.Messaging
{
	[Serializable]
	public class RefreshServerStatesRequest : AbstractExecutableXmlRequest<IJobServerManager, RefreshServerStatesResponse>
	{
		#region Construction

		public RefreshServerStatesRequest() : base()
		{
		}//RefreshServerStatesRequest()

		public RefreshServerStatesRequest( int waitInSeconds ) : base()
		{
			WaitInSeconds = waitInSeconds;
		}//RefreshServerStatesRequest()

		#endregion

		#region Properties

		public int WaitInSeconds
		{
			get { return this.waitInSeconds; }
			set { this.waitInSeconds = value; }
		}//WaitInSeconds

		#endregion // Properties

		#region AbstractExecutableXmlRequest

		protected override void DoExecute( IJobServerManager jobServerManager, RefreshServerStatesResponse response )
		{
			response.JobServerStates = jobServerManager.RefreshJobServerStates( waitInSeconds );
		}//DoExecute()

		#endregion // AbstractExecutableXmlRequest


		#region Member variables

		/// <summary>
		/// Zero when the parameterless constructor is used; the value goes to
		/// RefreshJobServerStates unchanged.
		/// </summary>
		private int waitInSeconds;

		#endregion // Member variables


	}//class RefreshServerStatesRequest
	
}//namespace
