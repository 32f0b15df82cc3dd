/*
 * Turns files and directories that appear in a watched file share into jobs on the job server,
 * then moves the handled input to a backup directory. The created-callbacks pass the item to a
 * public SubmitJob overload. When a job configuration directory exists, that overload packs the
 * item with that directory's contents into a temporary zip; otherwise it uses the item's own
 * archive and the index.xml inside it. Both routes end in the private SubmitJob, which creates,
 * uploads and executes the job, and deletes it again if a later step fails. The
 * processed-callbacks move the item to the backup directory or fall back to the base class.
 */
using System;
using System.Collections.Generic;
using System.IO;

using GalbeRel.AutomationCore.FileShare;
using GalbeRel.AutomationCore.FileTransfer.Client;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.AutomationCore.Utilities.Zip;
using GalbeRel.JobServer.Types;

namespace GalbeRel.JobServer.Staging
{
    public class JobSubmitter : DefaultFileShareConsumer
    {
        /// <summary>
        /// Sent as the client reference to CreateJob and used as the prefix of every job name;
        /// JobStagingAreaManager.IsOwner compares this same value with job.ClientRefId.
        /// </summary>
        private string stagingAreaID;
        private IJobServer jobServer;
        private JobStagingAreaConfiguration stagingAreaConfiguration;
        private string callbackAddress;
        private JobSubmittedHandler jobSubmittedCallback;

        /// <summary>
        ///   Constructor.
        /// </summary>
        /// <param name="jobServer">The JobServer instance.</param>
        public JobSubmitter(IJobServer jobServer)
            : this(Guid.NewGuid().ToString(), jobServer, null, null, null)
        {
        }

        /// <summary>
        ///   Constructor.
        /// </summary>
        /// <param name="stagingAreaID">The ID of the staging area that has been created.</param>
        /// <param name="jobServer">The JobServer instance.</param>
        /// <param name="stagingAreaConfiguration">The staging area configuration.</param>
        /// <param name="callbackAddress">The address to be called back by the job server when the job has been finished.</param>
        /// <param name="jobSubmittedCallback">
        ///   A callback to be called when a job has been submitted successfully.
        /// </param>
        public JobSubmitter(string stagingAreaID, IJobServer jobServer, 
            JobStagingAreaConfiguration stagingAreaConfiguration, string callbackAddress, 
            JobSubmittedHandler jobSubmittedCallback)
        {
            // With the single-argument constructor the ID is a fresh GUID and the configuration is
            // null. Then both directory accessors return null and IsValidBackupDirectory rejects
            // the backup directory.
            this.stagingAreaID = stagingAreaID;
            this.jobServer = jobServer;
            this.stagingAreaConfiguration = stagingAreaConfiguration;
            this.callbackAddress = callbackAddress;
            this.jobSubmittedCallback = jobSubmittedCallback;
        }

        /// <summary>
        ///   Returns the job configuration directory.
        /// </summary>
        private DirectoryInfo JobConfigurationDirectory
        {
            get
            {
                if (stagingAreaConfiguration == null)
                {
                    return null;
                }
                return stagingAreaConfiguration.JobConfigurationDirectory;
            }
        }

        /// <summary>
        ///   Returns the input backup directory.
        /// </summary>
        private DirectoryInfo InputBackupDirectory
        {
            get
            {
                if (stagingAreaConfiguration == null)
                {
                    return null;
                }
                return stagingAreaConfiguration.InputBackupDirectory;
            }
        }

        public override void FileCreated(IFileShare fileShare, FileInfo jobFile)
        {
            // The returned Job is discarded, so a failed submission shows only in the log.
            SubmitJob(jobFile);
        }

        public override void DirectoryCreated(IFileShare fileShare, DirectoryInfo jobDirectory)
        {
            SubmitJob(jobDirectory);
        }

        /// <summary>
        /// True when the directory already exists or can be created, so the backup directory need
        /// not exist before the first job. A null directory gives false.
        /// </summary>
        private bool IsValidBackupDirectory(DirectoryInfo directory)
        {
            if (directory == null)
            {
                return false;
            }
            if (FileUtilities.Exists(directory))
            {
                return true;
            }
            var result = FileUtilities.CreateDirectory(directory);
            return result != null;
        }

        public override void FileProcessed(IFileShare fileShare, FileInfo file)
        {
            var backupDirectory = InputBackupDirectory;
            if (IsValidBackupDirectory(backupDirectory))
            {
                Logger.Information("Moving " + file.Name + " to input backup directory '" + backupDirectory.Name + "'");
                var destination = FileUtilities.NewFile(backupDirectory, file.Name);
                // A successful move returns early and skips the base handling. A failed move, or
                // no usable backup directory, falls through to base.FileProcessed.
                if (FileUtilities.Move(file, destination))
                {
                    return;
                }
            }
            base.FileProcessed(fileShare, file);
        }

        public override void DirectoryProcessed(IFileShare fileShare, DirectoryInfo directory)
        {
            var backupDirectory = InputBackupDirectory;
            if (IsValidBackupDirectory(backupDirectory))
            {
                Logger.Information("Moving " + directory.Name + " to input backup directory '" + backupDirectory.Name + "'");
                // The moved directory keeps its name inside the backup directory; the fallback
                // works as for files.
                var destination = FileUtilities.NewDirectory(backupDirectory, directory.Name);
                if (FileUtilities.Move(directory, destination))
                {
                    return;
                }
            }
            base.DirectoryProcessed(fileShare, directory);
        }

        /// <summary>
        ///   Submits a job for processing.
        /// </summary>
        /// <param name="jobDataFile">
        ///   The zip file containing the job configuration and input.
        /// </param>
        /// <returns>
        ///   A binding that holds information about the new job or null, if an error occured.
        /// </returns>
        public Job SubmitJob(FileInfo jobDataFile)
        {
            // Both routes use the same name. Example: ID "jobstaging:host?area=in" and file
            // "a.zip" give "jobstaging:host?area=in&file=a.zip".
            var jobName = CreateJobName(stagingAreaID, jobDataFile);
            var configurationDirectory = JobConfigurationDirectory;
            // An existing configuration directory selects the static route; otherwise the job file
            // must carry its own index.xml.
            if (FileUtilities.Exists(configurationDirectory))
            {
                Logger.Information("Submitting statically configured job " + jobDataFile.Name);

                // build the zip archive from configuration directory and job file
                FileInfo jobArchive = null;
                try
                {
                    // In this route the index.xml comes from the configuration directory, not from
                    // the job file.
                    var jobIndexXml = JobIndexXml.CreateInstance(configurationDirectory);

                    var files = new List<FileInfo>();
                    files.AddRange(configurationDirectory.GetFiles());

                    var directories = new List<DirectoryInfo>();
                    directories.AddRange(configurationDirectory.GetDirectories());

                    files.Add(jobDataFile);

                    jobArchive = BuildArchive(files, directories);
                    return SubmitJob(jobDataFile, jobIndexXml, jobArchive, jobName);
                }
                finally
                {
                    // Runs on return and on exception, so the temporary archive is not left
                    // behind; jobArchive is still null if BuildArchive was not reached.
                    FileUtilities.DeleteFile(jobArchive);
                }
            }
            else
            {
                Logger.Information("Submitting dynamically configured job " + jobDataFile.Name);

                // get the index.xml from within the job archive
                var jobIndexXml = JobIndexXml.CreateInstanceFromArchive(jobDataFile);
                // The job file is uploaded unchanged, so it serves as both the job data and the
                // archive, and nothing temporary needs deleting.
                return SubmitJob(jobDataFile, jobIndexXml, jobDataFile, jobName);
            }
        }

        /// <summary>
        ///   Submits a job for processing.
        /// </summary>
        /// <param name="jobDataDirectory">The directory containing the configuration and input data.</param>
        /// <returns>
        ///   A binding that holds information about the new job or null, if an error occured.
        /// </returns>
        public Job SubmitJob(DirectoryInfo jobDataDirectory)
        {
            var jobName = CreateJobName(stagingAreaID, jobDataDirectory);
            var configurationDirectory = JobConfigurationDirectory;
            if (FileUtilities.Exists(configurationDirectory))
            {
                Logger.Information("Submitting statically configured job in directory " + jobDataDirectory.Name);

                // build the zip archive from configuration directory and job data directory
                FileInfo jobArchive = null;
                try
                {
                    var jobIndexFile = FileUtilities.FileInfo(jobDataDirectory, JobIndexXml.INDEX_XML_NAME);
                    // An index.xml in the data directory takes precedence over the one in the
                    // configuration directory.
                    var jobIndexXml = jobIndexFile.Exists
                        ? JobIndexXml.CreateInstance(jobIndexFile) // uses job data index
                        : JobIndexXml.CreateInstance(configurationDirectory); // uses configuration XML (assumes it has been configured for the job type)
                    // Configuration entries whose name also exists in the data directory are left
                    // out, so the archive holds only the data directory's version. Example:
                    // configuration holds index.xml and tool.cfg, data holds index.xml and
                    // input.csv. The files list becomes tool.cfg, then index.xml and input.csv
                    // from the data directory.
                    var files = GetFiles(configurationDirectory, jobDataDirectory);
                    var directories = GetDirectories(configurationDirectory, jobDataDirectory);

                    files.AddRange(jobDataDirectory.GetFiles());
                    directories.AddRange(jobDataDirectory.GetDirectories());

                    jobArchive = BuildArchive(files, directories);
                    return SubmitJob(jobDataDirectory, jobIndexXml, jobArchive, jobName);
                }
                finally
                {
                    FileUtilities.DeleteFile(jobArchive);
                }
            }
            else
            {
                Logger.Information("Submitting dynamically configured job in directory " + jobDataDirectory.Name);
                var files = jobDataDirectory.GetFiles();
                // The directory must hold exactly one file, which is taken as the archive;
                // GetFiles lists only files, so subdirectories do not count. Zero files or two or
                // more are logged as an error and give null.
                if (files.Length == 1)
                {
                    var jobArchive = files[0];
                    var jobIndexXml = JobIndexXml.CreateInstanceFromArchive(jobArchive);
                    // The directory is reported as the job data while its single file is uploaded.
                    return SubmitJob(jobDataDirectory, jobIndexXml, jobArchive, jobName);
                }
                else
                {
                    Logger.Error("Directory " + jobDataDirectory.Name + " contains " + files.Length + " files - cannot handle");
                    return null;
                }
            }
        }

        /// <summary>
        /// Compares by name only and looks at the top level of both directories.
        /// </summary>
        private List<FileInfo> GetFiles(DirectoryInfo sourceDirectory, DirectoryInfo exclusionDirectory)
        {
            var result = new List<FileInfo>();
            foreach (var file in sourceDirectory.GetFiles())
            {
                var fileExclude = FileUtilities.FileInfo(exclusionDirectory, file.Name);
                if (!fileExclude.Exists)
                {
                    result.Add(file);
                }
                else
                {
                    Logger.Information("Ignoring '" + file.FullName + "' because the job data contains its own version");
                }
            }
            return result;
        }

        private List<DirectoryInfo> GetDirectories(DirectoryInfo sourceDirectory, DirectoryInfo exclusionDirectory)
        {
            var result = new List<DirectoryInfo>();
            foreach (var childDirectory in sourceDirectory.GetDirectories())
            {
                var childDirectoryExclude = FileUtilities.DirectoryInfo(exclusionDirectory, childDirectory.Name);
                if (!childDirectoryExclude.Exists)
                {
                    result.Add(childDirectory);
                }
                else
                {
                    Logger.Information("Ignoring '" + childDirectory.FullName + "' because the job data contains its own version");
                }
            }
            return result;
        }
        
        /// <summary>
        /// Steps are create, upload, execute. If upload or execute fails, the created job is
        /// deleted and null is returned, so no half-started job remains. An exception is logged,
        /// and the job created so far is deleted too.
        /// </summary>
        private Job SubmitJob(FileSystemInfo jobData, JobIndexXml jobIndexXml, FileInfo jobArchive, string jobName)
        {
            // Declared outside the try so that the catch block can still delete a job that was
            // already created.
            var result = default(Job);

            try
            {
                // These checks run before any server call, so an early return here leaves nothing
                // to clean up on the server.
                if (jobIndexXml == null)
                {
                    Logger.Error("No index.xml");
                    return null;
                }
                if (!FileUtilities.Exists(jobArchive))
                {
                    Logger.Error("No job file");
                    return null;
                }
                
                var jobType = jobIndexXml.JobType;
                if (Strings.IsEmpty(jobType))
                {
                    Logger.Error("No job type in index.xml");
                    return null;
                }

                var jobDescriptor = new JobDescriptor(jobType);
                jobDescriptor.Name = jobName;
                jobDescriptor.Description = "Job submitted by staging file " + jobArchive.Name;
                var locale = stagingAreaConfiguration != null ? stagingAreaConfiguration.JobLocale : null;
                if (!Strings.IsEmpty(locale))
                {
                    jobDescriptor.Locale = locale;
                }

                // Each later step runs only while success is still true; a null result skips the
                // upload and execution.
                result = jobServer.CreateJob(jobDescriptor, jobIndexXml.GetJobParameters(), stagingAreaID);
                var success = result != null;
                if (success)
                {
                    success = UploadJobData(jobServer, result, jobArchive);
                }

                if (success)
                {
                    success = jobServer.ExecuteJob(result.Guid, callbackAddress);
                }

                if (success)
                {
                    if (jobSubmittedCallback != null)
                    {
                        // The callback runs only after upload and execution both succeeded.
                        jobSubmittedCallback.Invoke(jobData, result);
                    }
                }
                else if (result != null)
                {
                    // A job that was created but failed upload or execution is deleted and null is
                    // returned.
                    jobServer.DeleteJob(result.Guid, true);
                    result = null;
                }

            }
            catch (Exception exception)
            {
                Logger.Error(exception);
                if (result != null)
                {
                    // The delete has its own try, so a second failure is logged without escaping
                    // and result still ends as null.
                    try
                    {
                        jobServer.DeleteJob(result.Guid, true);
                    }
                    catch (Exception deleteException)
                    {
                        Logger.Error(deleteException);
                    }
                    result = null;
                }
            }

            return result;
        }

        /// <summary>
        /// Joins the staging area ID and the item's name with "&amp;file="; SubmitJob uses the
        /// result as the job name.
        /// </summary>
        internal static string CreateJobName(string stagingAreaID, FileSystemInfo jobData)
        {
            return stagingAreaID + "&file=" + jobData.Name;
        }

        /// <summary>
        /// Asks the server for its transfer connections and uploads the zip to job.InputData. It
        /// returns false when no transfer client can be created from those connections.
        /// </summary>
        public static bool UploadJobData(IJobServer jobServer, Job job, FileInfo zipFile)
        {
            var result = false;

            // get the first usable way for uploading the file
            var connectionStrings = jobServer.GetFileTransferConnections();
            var fileTransferClient = FileTransferClient.CreateInstance(connectionStrings);
            if (fileTransferClient != null)
            {
                result = fileTransferClient.UploadFile(job.InputData, zipFile);
            }

            return result;
        }

        private static FileInfo BuildArchive(List<FileInfo> files, List<DirectoryInfo> directories)
        {
            // The archive is a new temporary file; a null builder ends with a null archive.
            var result = FileUtilities.NewTempFile();
            var zipBuilder = ZipBuilder.CreateInstance(result, true);
            if (zipBuilder == null)
            {
                return null;
            }

            var success = true;
            try
            {
                // `&=` evaluates its right side every time, so the directories are added even when
                // adding the files failed.
                success &= zipBuilder.Add(files);
                success &= zipBuilder.Add(directories, true);
            }
            finally
            {
                // Closing in finally releases the builder even if Add throws.
                zipBuilder.Close();
            }

            if (!success)
            {
                // A partly built archive is deleted and null returned, so callers never upload an
                // incomplete zip.
                FileUtilities.DeleteFile(result);
                result = null;
            }

            return result;
        }
    }
}
