/*
 * Provides the shared machinery for workers that run jobs on a standalone job server: accepting
 * jobs, taking configuration at Initialize, and preparing per-job work folders. ExecuteJob unpacks
 * the job's input into work/input, reads its index.xml into indexXml, and then hands over to the
 * subclass's DoExecuteJob. Subclasses call JobFinished when their work ends. It writes an output
 * index.xml that merges any results the application left, packs work/output, and sets the job to
 * Finished or Failed. GetApplicationEnvironment turns the work paths and job parameters into
 * variables for the launched program.
 */
using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Collections;
using GalbeRel.AutomationCore.Factory;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Persistence;
using GalbeRel.AutomationCore.Threading;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.JobServer.Standalone.ApplicationManager;
using GalbeRel.JobServer.Types;
using System.IO;
using System;
using System.Xml; //xml
using System.Collections.Generic;

namespace GalbeRel.JobServer.Standalone
{
    public abstract class AbstractStandaloneJobWorker : AbstractJobWorker, IStandaloneJobWorker
    {
        /// <summary>
        /// These are the names of the environment variables GetApplicationEnvironment sets; through
        /// them the launched program finds its job folders and marker files.
        /// </summary>
        public static readonly string JOB_ID_KEY = "JOB_ID";
        public static readonly string JOB_INPUT_DIRECTORY_KEY = "JOB_INPUT_DIRECTORY";
        public static readonly string JOB_OUTPUT_DIRECTORY_KEY = "JOB_OUTPUT_DIRECTORY";
        public static readonly string JOB_DATA_DIRECTORY_KEY = "JOB_DATA_DIRECTORY";
        public static readonly string JOB_SCRIPT_DIRECTORY_KEY = "JOB_SCRIPT_DIRECTORY";
        public static readonly string JOB_SEMAPHORE_FILE_KEY = "JOB_SEMAPHORE_FILE";
        public static readonly string JOB_SUCCESS_FILE_KEY = "JOB_SUCCESS_FILE";
        public static readonly string JOB_ERROR_FILE_KEY = "JOB_ERROR_FILE";
        public static readonly string JOB_LOG_FILE_KEY = "JOB_LOG_FILE";

        /// <summary>
        /// File names resolved inside WorkDirectory by SemaphoreFile, SuccessFile and ErrorFile.
        /// </summary>
        public static readonly string DEFAULT_SEMAPHORE_FILE = "job.sem";
        public static readonly string DEFAULT_SUCCESS_FILE = "success.txt";
        public static readonly string DEFAULT_ERROR_FILE = "error.txt";

        private JobWorkerConfiguration workerConfiguration;
        private ResourceConfigurationSet requiredResources;
        private JobTypeConfigurationSet supportedJobTypes;

        private DirectoryInfo workDirectory;
        private DirectoryInfo workInputDirectory;
        private DirectoryInfo workOutputDirectory;

        /// <summary>
        /// The parsed input index.xml; it stays null until ExecuteJob reads it, and
        /// GetApplicationEnvironment needs it set.
        /// </summary>
        private JobIndexXml indexXml;

        protected abstract System.Collections.Generic.List<string> DefaultSupportedJobTypes { get; }
        protected abstract System.Collections.Generic.List<string> DefaultRequiredResourceTypes { get; }

        /// <summary>
        /// Empty sets keep RequiredResources and SupportedJobTypes non-null until Initialize
        /// replaces them from a server configuration.
        /// </summary>
        protected AbstractStandaloneJobWorker()
        {
            requiredResources = new ResourceConfigurationSet();
            supportedJobTypes = new JobTypeConfigurationSet();
        }

        protected override void DoDispose()
        {
            base.DoDispose();
        }

        /// <summary>
        /// Expects args[0] to be the Job and args[1] the server configuration; items of other types
        /// count as null. Both null is accepted as a restart. Otherwise the worker's configuration
        /// must exist, every required resource must be available, and a non-null job must also be
        /// of a supported type. For example, a job plus a configuration lacking one of the worker's
        /// resources is rejected, while that configuration with no job is accepted.
        /// </summary>
        public bool Accepts(object[] args)
        {
            if (args.Length < 2)
                return false;

            Job job = args[0] as Job;
            StandaloneJobServerConfiguration jobServerConfiguration = args[1] as StandaloneJobServerConfiguration;

            if (job == null && jobServerConfiguration == null)
                return true;  // possible to restart job server

            if (jobServerConfiguration == null)
            {
                Logger.Warning("No server configuration given");
                return false;
            }

            JobWorkerConfiguration workerConfig = jobServerConfiguration.GetJobWorkerConfiguration(WorkerType);
            if (workerConfig == null)
            {
                Logger.Warning("Couldn't find configuration for job worker '" + WorkerType + "'");
                return false;
            }

            foreach (string resource in workerConfig.RequiredResources)
            {
                if (!jobServerConfiguration.IsResourceAvailable(resource))
                    return false;
            }

            if (job == null)
                return true;  // possible to restart job server

            if (!workerConfig.Supports(job.Type))
                return false;

            return true;
        }
        #region Protected properties

        protected DirectoryInfo WorkDirectory
        {
            // Created on first read under the file manager's directory for the job's Guid and then
            // cached, so Job must be set before this is first read, and later changes to Job don't
            // move the folder.
            get
            {
                if (workDirectory == null)
                    workDirectory = CreateWorkDirectory(this.FileManager, this.Job.Guid);
                return workDirectory;
            }
        }

        protected DirectoryInfo WorkInputDirectory
        {
            get
            {
                // The input and output folders are created lazily as subfolders of WorkDirectory,
                // so reading either one also creates the work folder.
                if (workInputDirectory == null)
                    workInputDirectory = WorkDirectory.CreateSubdirectory("input");
                return workInputDirectory;
            }
        }

        protected DirectoryInfo WorkOutputDirectory
        {
            get
            {
                if (workOutputDirectory == null)
                    workOutputDirectory = WorkDirectory.CreateSubdirectory("output");
                return workOutputDirectory;
            }
        }

        protected JobIndexXml IndexXml
        {
            get
            {
                return indexXml;
            }
        }

        protected virtual FileInfo SemaphoreFile
        {
            get
            {
                // The path is rebuilt on every read, so an override can point a marker file
                // elsewhere and GetApplicationEnvironment passes that path on.
                return FileUtilities.FileInfo(this.WorkDirectory, DEFAULT_SEMAPHORE_FILE);
            }
        }

        protected virtual FileInfo SuccessFile
        {
            get
            {
                return FileUtilities.FileInfo(this.WorkDirectory, DEFAULT_SUCCESS_FILE);
            }
        }

        protected virtual FileInfo ErrorFile
        {
            get
            {
                return FileUtilities.FileInfo(this.WorkDirectory, DEFAULT_ERROR_FILE);
            }
        }

        protected virtual FileInfo LogFile
        {
            get
            {
                // The log file comes from the file manager for this job's Guid rather than from
                // WorkDirectory.
                return FileManager.GetLogFile(this.Job.Guid);
            }
        }

        #endregion 

        #region IStandaloneJobWorker implementation

        public string WorkerType
        {
            get
            {
                // The runtime class name is the key used to look up this worker's configuration,
                // resources and job types.
                return this.GetType().Name;
            }
        }

        public JobWorkerConfiguration DefaultConfiguration
        {
            get
            {
                // A new configuration is built on every read from the subclass defaults, named
                // with the same class name that WorkerType returns.
                JobWorkerConfiguration config = new JobWorkerConfiguration(this.GetType().Name);
                config.SupportedJobTypes.AddRange(this.DefaultSupportedJobTypes);
                config.RequiredResources.AddRange(this.DefaultRequiredResourceTypes);
                return config;
            }
        }

        public JobWorkerConfiguration Configuration
        {
            get
            {
                return this.workerConfiguration;
            }
        }

        public ResourceConfigurationSet RequiredResources
        {
            get
            {
                return this.requiredResources;
            }
        }

        public JobTypeConfigurationSet SupportedJobTypes
        {
            get
            {
                return this.supportedJobTypes;
            }
        }

        public virtual void Initialize(Job job, StandaloneJobServerConfiguration jobServerConfiguration)
        {
            this.Job = job;
            // With no server configuration only Job is set, so Configuration stays null and the
            // resource and job type sets keep their previous values.
            if (jobServerConfiguration != null)
            {
                this.workerConfiguration = jobServerConfiguration.GetJobWorkerConfiguration(this.WorkerType);
                this.requiredResources = jobServerConfiguration.GetResources(this.WorkerType);
                this.supportedJobTypes = jobServerConfiguration.GetJobTypes(this.WorkerType);
            }
        }

        public string SupportingJobType
        {
            get
            {
                if (this.Job == null)
                    return null;
                if (this.Configuration == null)
                    return null;

                // Returns null when either the job or the worker configuration is missing;
                // otherwise the configuration maps the job's type.
                return this.Configuration.GetSupportingJobType(this.Job.Type);
            }
        }

        public virtual bool HasOutputData(Job job)
        {
            if (job == null)
                return false;
            // By default output is handled only for jobs that report result data, and JobFinished
            // skips writing and packing otherwise.
            return job.HasResultData;
        }

        public virtual CanHandleJobResult CanHandle(List<JobParameter> parameters, StandaloneJobServerConfiguration configuration)
        {
            // Every parameter set is accepted unless a subclass narrows this.
            return new CanHandleJobResult(true);
        }

        #endregion 

        #region Job handling

        protected override JobServerError ExecuteJob()
        {
            Logger.Information("Starting Job '" + this.Job.Name + "' at " + this.Job.StartDate);

            JobServerError error = null;

            try
            {
                // Input must be unpacked before index.xml can be read from the input folder, and
                // an unpack error ends the run before the log file is touched.
                error = JobServerUtilities.UnpackInputData(this.Job, this.FileManager.GetInputFile(this.Job.Guid), this.WorkInputDirectory);
                if (error != null)
                    return error;

                // init log file
                FileUtilities.DeleteFile(this.LogFile);

                // create indexXML instance
                FileInfo inputIndexXml = FileUtilities.FileInfo(this.WorkInputDirectory, JobIndexXml.INDEX_XML_NAME);
                // A missing or unreadable index.xml is reported as InputDataInvalid with the job's
                // name, and DoExecuteJob is never reached.
                indexXml = JobIndexXml.CreateInstance(inputIndexXml);
                if (indexXml == null)
                {
                    Logger.Error("Could not read index.xml");
                    return JobServerError.Create(ErrorCode.InputDataInvalid, Job.Name);
                }

                // DoExecuteJob runs only after indexXml is set, which GetApplicationEnvironment
                // depends on. Any exception from the steps above becomes InternalError.
                error = DoExecuteJob();
                if (error != null)
                    return error;
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
                return JobServerError.InternalError;
            }

            return null;
        }

        protected abstract JobServerError DoExecuteJob();

        protected JobServerError JobFinished()
        {
            JobServerError error = null;

            // The output index.xml is written before packing so that it ends up in the package. A
            // failure in either step marks the job failed with that error instead of Finished.
            if (this.HasOutputData(this.Job))
            {
                error = this.WriteOutputIndexXml(this.WorkOutputDirectory);
                if (error == null)
                    error = JobServerUtilities.PackOutputData(this.Job, this.FileManager.GetOutputFile(this.Job.Guid), this.WorkOutputDirectory);
            }

            if (error != null)
                this.JobFailed(error);
            else
                this.JobStatusChanged(JobStatus.Finished);

            return error;
        }

        /// <summary>
        /// Copies every results element, found at any depth in an index.xml the application wrote
        /// to the output folder, under the root of the document being built. This runs before
        /// WriteOutputIndexXml writes the final file to that same path, so the application's file
        /// is read first and then replaced.
        /// </summary>
        protected virtual JobServerError FillOutputIndexXml(XmlDocument document)
        {
            try
            {
                FileInfo resultFile = FileUtilities.FileInfo(this.WorkOutputDirectory, JobIndexXml.INDEX_XML_NAME);
                if (FileUtilities.Exists(resultFile))
                {
                    Logger.Information("Merging " + JobIndexXml.INDEX_XML_NAME + " from application into final " + JobIndexXml.INDEX_XML_NAME);

                    XmlDocument resultIndexXml = new XmlDocument();
                    resultIndexXml.Load(resultFile.FullName);
                    XmlNodeList resultNodes = resultIndexXml.SelectNodes("//results");
                    foreach (XmlNode resultNode in resultNodes)
                    {
                        XmlNode importedNode = document.ImportNode(resultNode, true);
                        document.DocumentElement.AppendChild(importedNode);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return JobServerError.InternalError;
            }

            return null;
        }

        private JobServerError CreateOutputIndexXml(XmlDocument outputIndexXml)
        {
            XmlElement outputJob = null;
            if (indexXml != null)
            {
                // A shallow import copies the input root element with its attributes but without
                // its children. Without an input index, a bare job element carrying the type
                // attribute is created instead.
                outputJob = outputIndexXml.ImportNode(indexXml.Document.GetRoot(), false) as XmlElement;
            }
            else
            {
                outputJob = outputIndexXml.CreateElement("job");
                outputJob.SetAttribute("type", this.Job.Type.ToString());
            }
            outputIndexXml.AppendChild(outputJob);

            // Only the first child named element under the input root is copied, with its whole
            // subtree.
            XmlNode inputElement = indexXml != null ? indexXml.Document.SelectSingleNode("*/element") : null;
            if (inputElement != null)
            {
                XmlNode importedElement = outputIndexXml.ImportNode(inputElement, true);
                outputJob.AppendChild(importedElement);
            }

            try
            {
                JobServerError error = this.FillOutputIndexXml(outputIndexXml);
                if (error != null)
                    return error;
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
                return JobServerError.InternalError;
            }

            return null;
        }

        private JobServerError WriteOutputIndexXml(DirectoryInfo directory)
        {
            try
            {
                // Any exception while building or writing the file is logged and reported as
                // IndexXmlCreationFailed. An error returned by CreateOutputIndexXml passes through
                // unchanged.
                XmlDocument outputIndexXml = new XmlDocument();
                JobServerError error = this.CreateOutputIndexXml(outputIndexXml);
                if (error != null)
                    return error;

                FileInfo outputFile = FileUtilities.FileInfo(directory, JobIndexXml.INDEX_XML_NAME);
                XmlWriter writer = XmlWriter.Create(outputFile.FullName);
                outputIndexXml.WriteTo(writer);
                writer.Flush();
                writer.Close();

                return null;
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
            }

            return JobServerError.Create(ErrorCode.IndexXmlCreationFailed);
        }

        #endregion

        #region Execution environment

        protected virtual void AddPath(ApplicationEnvironment environment, string key, FileSystemInfo fileOrDirectory)
        {
            // A null file or directory yields a variable with a null value rather than being
            // skipped.
            string path = fileOrDirectory != null ? fileOrDirectory.FullName : null;
            environment.AddVariable(key, path);
        }

        protected virtual void AddVariables(ApplicationEnvironment environment)
        {
            // do nothing by default
        }

        protected ApplicationEnvironment GetApplicationEnvironment()
        {
            ApplicationEnvironment environment = new ApplicationEnvironment();
            // The fixed keys go in first, then one variable per job parameter from index.xml, and
            // subclass AddVariables runs last.
            environment.AddVariable(JOB_ID_KEY, this.Job.Guid.ToString());
            AddPath(environment, JOB_INPUT_DIRECTORY_KEY, this.WorkInputDirectory);
            AddPath(environment, JOB_OUTPUT_DIRECTORY_KEY, this.WorkOutputDirectory);
            AddPath(environment, JOB_DATA_DIRECTORY_KEY, JobWorkerUtilities.GetDataDirectory(this.WorkInputDirectory, indexXml));
            AddPath(environment, JOB_SCRIPT_DIRECTORY_KEY, JobWorkerUtilities.GetScriptDirectory(this.WorkInputDirectory, indexXml));
            AddPath(environment, JOB_SEMAPHORE_FILE_KEY, SemaphoreFile);
            AddPath(environment, JOB_SUCCESS_FILE_KEY, SuccessFile);
            AddPath(environment, JOB_ERROR_FILE_KEY, ErrorFile);      
            AddPath(environment, JOB_LOG_FILE_KEY, LogFile);

            // indexXml is dereferenced without a check, so this must run after ExecuteJob has read
            // the input index.
            List<JobParameter> parameters = indexXml.GetJobParameters();
            foreach (JobParameter jobparam in parameters)
                environment.AddVariable(jobparam.Name, jobparam.Value); 

            AddVariables(environment);

            return environment;
        }

        #endregion

        private static DirectoryInfo CreateWorkDirectory(IFileManager fileManager, Guid jobId)
        {
            // The work folder is a work subdirectory of the job's directory from the file manager,
            // and it is created before it is returned.
            DirectoryInfo outputDirectory = fileManager.GetDirectory(jobId.ToString());
            DirectoryInfo tempDirectory = FileUtilities.NewDirectory(outputDirectory, "work");
            return FileUtilities.CreateDirectory(tempDirectory);
        }
    }
}
