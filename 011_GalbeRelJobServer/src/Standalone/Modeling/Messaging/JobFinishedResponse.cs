using System;
using System.Xml.Serialization;
using GalbeRel.AutomationCore.Messaging;

namespace GalbeRel.JobServer.Standalone.Modeling.Messaging
{
    /// <summary>
    /// Response to a <see cref="JobFinishedRequest">JobFinishedRequest</see>.
    /// </summary>
    [Serializable]
    public class JobFinishedResponse : XmlResponse
    {
        /// <summary>
        /// Creates a new response instance
        /// </summary>
        public JobFinishedResponse()
        {
            // do nothing
        }
    }
}
