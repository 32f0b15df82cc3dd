using System.Xml.Serialization;
using GalbeRel.AutomationCore.Messaging;

namespace GalbeRel.JobServer.Standalone.Modeling.Messaging
{
    /// <summary>
    /// Base class for any request being sent to the JobServer.
    /// </summary>
    public class ModelingRequest : XmlRequest
    {
        /// <summary>
        /// Creates a new request that may be sent to the JoBServer.
        /// </summary>
        public ModelingRequest()
        {
        }
    }
}
