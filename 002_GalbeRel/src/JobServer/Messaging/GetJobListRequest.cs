/*
 * An XML request that, when executed against a job server, stores that server's job list in the
 * response; its one setting says whether backup jobs are included.
 */
using System;
using GalbeRel.AutomationCore.Exceptions;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Messaging;

namespace GalbeRel.JobServer.Messaging
{
    [Serializable]
    public class GetJobListRequest : AbstractExecutableXmlRequest<IJobServer, GetJobListResponse>
    {
        private bool includeBackupJobs;

        /// <summary>
        /// The parameterless constructor leaves backup jobs out.
        /// </summary>
        public GetJobListRequest() : this(false)
        {
        }

        public GetJobListRequest(bool includeBackupJobs)
        {
            this.includeBackupJobs = includeBackupJobs;
        }

        public bool IncludeBackupJobs
        {
            get { return includeBackupJobs; }
            set { includeBackupJobs = value; }
        }

        protected override void DoExecute(IJobServer jobServer, GetJobListResponse response)
        {
            response.JobList = jobServer.GetJobList(includeBackupJobs);
        }
    }
}
