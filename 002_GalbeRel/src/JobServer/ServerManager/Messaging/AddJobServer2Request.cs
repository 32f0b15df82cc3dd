/*
 * Serializable request that carries a job server URI as a string together with a persist flag.
 * When executed against an IJobServerManager, DoExecute turns the string back into a Uri, calls
 * AddJobServer and stores its result in the response.
 */
using System;

using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Net;

namespace GalbeRel.JobServer.ServerManager.Messaging
{
    [Serializable]
    public class AddJobServer2Request
        : AbstractExecutableXmlRequest<IJobServerManager, AddJobServerResponse>
    {
        /// <summary>
        /// Leaves the URI null and persist false until the properties are set.
        /// </summary>
        public AddJobServer2Request()
        {
        }

        public AddJobServer2Request(string jobServerUri, bool persist)
        {
            this.jobServerUri = jobServerUri;
			this.persist = persist;
        }

        public string JobServerUri
        {
            get { return jobServerUri; }
            set { jobServerUri = value; }
        }

        public bool Persist
        {
            get { return persist; }
            set { persist = value; }
        }

        override protected void DoExecute(IJobServerManager jobServerManager,
            AddJobServerResponse response)
        {
			// new Uri throws for a null string or one that is not a valid absolute URI, so a
			// malformed JobServerUri fails here on the receiving side.
			response.AddJobServerResult = jobServerManager.AddJobServer(new Uri(jobServerUri), persist);
        }

        string jobServerUri;
        bool persist;
    }
}
