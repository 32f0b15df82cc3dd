/*
 * Request for file information on a set of jobs; DoExecute passes the job GUID list to
 * IJobServer.GetJobFileInfo and stores the result in the response's JobFileInfoList.
 */
using System; 

using GalbeRel.AutomationCore.Messaging;

namespace GalbeRel.JobServer.Messaging
{
	[Serializable]
	public class GetJobFileInfoRequest : AbstractExecutableXmlRequest<IJobServer, GetJobFileInfoResponse>
	{
		#region Construction

		public GetJobFileInfoRequest() : base()
		{
		}//GetJobFileInfoRequest

		public GetJobFileInfoRequest( System.Collections.Generic.List<System.Guid> jobGuids ) : base()
		{
			// The list is kept by reference, not copied, so changes the caller makes before
			// execution are seen by the request.
			this.jobGuids = jobGuids;
		}//GetJobFileInfoRequest()


		#endregion // Construction


		#region Properties

		public System.Collections.Generic.List<System.Guid> JobGuids
		{
			get { return this.jobGuids; }
			set { this.jobGuids = value; }
		}//JobGuids

		#endregion // Properties


		#region AbstractExecutableXmlRequest

		/// <summary>
		/// With the parameterless constructor jobGuids remains null unless JobGuids is set, and
		/// that null goes to GetJobFileInfo as it is.
		/// </summary>
		protected override void DoExecute( IJobServer jobServer, GetJobFileInfoResponse response )
		{
			response.JobFileInfoList    = jobServer.GetJobFileInfo( jobGuids );
		}//DoExecute()

		#endregion // AbstractExecutableXmlRequest


		#region Member variables

		private System.Collections.Generic.List<System.Guid> jobGuids;

		#endregion // Member variables

	}//class
}//namespace
