using System;
using System.Xml.Serialization;

namespace GalbeRel.JobServer.Standalone.Modeling.Messaging
{
    /// <summary>
    /// This request is sent by a SolidDesigner instance when a job has terminated in order to notify the job server.
    /// </summary>
    [Serializable]
    public class JobFinishedRequest : ModelingRequest
    {
        /// <summary>
        /// All fields are filled in by the sender after construction. A false success with a null
        /// errorMessage is possible.
        /// </summary>
        private Guid jobGuid; // The job the terminated.
        private bool success; // Whether the job execution was succesful or not.
        private string errorMessage; // The error message in case the job has failed.
        /// <summary>
        /// Cumulative size of all output files. A long is used so totals above 2 GB do not
        /// overflow.
        /// </summary>
        private long outputSize; // The cumulative size of all output files

        /// <summary>
        /// Creates a new job information response instance.
        /// </summary>
        public JobFinishedRequest()
        {
            // do nothing
        }

        /// <summary>
        /// Gets or sets the GUID of the job to finish.
        /// </summary>
        public Guid JobGuid
        {
            get { return jobGuid; }
            set { jobGuid = value; }
        }

        /// <summary>
        /// Gets or sets whether the job ended succesfully.
        /// </summary>
        public bool Success
        {
            get { return success; }
            set { success = value; }
        }

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        public string ErrorMessage
        {
            get { return errorMessage; }
            set { errorMessage = value; }
        }

        /// <summary>
        /// Gets or sets the cumulative size of all output files.
        /// </summary>
        public long OutputSize
        {
            get { return outputSize; }
            set { outputSize = value; }
        }
    }
}
