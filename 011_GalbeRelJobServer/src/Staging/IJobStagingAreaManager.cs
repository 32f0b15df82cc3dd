using System.IO;
using GalbeRel.AutomationCore.FileShare;

namespace GalbeRel.JobServer.Staging
{
    /// <summary>
    /// Manages one staging area: the input share, backup, configuration and output directories.
    /// </summary>
    public interface IJobStagingAreaManager
    {
        IFileShare InputDataShare { get; }
        DirectoryInfo InputDataBackupDirectory { get; }
        DirectoryInfo JobConfigurationDirectory { get; }
        DirectoryInfo JobOutputDirectory { get; }

        /// <summary>
        /// Tells whether this area holds the job's data, so a caller can pick the right area for a
        /// job.
        /// </summary>
        bool IsOwner(Job job);

        /// <summary>
        /// Clears out the job data from the data directory.
        /// </summary>
        /// <param name="job">The job.</param>
        /// <returns>True if the cleanup was successful, false otherwise.</returns>
        bool ProcessFinishedJob(Job job);
    }
}
