using System.Collections.Generic;
using System;
using GalbeRel.JobServer.States;

using GalbeRel.AutomationCore.Messaging;

namespace GalbeRel.JobServer.ServerManager.Messaging
{
	/// <summary>
	/// A response which holds the states for registered Job Servers on which jobs are available to be processed.
	/// </summary>
	[Serializable]
	public class GetAvailableJobServersResponse : XmlResponse
	{
		/// <summary>
		/// This list holds only the servers the manager reports as available.
		/// </summary>
		List<JobServerStatus> jobServerStates;
		
		public GetAvailableJobServersResponse()
		{
		}
		
		public List<JobServerStatus> JobServerStates
		{
			get { return jobServerStates; }
			set { jobServerStates = value; }
		}
	}
}
