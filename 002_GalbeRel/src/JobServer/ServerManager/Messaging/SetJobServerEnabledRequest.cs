/*
 * Asks a job server manager to enable or disable the job server at a given URI. DoExecute parses
 * the URI, calls SetJobServerEnabled and returns the resulting enabled state in the response.
 */
using System;

using System.Xml.Serialization;

using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Messaging;

namespace GalbeRel.JobServer.ServerManager.Messaging
{
    [Serializable]
    public class SetJobServerEnabledRequest : AbstractExecutableXmlRequest<IJobServerManager, SetJobServerEnabledResponse>
    {
        public SetJobServerEnabledRequest()
        {
        }

        public SetJobServerEnabledRequest(string jobServerUri, bool enabled)
        {
            this.jobServerUri = jobServerUri;
            this.enabled = enabled;
        }

        public string JobServerUri
        {
            get { return jobServerUri; }
            set { jobServerUri = value; }
        }

        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        protected override void DoExecute(IJobServerManager jobServerManager, SetJobServerEnabledResponse response)
        {
            // new Uri throws on a null or malformed string, so a bad JobServerUri fails the
            // request before the manager is called.
            response.IsEnabled = jobServerManager.SetJobServerEnabled(new Uri(jobServerUri), Enabled);
        }

        private string jobServerUri;
        private bool enabled;
    }
}
