/*
 * Serializable request asking a job server manager to register another job server, given by host
 * name and port. On execution it turns the pair into a socket message end point. It passes that
 * end point's Uri to AddJobServer with true as the second argument and stores the outcome in the
 * response.
 */
using System;

using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Net;

namespace GalbeRel.JobServer.ServerManager.Messaging
{
    [Serializable]
    public class AddJobServerRequest : AbstractExecutableXmlRequest<IJobServerManager, AddJobServerResponse>
    {
        private string host;
        private int port;

        public AddJobServerRequest()
            :base()
        {
        }

        public AddJobServerRequest(string host, int port)
            :base()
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
