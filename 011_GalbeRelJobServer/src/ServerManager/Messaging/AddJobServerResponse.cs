using System;

using GalbeRel.AutomationCore.Messaging;

namespace GalbeRel.JobServer.ServerManager.Messaging
{
	/// <summary>
	/// The job server manager responds with whether it accepted the new job server
	/// </summary>
	[Serializable]
	public class AddJobServerResponse : XmlResponse
	{
		/// <summary>
		/// This field is empty until the request runs.
		/// </summary>
		private AddJobServerResult result;
		
		public AddJobServerResponse()
		{
		}
		
		public AddJobServerResult AddJobServerResult
		{
			get { return result; }
			set { result = value; }
		}
	}
}
