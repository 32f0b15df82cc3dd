using System;
using System.Collections.Generic;
using GalbeRel.JobServer.Types;

namespace GalbeRel.JobServer.Persistence
{
    /// <summary>
    /// Persistent store of jobs. Boolean results report whether the change was committed.
    /// </summary>
    public interface IJobDatabase
    {
        bool Add(Job job);
        bool Delete(Guid jobId, bool force);
        Job GetJob(Guid jobId);
        List<Job> GetJobList();
        List<Job> GetJobList(bool includeBackupJobs);
        List<Job> FindJobs(string filterExpression);
        List<Job> FindJobs(string filterExpression, string sortOrderExpression);
        /// <summary>
        /// Gets the call back URI of the specified job or null if not set.
        /// </summary>
        /// <param name="jobId">The job identifier.</param>
        /// <returns>The call back URI.</returns>
        string GetCallbackUri(Guid jobId);
        /// <summary>
        /// Sets the call back URI of the specified job.
        /// </summary>
        /// <param name="jobGuid">The job identifier.</param>
        /// <param name="callbackUri">The call back URI. May be null or empty in which case call back URI is unset.</param>
        /// <returns>Whether the operation was successfull.</returns>
        bool SetCallbackUri(Guid jobGuid, string callbackUri);

        /// <summary>
        /// Gives access to the files of the jobs stored here, keyed by the same job ids.
        /// </summary>
        IJobFileManager FileManager { get; }

        void Purge();
        bool Update(Job job);
        bool UpdateJobServer(Guid jobGuid, string jobServer);
        /// <summary>
        /// Applies a status change event, which is the path taken by
        /// IJobStatusChangedHandler.JobStatusChanged.
        /// </summary>
        bool UpdateJobStatus(JobStatusChangedEvent jobStatusChangedEvent);
    }
}
