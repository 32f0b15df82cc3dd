/*
 * Wraps the JobServerStatus returned for a GetJobServerStatusRequest; Status stays null until
 * DoExecute assigns it.
 */
using System;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.JobServer.States;

namespace GalbeRel.JobServer.Messaging
{
	[Serializable]
	public class GetJobServerStatusResponse : XmlResponse
	{
		private JobServerStatus status;

		public GetJobServerStatusResponse()
		{
		}

		public JobServerStatus Status
		{
			get { return status; }
			set { status = value; }
		}
	}
}
