/*
 * Holds the single result of an ExecuteJobRequest, which is whether the job server reported the
 * job as executed; it is false until set.
 */
using System;
using GalbeRel.AutomationCore.Messaging;

namespace GalbeRel.JobServer.Messaging
{
	[Serializable]
	public class ExecuteJobResponse : XmlResponse
	{
		private bool executed;

		public ExecuteJobResponse()
		{
		}

		public bool Executed
		{
			get { return executed; }
			set { executed = value; }
		}
	}
}
