/*
 * Serializable request that, when executed against a job server, copies that server's
 * file-transfer connection list into the response.
 */
using System;
using GalbeRel.AutomationCore.Messaging;

namespace GalbeRel.JobServer.Messaging
{
	/// <summary>
	/// Summary description for GetFileTransferConnectionsRequest.
	/// </summary>
	[Serializable()]
	public class GetFileTransferConnectionsRequest : AbstractExecutableXmlRequest<IJobServer, GetFileTransferConnectionsResponse>
	{
		public GetFileTransferConnectionsRequest()
		{
		}

		/// <summary>
		/// The response is filled in place; this request carries no parameters.
		/// </summary>
		protected override void DoExecute(IJobServer jobServer, GetFileTransferConnectionsResponse response)
		{
			response.ConnectionList = jobServer.GetFileTransferConnections();
		}
	}
}
