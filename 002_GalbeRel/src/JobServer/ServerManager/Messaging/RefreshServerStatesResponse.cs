using System;

namespace GalbeRel.JobServer.ServerManager.Messaging
{
	/// <summary>
	/// Summary description for RefreshServerStatesResponse.
	/// </summary>
	[Serializable()]
	public class RefreshServerStatesResponse : GetRegisteredJobServersResponse
	{
		/// <summary>
		/// Has the same content as the registered servers response; only the type is different.
		/// </summary>
		public RefreshServerStatesResponse()
		{
		}
	}
}
