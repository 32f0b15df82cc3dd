/*
 * Serializable request carrying a job GUID; executing it looks that job up on the given job server
 * and stores the result in the response's Job property.
 */
using System;
using GalbeRel.AutomationCore.Messaging;

namespace GalbeRel.JobServer.Messaging
{
	/// <summary>
	/// Summary description for GetJobRequest.
	/// </summary>
	[Serializable()]
	public class GetJobRequest : AbstractExecutableXmlRequest<IJobServer, GetJobResponse>
	{
		private Guid guid;

		/// <summary>
		/// The Guid setter lets the GUID be assigned after this constructor is used.
		/// </summary>
		public GetJobRequest() { }

		public GetJobRequest(Guid guid)
		{
			this.guid = guid;
		}

		public Guid Guid
		{
			get
			{
				return this.guid;
			}
			set
			{
				this.guid = value;
			}
		}

		protected override void DoExecute(IJobServer jobServer, GetJobResponse response)
		{
			response.Job = jobServer.GetJob(this.guid);
		}
	}
}
