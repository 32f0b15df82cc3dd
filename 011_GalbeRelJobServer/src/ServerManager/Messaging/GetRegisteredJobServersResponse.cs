using System.Collections.Generic;
using System;
using GalbeRel.JobServer.States;

using GalbeRel.AutomationCore.Messaging;

namespace GalbeRel.JobServer.ServerManager.Messaging
{
	/// <summary>
	/// Response to a GetRegisteredJobServersRequest which holds the states of the job servers
	/// </summary>
	[Serializable]
	public class GetRegisteredJobServersResponse : XmlResponse
	{
		/// <summary>
		/// RefreshServerStatesResponse inherits this property, so both replies carry the same
		/// shape.
		/// </summary>
		List<JobServerStatus> jobServerStates;
		
		public GetRegisteredJobServersResponse()
		{
		}
		
		public List<JobServerStatus> JobServerStates
		{
			get { return jobServerStates; }
			set { jobServerStates = value; }
		}
	}
}
