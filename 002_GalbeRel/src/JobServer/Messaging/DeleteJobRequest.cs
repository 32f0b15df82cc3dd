/*
 * Request that deletes one job by Guid on the receiving job server and places the returned
 * DeleteJobResult in the response. The force flag defaults to false and is passed through
 * unchanged.
 */
using System;
using GalbeRel.AutomationCore.Messaging;

namespace GalbeRel.JobServer.Messaging
{
	#region DeleteJobRequest

	[Serializable()]
	public class DeleteJobRequest : AbstractExecutableXmlRequest<IJobServer, DeleteJobResponse>
	{
		private Guid guid;
		private bool force;

		public DeleteJobRequest()
		{
			this.force = false;
		}

		public DeleteJobRequest(Guid guid, bool force)
		{
			this.guid = guid;
			this.force = force;
		}

		public Guid Guid
		{
			get { return this.guid; }
			set { this.guid = value; }

		}

		public bool Force
		{
			get { return this.force; }
			set { this.force = value; }
		}

		protected override void DoExecute(IJobServer jobServer, DeleteJobResponse response)
		{
			response.DeleteJobResult = jobServer.DeleteJob(this.guid, this.force);
		}
	}
	#endregion DeleteJobRequest
}
