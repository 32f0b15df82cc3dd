/*
 * Reply to a get-job request carrying a single Job, which is null until assigned.
 */
using System; 

using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Messaging.Serialization;

using GalbeRel.JobServer.Types;


namespace GalbeRel.JobServer.Messaging
{
	[Serializable]
	public class GetJobResponse : XmlResponse 
	{
		#region Construction

		public GetJobResponse() : base()
		{
		}//GetJobResponse()

		#endregion

		#region Properties

		public Job Job
		{
			get { return this.job; }
			set { this.job = value; }
		}//Job

		#endregion

		#region Member variables

		private Job job;

		#endregion // Member variables

	}//class GetJobResponse
	
}//namespace
