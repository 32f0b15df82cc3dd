/*
 * Request that, when executed against an IJobServer, passes its filter expression to FindJobs and
 * stores the returned list in the response's JobList.
 */
using System; 
using GalbeRel.AutomationCore.Messaging;


namespace GalbeRel.JobServer.Messaging
{
	[Serializable]
	public class FindJobsRequest : AbstractExecutableXmlRequest<IJobServer, FindJobsResponse>
	{
		/// <summary>
		/// Null when created with the parameterless constructor; it is handed to FindJobs
		/// unchanged.
		/// </summary>
		private string filterExpression;

		public FindJobsRequest () : base()
		{
		}//FindJobsRequest()

		public FindJobsRequest (string filterExpression) : base()
		{
			this.filterExpression = filterExpression;
		}//FindJobsRequest()

		public string FilterExpression		
		{ 
			get { return this.filterExpression; }
			set { this.filterExpression = value; }
		}//FilterExpression

		protected override void DoExecute( IJobServer jobServer, FindJobsResponse response )
		{
			response.JobList    = jobServer.FindJobs( this.filterExpression );
		}//DoExecute()

	}//class
}//namespace
