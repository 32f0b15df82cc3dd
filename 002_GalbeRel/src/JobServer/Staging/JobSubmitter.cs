/*
 * Turns files and directories that appear in a watched file share into jobs on a job server. With
 * static configuration, share events call SubmitJob, which zips the item together with the staging
 * area's job configuration directory into a temporary archive. With dynamic configuration, the
 * item itself is the archive and the job index is read from it. The private SubmitJob then creates
 * the job, uploads the archive, starts execution and calls the optional callback, deleting the job
 * again if any step fails. Processed items are moved to the input backup directory when one is
 * usable.
 */
using System;
using System.Collections.Generic;
using System.IO;

using GalbeRel.AutomationCore.FileShare;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.AutomationCore.Utilities.Zip;
using GalbeRel.AutomationCore.FileTransfer.Client;
using GalbeRel.JobServer.Types;

namespace GalbeRel.JobServer.Staging
{
    /// <summary>
    /// Creates jobs based on specifications found in the config file
    /// </summary>
    public class JobSubmitter : DefaultFileShareConsumer
    {
        /// <summary>
        /// Prefixes every job name and is passed as the third argument to CreateJob.
        /// </summary>
        private string stagingAreaID;
        private IJobServer jobServer;
        private JobStagingAreaConfiguration stagingAreaConfiguration;
        /// <summary>
        /// Passed to ExecuteJob together with each job's Guid. It is null when the single-argument
        /// constructor is used.
        /// </summary>
        private string callbackAddress;
        /// <summary>
        /// Optional. It is invoked with the submitted item and the new job only after execution has
        /// started successfully.
        /// </summary>
        private JobSubmittedHandler jobSubmittedCallback;

        /// <summary>
        /// Uses a fresh Guid as the staging area ID and passes no configuration, callback address
        /// or callback. As a result, JobConfigurationDirectory and InputBackupDirectory both return
        /// null.
        /// </summary>
        public JobSubmitter(IJobServer jobServer)
            : this(Guid.NewGuid().ToString(), jobServer, null, null, null)
        {
        }

        public JobSubmitter(string stagingAreaID, IJobServer jobServer, JobStagingAreaConfiguration stagingAreaConfiguration, string callbackAddress, JobSubmittedHandler jobSubmittedCallback)
        {
            this.stagingAreaID = stagingAreaID;
            this.jobServer = jobServer;
            this.stagingAreaConfiguration = stagingAreaConfiguration;
            this.callbackAddress = callbackAddress;
            this.jobSubmittedCallback = jobSubmittedCallback;
        }

        /// <summary>
        /// Returns null without a staging area configuration. SubmitJob takes the dynamic path
        /// whenever this directory does not exist.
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

        #region Event handlers
        public override void FileCreated(IFileShare fileShare, FileInfo jobFile)
        {
            SubmitJob(jobFile);
        }

        public override void DirectoryCreated(IFileShare fileShare, DirectoryInfo jobDirectory)
        {
            SubmitJob(jobDirectory);
        }

        /// <summary>
        /// Returns true when the backup directory already exists or can be created now. It returns
        /// false for null or a failed creation, which makes the processed handlers fall back to the
        /// base behaviour.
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

            DirectoryInfo created = FileUtilities.CreateDirectory(directory);

            return (created != null);
        }

        /// <summary>
        /// Moves the processed file into the backup directory under its own name. The base class
        /// handles the file only when there is no usable backup directory or the move fails.
        /// </summary>
        public override void FileProcessed(IFileShare fileShare, FileInfo file)
        {
            DirectoryInfo backupDirectory = InputBackupDirectory;

            if (IsValidBackupDirectory(backupDirectory))
            {
                Logger.Information("Moving " + file.Name + " to input backup directory '" + backupDirectory.Name + "'");
                
                FileInfo targetFile = FileUtilities.NewFile(backupDirectory, file.Name);

                if (FileUtilities.Move(file, targetFile)) return;
            }

            base.FileProcessed(fileShare, file);
        }

        /// <summary>
        /// Applies the same rule as FileProcessed to a whole directory.
        /// </summary>
        public override void DirectoryProcessed(IFileShare fileShare, DirectoryInfo directory)
        {
            DirectoryInfo backupDirectory = InputBackupDirectory;

            if (IsValidBackupDirectory(backupDirectory))
            {
                Logger.Information("Moving " + directory.Name + " to input backup directory '" + backupDirectory.Name + "'");
                
                DirectoryInfo targetDirectory = FileUtilities.NewDirectory(backupDirectory, directory.Name);

                if (FileUtilities.Move(directory, targetDirectory)) return;
            }

            base.DirectoryProcessed(fileShare, directory);
        }
        #endregion

        /// <summary>
        /// With static configuration, every file and subdirectory of the configuration directory,
        /// plus the data file, go into a temporary zip, and the index comes from the configuration
        /// directory. With dynamic configuration, the data file must itself be the archive holding
        /// the index. The temporary zip is deleted in finally whether submission succeeds or
        /// throws, so the upload has to finish inside SubmitJob.
        /// </summary>
        public Job SubmitJob(FileInfo jobDataFile)
        {
            string jobName = CreateJobName(stagingAreaID, jobDataFile);

            DirectoryInfo jobConfigDir = JobConfigurationDirectory;

            if (FileUtilities.Exists(jobConfigDir))
            {
                Logger.Information("Submitting statically configured job " + jobDataFile.Name);

                FileInfo jobArchive = null;
                try
                {
                    // Create list including job data file and job config
                    JobIndexXml indexXml = JobIndexXml.CreateInstance(jobConfigDir);

                    List<FileInfo> files = new List<FileInfo>(jobConfigDir.GetFiles());
                    List<DirectoryInfo> directories = new List<DirectoryInfo>(jobConfigDir.GetDirectories());

                    files.Add(jobDataFile);

                    jobArchive = BuildArchive(files, directories);

                    return SubmitJob(jobDataFile, indexXml, jobArchive, jobName);
                }
                finally
                {
                    FileUtilities.DeleteFile(jobArchive);
                }
            }
            else
            {
                Logger.Information("Submitting dynamically configured job " + jobDataFile.Name);
                JobIndexXml indexXml = JobIndexXml.CreateInstanceFromArchive(jobDataFile);
                return SubmitJob(jobDataFile, indexXml, jobDataFile, jobName);
            }
        }

        /// <summary>
        /// In the static case, an index file inside the data directory overrides the one in the
        /// configuration directory. Configuration entries whose names also exist in the data
        /// directory are left out, so the data's own version wins. In the dynamic case the
        /// directory must hold exactly one file, which is used as the archive. Any other count is
        /// logged and yields null.
        /// </summary>
        public Job SubmitJob(DirectoryInfo jobDataDirectory)
        {
            string jobName = CreateJobName(stagingAreaID, jobDataDirectory);

            DirectoryInfo jobConfigDir = JobConfigurationDirectory;

            if (FileUtilities.Exists(jobConfigDir))
            {
                Logger.Information("Submitting statically configured job in directory " + jobDataDirectory.Name);

                FileInfo jobArchive = null;
                try
                {
                    // Create list including job data file and job config
                    FileInfo jobIndexFile = FileUtilities.FileInfo(jobDataDirectory, JobIndexXml.INDEX_XML_NAME);

                    JobIndexXml indexXml = jobIndexFile.Exists ? JobIndexXml.CreateInstance(jobIndexFile) :
                        JobIndexXml.CreateInstance(jobConfigDir);

                    List<FileInfo> files = GetFiles(jobConfigDir, jobDataDirectory);
                    List<DirectoryInfo> directories = GetDirectories(jobConfigDir, jobDataDirectory);

                    // Data directory entries are added after the filtered configuration entries.
                    files.AddRange(jobDataDirectory.GetFiles());
                    directories.AddRange(jobDataDirectory.GetDirectories());

                    jobArchive = BuildArchive(files, directories);

                    return SubmitJob(jobDataDirectory, indexXml, jobArchive, jobName);
                }
                finally
                {
                    FileUtilities.DeleteFile(jobArchive);
                }
            }
            else
            {
                Logger.Information("Submitting dynamically configured job in directory " + jobDataDirectory.Name);

                FileInfo[] files = jobDataDirectory.GetFiles();

                if (files.Length == 1)
                {
                    FileInfo jobArchive = files[0];
                    JobIndexXml indexXml = JobIndexXml.CreateInstanceFromArchive(jobArchive);

                    return SubmitJob(jobDataDirectory, indexXml, jobArchive, jobName);
                }
                else
                {
                    Logger.Error("Directory " + jobDataDirectory.Name + " contains " + files.Length + " files - cannot handle");
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the files of sourceDirectory whose names are absent from exclusionDirectory. For
        /// example, a.txt and b.txt in the configuration, with b.txt in the data, yield only a.txt.
        /// </summary>
        private List<FileInfo> GetFiles(DirectoryInfo sourceDirectory, DirectoryInfo exclusionDirectory)
        {
            List<FileInfo> containerFiles = new List<FileInfo>();

            FileInfo[] files = sourceDirectory.GetFiles();
            foreach (FileInfo fi in files)
            {
                FileInfo exclusionFile = FileUtilities.FileInfo(exclusionDirectory, fi.Name);

                if (!exclusionFile.Exists)
                {
                    containerFiles.Add(fi);
                }
                else
                {
                    Logger.Information("Ignoring '" + fi.FullName + "' because the job data contains its own version");
                }
            }

            return containerFiles;
        }

        /// <summary>
        /// Does the same as GetFiles for subdirectories: any whose name already exists in
        /// exclusionDirectory is skipped and logged.
        /// </summary>
        private List<DirectoryInfo> GetDirectories(DirectoryInfo sourceDirectory, DirectoryInfo exclusionDirectory)
        {
            List<DirectoryInfo> containerDirectories = new List<DirectoryInfo>();

            DirectoryInfo[] directories = sourceDirectory.GetDirectories();
            foreach (DirectoryInfo di in directories)
            {
                DirectoryInfo exclusionFile = FileUtilities.DirectoryInfo(exclusionDirectory, di.Name);

                if (!exclusionFile.Exists)
                {
                    containerDirectories.Add(di);
                }
                else
                {
                    Logger.Information("Ignoring '" + di.FullName + "' because the job data contains its own version");
                }
            }

            return containerDirectories;
        }

        /// <summary>
        /// Runs these steps in order: check the index, the archive and the job type, create the
        /// job, upload the archive to the job's InputData, then execute. A null job or a false
        /// result stops the later steps, and a job already created is deleted again. Exceptions are
        /// logged, not thrown, and every failure path returns null.
        /// </summary>
        private Job SubmitJob(FileSystemInfo jobData, JobIndexXml jobIndexXml, FileInfo jobArchive, string jobName)
        {
            Job job = null;
            
            try
            {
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

                string jobType = jobIndexXml.JobType;

                if (Strings.IsEmpty(jobType))
                {
                    Logger.Error("No job type in index.xml");
                    return null;
                }

                JobDescriptor jobDescriptor = new JobDescriptor(jobType);
                jobDescriptor.Name = jobName;
                jobDescriptor.Description = "Job submitted by staging file " + jobArchive.Name;

                // A non-empty locale from the configuration replaces the descriptor's own. Without
                // a configuration the locale is left as it is.
                string jobLocale = stagingAreaConfiguration == null ? null : stagingAreaConfiguration.JobLocale;

                if (!Strings.IsEmpty(jobLocale))
                {
                    jobDescriptor.Locale = jobLocale;
                }

                job = jobServer.CreateJob(jobDescriptor, jobIndexXml.GetJobParameters(), stagingAreaID);

                bool success = (job != null);
                if (success)
                {
                    success = UploadJobData(jobServer, job, jobArchive);
                }

                if (success)
                {
                    success = jobServer.ExecuteJob(job.Guid, callbackAddress);
                }

                if (success)
                {
                    if (jobSubmittedCallback != null)
                    {
                        jobSubmittedCallback(jobData, job);
                    }
                }
                else if (job != null)
                {
                    jobServer.DeleteJob(job.Guid, true);
                    
                    job = null;
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);

                // The cleanup delete has its own try, so a second failure is only logged and
                // cannot escape this method.
                if (job != null)
                {
                    try
                    {
                        jobServer.DeleteJob(job.Guid, true);
                    }
                    catch (Exception deleteException)
                    {
                        Logger.Error(deleteException);
                    }

                    job = null;
                }
            }

            return job;
        }

        /// <summary>
        /// For example, staging area ID abc and data file order.zip give the name
        /// abc&amp;file=order.zip.
        /// </summary>
        internal static string CreateJobName(string stagingAreaID, FileSystemInfo jobData)
        {
            return stagingAreaID + "&file=" + jobData.Name;
        }

        /// <summary>
        /// Builds a file transfer client from the server's connection list and uploads the zip to
        /// the job's InputData. It returns false without uploading when no client can be created.
        /// </summary>
        public static bool UploadJobData(IJobServer jobServer, Job job, FileInfo zipFile)
        {
            bool success = false;

            List<string> connections = jobServer.GetFileTransferConnections();

            FileTransferClient client = FileTransferClient.CreateInstance(connections);

            if (client != null)
            {
                success = client.UploadFile(job.InputData, zipFile);
            }

            return success;
        }

        /// <summary>
        /// Zips the files, then the directories with an extra true flag, into a new temporary file.
        /// The two Add results are combined with &amp;=, so if either fails the temporary file is
        /// deleted and null is returned. The builder is closed in finally even when Add throws.
        /// When no builder can be created, null is returned.
        /// </summary>
        private static FileInfo BuildArchive(List<FileInfo> files, List<DirectoryInfo> directories)
        {
            FileInfo file = FileUtilities.NewTempFile();

            ZipBuilder zipBuilder = ZipBuilder.CreateInstance(file, true);

            if (zipBuilder == null)
            {
                return null;
            }

            bool success = true;

            try
            {
                success &= zipBuilder.Add(files);
                success &= zipBuilder.Add(directories, true);
            }
            finally
            {
                zipBuilder.Close();
            }

            if (!success)
            {
                FileUtilities.DeleteFile(file);
                file = null;
            }

            return file;
        }
    }
}
