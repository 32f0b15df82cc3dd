/*
 * Message asking the job server manager to register a job server. DoExecute turns the host and
 * port fields into a socket end point and calls AddJobServer with persist set to true. The
 * manager's result is placed in the response.
 */
using System;

using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Net;

namespace GalbeRel.JobServer.ServerManager.Messaging
{
	/// <summary>
	/// A client requests that the job server manager adds a job server to its list.
	/// </summary>
	[Serializable]
	public class AddJobServerRequest : AbstractExecutableXmlRequest<IJobServerManager, AddJobServerResponse>
	{
		private string host;
		private int port;
		
		public AddJobServerRequest()
		{
		}
		
		public AddJobServerRequest(string host, int port)
		{
			this.host = host;
			this.port = port;
		}

		public string Host
		{
			get { return host; }
			set { host = value; }
		}

		public int Port
		{
			get { return port; }
			set { port = value; }
		}
		
		protected override void DoExecute(IJobServerManager jobServerManager, AddJobServerResponse response)
		{
			MessageEndPoint endPoint = MessageEndPoint.CreateSocketInstance(host, port);
			response.AddJobServerResult = jobServerManager.AddJobServer(endPoint.Uri, true);
		}
	}
}
