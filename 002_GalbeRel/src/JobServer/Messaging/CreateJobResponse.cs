/*
 * Reply to a create-job request that carries the resulting Job; the Job stays null until the
 * handler assigns it.
 */
using System; 

using GalbeRel.AutomationCore.Data;
using GalbeRel.AutomationCore.Globalization;
using GalbeRel.AutomationCore.Text;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Messaging.Serialization;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.AutomationCore.Persistence;

using GalbeRel.JobServer.Types;


namespace GalbeRel.JobServer.Messaging
{
	[Serializable]
	public class CreateJobResponse : XmlResponse 
	{
		#region Construction

		public CreateJobResponse() : base()
		{
		}//CreateJobResponse()

		#endregion

		#region Properties

		/// <summary>
		/// Set by the server side before the response is serialized back to the caller.
		/// </summary>
		public Job Job
		{
			get { return this.job; }
			set { this.job = value; }
		}

		#endregion

		#region Internals
		// ------------------------------------------------------------
		// Internals
		// ------------------------------------------------------------
 
		private Job job;

		#endregion // Internals

	}//class
	
}//namespace
