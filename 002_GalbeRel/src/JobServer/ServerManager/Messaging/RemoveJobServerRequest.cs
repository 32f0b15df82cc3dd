/*
 * XML request that removes the job server identified by a host name from the manager it executes
 * on.
 */
using GalbeRel.JobServer.ServerManager.Messaging;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Messaging;

namespace GalbeRel.JobServer.ServerManager.Messaging
{
	[System.Serializable]
	public class RemoveJobServerRequest : AbstractExecutableXmlRequest<IJobServerManager, RemoveJobServerResponse>
	{
		private string hostname;

		public RemoveJobServerRequest()
		{

		}

		public RemoveJobServerRequest(string hostname) : this()
		{
			this.hostname = hostname;
		}

		public string Hostname
		{
			get {return hostname;}
			set {hostname = value;}
		}

		/// <summary>
		/// The host name is turned into a socket end point, and its URI is passed to
		/// RemoveJobServer(Uri), which rebuilds an end point from it. The boolean result goes into
		/// response.Removed.
		/// </summary>
		protected override void DoExecute(IJobServerManager jobServerManager, RemoveJobServerResponse response)
		{
			MessageEndPoint endPoint = MessageEndPoint.CreateSocketInstance(hostname);

			response.Removed = jobServerManager.RemoveJobServer(endPoint.Uri);
		}
	}
}
