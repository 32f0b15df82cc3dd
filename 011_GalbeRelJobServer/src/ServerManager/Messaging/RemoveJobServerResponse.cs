using System;

using GalbeRel.AutomationCore.Messaging;

namespace GalbeRel.JobServer.ServerManager.Messaging
{
	/// <summary>
	/// The job server manager responds with whether it successfully removed the job server
	/// </summary>
	[Serializable]
	public class RemoveJobServerResponse : XmlResponse
	{
		/// <summary>
		/// This field is true only if a server was found in memory.
		/// </summary>
		bool removed;
		
		public RemoveJobServerResponse()
		{
		}
		
		public bool Removed
		{
			get { return removed; }
			set { removed = value; }
		}
	}
}
