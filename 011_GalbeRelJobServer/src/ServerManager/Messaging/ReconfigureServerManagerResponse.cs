using System;

using GalbeRel.AutomationCore.Messaging;

namespace GalbeRel.JobServer.ServerManager.Messaging
{
	/// <summary>
	/// The job server manager responds with whether the configuration change will succeed
	/// </summary>
	[Serializable]
	public class ReconfigureServerManagerResponse : XmlResponse
	{
		/// <summary>
		/// This field is false until the request runs.
		/// </summary>
		bool reconfigured;
		
		public ReconfigureServerManagerResponse()
		{
		}
		
		public bool Reconfigured
		{
			get { return reconfigured; }
			set { reconfigured = value; }
		}
	}
}
