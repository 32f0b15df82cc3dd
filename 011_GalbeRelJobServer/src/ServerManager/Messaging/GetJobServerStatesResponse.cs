using System.Collections.Generic;
using System;
using GalbeRel.JobServer.States.Legacy;

namespace GalbeRel.JobServer.ServerManager.Messaging
{
	/// <summary>
	/// Response to a GetJobServerStatesRequest which holds the states of the job servers
	/// </summary>
	[Serializable]
	public class GetJobServerStatesResponse : GalbeRel.AutomationCore.Messaging.XmlResponse
	{
		/// <summary>
		/// The list holds legacy JobServerState entries rather than JobServerStatus entries.
		/// </summary>
		List<JobServerState> jobServerStates;
		
		public GetJobServerStatesResponse()
		{
		}
		
		public List<JobServerState> JobServerStates
		{
			get { return jobServerStates; }
			set { jobServerStates = value; }
		}
	}
}
