/*
 * Serializable request that carries a set of job server configuration values to a job server. When
 * executed, DoExecute passes them to IJobServer.Reconfigure and copies the boolean result into the
 * response's Reconfigured flag.
 */
using System;

using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Messaging;

namespace GalbeRel.JobServer.Messaging
{
    [Serializable]
    public class ReconfigureJobServerRequest
        : AbstractExecutableXmlRequest<IJobServer, ReconfigureJobServerResponse>
    {
        /// <summary>
        /// Leaves the values null until they are set through ConfigurationValues.
        /// </summary>
        public ReconfigureJobServerRequest()
        {
        }

        public ReconfigureJobServerRequest(JobServerConfigurationValues configurationValues)
        {
            this.configurationValues = configurationValues;
        }

        public JobServerConfigurationValues ConfigurationValues
        {
            get { return configurationValues; }
            set { configurationValues = value; }
        }

        override protected void DoExecute(IJobServer jobServer,
            ReconfigureJobServerResponse response)
        {
            // The response only reports what Reconfigure returned; no other outcome is recorded.
            response.Reconfigured = jobServer.Reconfigure(configurationValues);
        }

        JobServerConfigurationValues configurationValues;
    }
}
