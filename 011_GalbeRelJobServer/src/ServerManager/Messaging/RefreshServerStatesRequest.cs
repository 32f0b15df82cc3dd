using System;

using GalbeRel.AutomationCore.Messaging;

namespace GalbeRel.JobServer.ServerManager.Messaging
{
	/// <summary>
	/// A client requests that the job server manager refresh the states of job servers.
	/// Then, it should respond with updated job server states.
	/// </summary>
	[Serializable]
	public class RefreshServerStatesRequest : AbstractExecutableXmlRequest<IJobServerManager, RefreshServerStatesResponse>
	{
		private int waitInSeconds;
		
		public RefreshServerStatesRequest()
		{
		}
		
		/// <summary>
		/// The wait is in seconds and is passed unchanged to the manager's refresh call.
		/// </summary>
		public RefreshServerStatesRequest(int waitInSeconds)
		{
			this.waitInSeconds = waitInSeconds;
		}

		public int WaitInSeconds
		{
			get { return waitInSeconds; }
			set { waitInSeconds = value; }
		}
		
		protected override void DoExecute(IJobServerManager jobServerManager, RefreshServerStatesResponse response)
		{
			response.JobServerStates = jobServerManager.RefreshJobServerStates(waitInSeconds);
		}
	}
}
