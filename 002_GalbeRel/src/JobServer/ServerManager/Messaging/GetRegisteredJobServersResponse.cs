/*
 * XML response carrying a list of job server statuses.
 */
using System;
using System.Collections.Generic;
using GalbeRel.JobServer.ServerManager.Messaging;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.JobServer.States;

namespace GalbeRel.JobServer.ServerManager.Messaging
{
	[Serializable]
	public class GetRegisteredJobServersResponse : XmlResponse
	{
		private List<JobServerStatus> jobServerStates;

		public GetRegisteredJobServersResponse()
		{
		}

		/// <summary>
		/// The list is null until something assigns it.
		/// </summary>
		public List<JobServerStatus> JobServerStates
		{
			get {return jobServerStates;}
			set {jobServerStates = value;}
		}
	}
}
