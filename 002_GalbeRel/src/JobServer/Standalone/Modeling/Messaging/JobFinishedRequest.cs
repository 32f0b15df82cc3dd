/*
 * Modeling request that reports a job's outcome: the job id, a success flag, an error message and
 * the output size.
 */
using System;
using GalbeRel.JobServer.Messaging;

namespace GalbeRel.JobServer.Standalone.Modeling.Messaging
{
    [Serializable]
    public class JobFinishedRequest : ModelingRequest
    {
        private Guid jobGuid;
        private bool success;
        /// <summary>
        /// Null unless set, for example when the job succeeded.
        /// </summary>
        private string errorMessage;
        /// <summary>
        /// Defaults to 0 when not set.
        /// </summary>
        private long outputSize;

        public JobFinishedRequest()
        {
        }

        public Guid JobGuid
        {
            get { return jobGuid; }
            set { jobGuid = value; }
        }

        public bool Success
        {
            get { return success; }
            set { success = value; }
        }

        public string ErrorMessage
        {
            get { return errorMessage; }
            set { errorMessage = value; }
        }

        public long OutputSize
        {
            get { return outputSize; }
            set { outputSize = value; }
        }
    }
}
