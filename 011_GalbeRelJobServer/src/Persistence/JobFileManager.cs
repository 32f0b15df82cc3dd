using System;
using System.IO;

using GalbeRel.AutomationCore.Persistence;

namespace GalbeRel.JobServer.Persistence
{
    /// <summary>
    /// The identifiers have the form "/{jobId}/{name}". The three fixed names keep each job's
    /// input, output and log in one directory named after its GUID.
    /// </summary>
    public class JobFileManager : FileManager, IJobFileManager
    {
        public JobFileManager(DirectoryInfo baseDirectory)
            : base(baseDirectory)
        {
        }

        /// <summary>
        ///   Returns the directory for a given job id.
        /// </summary>
        /// <param name="jobId">The job id.</param>
        /// <returns>The directory or null, if it could not be found.</returns>
        public DirectoryInfo GetDirectory(Guid jobId)
        {
            return GetDirectory(jobId.ToString());
        }

        /// <summary>
        ///   Returns the input file for a given job id.
        /// </summary>
        /// <param name="jobId">The job id.</param>
        /// <returns>The file or null, if it could not be found.</returns>
        public FileInfo GetInputFile(Guid jobId)
        {
            var identifier = GetInputFileIdentifier(jobId);
            return GetFile(identifier);
        }

        /// <summary>
        ///   Returns the output file for a given job id.
        /// </summary>
        /// <param name="jobId">The job id.</param>
        /// <returns>The file or null, if it could not be found.</returns>
        public FileInfo GetOutputFile(Guid jobId)
        {
            var identifier = GetOutputFileIdentifier(jobId);
            return GetFile(identifier);
        }

        /// <summary>
        ///   Returns the log file for a given job id.
        /// </summary>
        /// <param name="jobId">The job id.</param>
        /// <returns>The file or null, if it could not be found.</returns>
        public FileInfo GetLogFile(Guid jobId)
        {
            var identifier = GetLogFileIdentifier(jobId);
            return GetFile(identifier);
        }

        /// <summary>
        ///   Builds an identifier for a given job.
        /// </summary>
        /// <param name="jobId">The job id.</param>
        /// <param name="filename">The file name.</param>
        /// <returns>An identifier for a given job.</returns>
        private string GetFileIdentifier(Guid jobId, string filename)
        {
            // Example: a job ID of 1b4e28ba-2fa1-11d2-883f-0016d3cca427 gives
            // "/1b4e28ba-2fa1-11d2-883f-0016d3cca427/jobin.zip". The Guid is formatted the same
            // way as in GetDirectory.
            return "/" + jobId + "/" + filename;
        }

        /// <summary>
        ///   Builds an identifier of a given job's input file.
        /// </summary>
        /// <param name="jobId">The job id.</param>
        /// <returns>An identifier of a given job's input file.</returns>
        public string GetInputFileIdentifier(Guid jobId)
        {
            return GetFileIdentifier(jobId, "jobin.zip");
        }

        /// <summary>
        ///   Builds an identifier of a given job's output file.
        /// </summary>
        /// <param name="jobId">The job id.</param>
        /// <returns>An identifier of a given job's output file.</returns>
        public string GetOutputFileIdentifier(Guid jobId)
        {
            return GetFileIdentifier(jobId, "jobout.zip");
        }

        /// <summary>
        ///   Builds an identifier of a given job's log file.
        /// </summary>
        /// <param name="jobId">The job id.</param>
        /// <returns>An identifier of a given job's log file.</returns>
        public string GetLogFileIdentifier(Guid jobId)
        {
            return GetFileIdentifier(jobId, "job.log");
        }
    }
}
