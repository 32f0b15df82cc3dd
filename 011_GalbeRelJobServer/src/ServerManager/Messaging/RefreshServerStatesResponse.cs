using System;

using GalbeRel.AutomationCore.Messaging;

namespace GalbeRel.JobServer.ServerManager.Messaging
{
	/// <summary>
	/// A response which holds the states of registered Job Servers in the system.
	/// </summary>
	[Serializable]
	public class RefreshServerStatesResponse : GetRegisteredJobServersResponse
	{
		/// <summary>
		/// This class is kept as a separate type so that the reply can be matched to its request.
		/// </summary>
		public RefreshServerStatesResponse()
		{
		}
	}
}
