/*
 * Reply that carries a job server's configuration values back to the caller; ConfigurationValues
 * stays null until a handler sets it.
 */
using System;

using System.Xml.Serialization;

using GalbeRel.AutomationCore.Messaging;
using GalbeRel.JobServer.Types;

namespace GalbeRel.JobServer.Messaging
{
    [Serializable]
    public class GetConfigurationResponse : XmlResponse
    {
        public GetConfigurationResponse()
        {
        }

        public JobServerConfigurationValues ConfigurationValues
        {
            get { return configurationValues; }
            set { configurationValues = value; }
        }

        private JobServerConfigurationValues configurationValues;
    }
}
