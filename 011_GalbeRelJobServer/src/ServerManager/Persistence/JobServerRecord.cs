/*
 * Holds a job server's end point and enabled flag as stored in the job server database. The
 * status-based constructor takes both values from a JobServerStatus and shares its MessageEndPoint
 * object rather than cloning it.
 */
using GalbeRel.AutomationCore.Net;
using GalbeRel.JobServer.States;

namespace GalbeRel.JobServer.ServerManager.Persistence
{
	public class JobServerRecord
	{
		private MessageEndPoint messageEndPoint;
		private bool isEnabled;

		public JobServerRecord(MessageEndPoint messageEndPoint, bool isEnabled)
		{
			this.messageEndPoint = messageEndPoint;
			this.isEnabled = isEnabled;
		}
		
		public JobServerRecord(JobServerStatus jobServerStatus)
		{
			this.messageEndPoint = jobServerStatus.MessageEndPoint;
			this.isEnabled = jobServerStatus.IsEnabled;
		}

		public MessageEndPoint MessageEndPoint
		{
			get { return messageEndPoint; }
		}

		public bool IsEnabled
		{
			get { return isEnabled; }
		}
	}
}
