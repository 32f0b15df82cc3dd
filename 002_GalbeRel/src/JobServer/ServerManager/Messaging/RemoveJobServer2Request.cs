using System;
using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Net;
using GalbeRel.JobServer.Persistence;
using GalbeRel.JobServer.Proxies;
using GalbeRel.JobServer.ServerManager.Messaging;
using GalbeRel.JobServer.ServerManager.Notification;
using GalbeRel.JobServer.Types;

namespace GalbeRel.JobServer.ServerManager.Messaging
{
    /// <summary>
    /// Removes a JobServer from the pool. The JobServer with the address of the given Uri must be in the pool.
    /// The Uri Attribute is a string and not a Uri, because this message can be directly used as a web service hook.
    /// </summary>
    [Serializable]
    public class RemoveJobServer2Request : AbstractExecutableXmlRequest<IJobServerManager, RemoveJobServerResponse>
    {
        /// <summary>
        /// Kept as a string so the message can be called as a web service hook; it is converted to
        /// a Uri only on execution.
        /// </summary>
        private string jobServerUri;

        public RemoveJobServer2Request()
        {
        }

        public RemoveJobServer2Request(string jobServerUri)
        {
            this.jobServerUri = jobServerUri;
        }

        public string JobServerUri
        {
            get { return jobServerUri; }
            set { jobServerUri = value; }
        }

        /// <summary>
        /// A missing or malformed URI makes the Uri constructor throw here, before the manager is
        /// called.
        /// </summary>
        protected override void DoExecute(IJobServerManager jobServerManager, RemoveJobServerResponse response)
        {
            response.Removed = jobServerManager.RemoveJobServer(new Uri(jobServerUri));
        }
    }
}
