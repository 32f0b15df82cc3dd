using System;

using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Net;

namespace GalbeRel.JobServer.ServerManager.Messaging
{
	/// <summary>
	/// A client requests that the job server manager remove a job server from its list
	/// </summary>
	[Serializable]
	public class RemoveJobServerRequest : AbstractExecutableXmlRequest<IJobServerManager, RemoveJobServerResponse>
	{
		string hostname;
		
		public RemoveJobServerRequest()
		{
		}
		
		public RemoveJobServerRequest(string hostname)
		{
			this.hostname = hostname;
		}

		public string Hostname
		{
			get { return hostname; }
			set { hostname = value; }
		}
		
		protected override void DoExecute(IJobServerManager jobServerManager, RemoveJobServerResponse response)
		{
			// Only a host name is given, so the end point is expected to carry no port. The
			// watcher then removes every server on that host.
			MessageEndPoint messageEndPoint = MessageEndPoint.CreateSocketInstance(hostname);
			response.Removed = jobServerManager.RemoveJobServer(messageEndPoint.Uri);
		}
	}
}
