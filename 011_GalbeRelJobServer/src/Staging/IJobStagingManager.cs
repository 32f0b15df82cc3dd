using System.Collections.Generic;
using System.IO;
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.JobServer.Staging
{
    /// <summary>
    /// jobData is a FileSystemInfo, so a submission may arrive as either a file or a directory.
    /// </summary>
    public delegate void JobSubmittedHandler(FileSystemInfo jobData, Job job);
    public delegate void JobFinishedHandler(Job job);

    public interface IJobStagingManager
    {
        event JobSubmittedHandler JobSubmittedEvent;
        event JobFinishedHandler JobFinishedEvent;
        List<IJobStagingAreaManager> JobStagingAreaManagers { get; }
        /// <summary>
        /// Gets the callback address.
        /// The address can be an IP address, a UNC path, hostname or a drive letter, depending on the current JobStagingManager configuration.
        /// </summary>
        /// <value>
        /// The callback address.
        /// </value>
        string CallbackAddress { get; }

        /// <summary>
        /// Returns the area that owns the job, as decided by IsOwner.
        /// </summary>
        IJobStagingAreaManager GetJobStagingManager(Job job);
    }
}
