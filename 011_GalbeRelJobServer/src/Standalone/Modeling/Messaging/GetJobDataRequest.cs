using System;
using System.Xml.Serialization;

namespace GalbeRel.JobServer.Standalone.Modeling.Messaging
{
    /// <summary>
    /// Request to retrieve meta data of a job.
    /// </summary>
    [Serializable]
    public class GetJobDataRequest : ModelingRequest
    {
        /// <summary>
        /// Kept as a string here, while the matching response carries a Guid.
        /// </summary>
        private string guid;

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public GetJobDataRequest()
        {
        }

        /// <summary>
        /// Gets or sets the job GUID.
        /// </summary>
        /// <value>The job GUID.</value>
        public string Guid
        {
            get { return guid; }
            set { guid = value; }
        }
    }
}
