using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Persistence;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.JobServer.Types;

namespace GalbeRel.JobServer.Standalone
{
	/// <summary>
	/// Base class for job workers that are executed stand-alone, meaning not requiring
	/// a distributed environment (network server). They MUST be able to run on a local
	/// workstation.
	/// This class manages work directories for the worker and the job index.xml files.
	/// </summary>
	public abstract class AbstractStandaloneJobWorker : AbstractJobWorker, IStandaloneJobWorker
	{
		// These keys can be used by the derived classes as placeholders in configured strings,
		// e.g. within the configuration of arguments or environment variables.
		// They allow the derived classes access to the context of the current job.
		public static readonly string JOB_ID_KEY = "JOB_ID";
		public static readonly string JOB_INPUT_DIRECTORY_KEY = "JOB_INPUT_DIRECTORY";
		public static readonly string JOB_OUTPUT_DIRECTORY_KEY = "JOB_OUTPUT_DIRECTORY";
		public static readonly string JOB_DATA_DIRECTORY_KEY = "JOB_DATA_DIRECTORY";
		public static readonly string JOB_SCRIPT_DIRECTORY_KEY = "JOB_SCRIPT_DIRECTORY";

		public static readonly string JOB_SEMAPHORE_FILE_KEY = "JOB_SEMAPHORE_FILE";
		public static readonly string JOB_SUCCESS_FILE_KEY = "JOB_SUCCESS_FILE";
		public static readonly string JOB_ERROR_FILE_KEY = "JOB_ERROR_FILE";
		public static readonly string JOB_LOG_FILE_KEY = "JOB_LOG_FILE";

		public static readonly string DEFAULT_SEMAPHORE_FILE = "job.sem";
		public static readonly string DEFAULT_SUCCESS_FILE = "success.txt";
		public static readonly string DEFAULT_ERROR_FILE = "error.txt";

		#region Configuration settings for job worker

		private JobWorkerConfiguration workerConfiguration;
		private ResourceConfigurationSet requiredResources;
		private JobTypeConfigurationSet supportedJobTypes;

		protected abstract List<string> DefaultSupportedJobTypes { get; }
		protected abstract List<string> DefaultRequiredResourceTypes { get; }

		protected abstract JobServerError DoExecuteJob();

		protected AbstractStandaloneJobWorker()
		{
			this.requiredResources = new ResourceConfigurationSet();
			this.supportedJobTypes = new JobTypeConfigurationSet();
		}

		protected override void DoDispose()
		{
			base.DoDispose();
		}

		/// <summary>
		/// Needs at least two arguments: a Job and a StandaloneJobServerConfiguration. If both are
		/// null the call only probes and is accepted. Without a job, only resource availability is
		/// checked. With a job, its type must also be supported.
		/// </summary>
		public bool Accepts(object[] args)
		{
			if (args.Length < 2)
			{
				return false;
			}

			Job job = args[0] as Job;
			StandaloneJobServerConfiguration jobServerConfiguration = args[1] as StandaloneJobServerConfiguration;
			if (job == null && jobServerConfiguration == null)
			{
				return true;
			}

			if (jobServerConfiguration == null)
			{
				Logger.Warning("No server configuration given");
				return false;
			}

			JobWorkerConfiguration workerConfiguration = jobServerConfiguration.GetJobWorkerConfiguration(this.WorkerType);
			if (workerConfiguration == null)
			{
				Logger.Warning("Couldn't find configuration for job worker '" + this.WorkerType + "'");
				return false;
			}

			foreach (string resourceName in workerConfiguration.RequiredResources)
			{
				bool available = jobServerConfiguration.IsResourceAvailable(resourceName);
				if (!available)
				{
					return false;
				}
			}
			if (job == null)
			{
				return true;
			}
			if (!workerConfiguration.Supports(job.Type))
			{
				return false;
			}
			return true;
		}

		#endregion

		#region Work directories and files

		private DirectoryInfo workDirectory;

		/// <summary>
		/// ~/work/ (every job worker has its own work directory)
		/// </summary>
		protected DirectoryInfo WorkDirectory
		{
			// Created on first use from the FileManager and the job Guid, so Start must have set
			// the file manager and a job must be set before this is read.
			get
			{
				if (this.workDirectory == null)
				{
					this.workDirectory = CreateWorkDirectory(this.FileManager, this.Job.Guid);
				}
				return this.workDirectory;
			}
		}

		private DirectoryInfo workInputDirectory;
		/// <summary>
		/// ~/work/input/
		/// </summary>
		protected DirectoryInfo WorkInputDirectory
		{
			get
			{
				if (this.workInputDirectory == null)
				{
					this.workInputDirectory = this.WorkDirectory.CreateSubdirectory("input");
				}
				return this.workInputDirectory;
			}
		}

		private DirectoryInfo workOutputDirectory;
		/// <summary>
		/// ~/work/output/
		/// </summary>
		protected DirectoryInfo WorkOutputDirectory
		{
			get
			{
				if (this.workOutputDirectory == null)
				{
					this.workOutputDirectory = this.WorkDirectory.CreateSubdirectory("output");
				}
				return this.workOutputDirectory;
			}
		}

		// NOTE: For the time beeing, we need to keep this basically static method for all
		// those places (default implementation) that must create work directories without having
		// any job worker instance around.
		private static DirectoryInfo CreateWorkDirectory(IFileManager fileManager, Guid jobId)
		{
			DirectoryInfo jobDirectory = fileManager.GetDirectory(jobId.ToString());
			DirectoryInfo workDirectory = FileUtilities.NewDirectory(jobDirectory, "work");
			return FileUtilities.CreateDirectory(workDirectory);
		}

		#endregion

		#region Index XML

		private JobIndexXml indexXml;
		/// <summary>
		/// The same "index.xml" file that is within every unpacked job data, which serves as an index
		/// into the job data and meta-data (like the job type).
		/// </summary>
		protected JobIndexXml IndexXml
		{
			get { return this.indexXml; }
		}

		protected virtual FileInfo SemaphoreFile
		{
			get { return FileUtilities.FileInfo(this.WorkDirectory, DEFAULT_SEMAPHORE_FILE); }
		}

		protected virtual FileInfo SuccessFile
		{
			get { return FileUtilities.FileInfo(this.WorkDirectory, DEFAULT_SUCCESS_FILE); }
		}

		protected virtual FileInfo ErrorFile
		{
			get { return FileUtilities.FileInfo(this.WorkDirectory, DEFAULT_ERROR_FILE); }
		}

		protected virtual FileInfo LogFile
		{
			get { return FileManager.GetLogFile(Job.Guid); }
		}

		#endregion

		#region IStandaloneJobWorker interface

		public string WorkerType
		{
			get { return this.GetType().Name; }
		}

		public JobWorkerConfiguration DefaultConfiguration
		{
			get
			{
				JobWorkerConfiguration configuration = new JobWorkerConfiguration(this.GetType().Name);
				configuration.SupportedJobTypes.AddRange(this.DefaultSupportedJobTypes);
				configuration.RequiredResources.AddRange(this.DefaultRequiredResourceTypes);
				return configuration;
			}
		}

		public JobWorkerConfiguration Configuration
		{
			get { return this.workerConfiguration; }
		}

		public ResourceConfigurationSet RequiredResources
		{
			get { return this.requiredResources; }
		}

		public JobTypeConfigurationSet SupportedJobTypes
		{
			get { return this.supportedJobTypes; }
		}

		/// <summary>
		/// Without a server configuration the worker keeps its empty resource and job type sets and
		/// a null Configuration.
		/// </summary>
		public virtual void Initialize(Job job, StandaloneJobServerConfiguration jobServerConfiguration)
		{
			this.Job = job;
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
				// Only the standalone worker will have a specific job instance.
				if (this.Job == null)
				{
					return null;
				}
				if (this.Configuration == null)
				{
					return null;
				}

				return this.Configuration.GetSupportingJobType(this.Job.Type);
			}
		}

		public virtual bool HasOutputData(Job job)
		{
			if (job == null)
			{
				return false;
			}
			return job.HasResultData;
		}

		public virtual CanHandleJobResult CanHandle(List<JobParameter> parameters, StandaloneJobServerConfiguration configuration)
		{
			return new CanHandleJobResult(true);
		}

		#endregion

		/// <summary>
		/// Order matters: the input is unpacked first, then the old log is deleted, then index.xml
		/// is read, and only then does DoExecuteJob run. An unreadable index.xml fails the job as
		/// InputDataInvalid.
		/// </summary>
		protected override JobServerError ExecuteJob()
		{
			Logger.Information("Starting Job '" + Job.Name + "' at " + this.Job.StartDate);

			JobServerError error = null;

			try
			{
				error = JobServerUtilities.UnpackInputData(Job, FileManager.GetInputFile(Job.Guid), WorkInputDirectory);
				if (error != null)
				{
					return error;
				}

				FileUtilities.DeleteFile(LogFile);

				FileInfo indexXml = FileUtilities.FileInfo(WorkInputDirectory, JobIndexXml.INDEX_XML_NAME);
				this.indexXml = JobIndexXml.CreateInstance(indexXml);
				if (this.indexXml == null)
				{
					Logger.Error("Could not read index.xml");
					return JobServerError.Create(ErrorCode.InputDataInvalid, Job.Name);
				}
				
				error = DoExecuteJob();
				if (error != null)
				{
					return error;
				}
			}
			catch (Exception e)
			{
				Logger.Error(e.ToString());
				return JobServerError.InternalError;
			}

			return null;
		}
		
		/// <summary>
		/// Must be explicitly called by derived classes in order to create the output ZIP file
		/// after having executed the job.
		/// Create and fill the output index.xml file and ZIP the output directory.
		/// </summary>
		protected JobServerError JobFinished()
		{
			JobServerError error = null;
			if (HasOutputData(Job))
			{
				error = WriteOutputIndexXml(WorkOutputDirectory);
				if (error == null)
				{
					error = JobServerUtilities.PackOutputData(Job, FileManager.GetOutputFile(Job.Guid), WorkOutputDirectory);
				}
			}
			if (error != null)
			{
				JobFailed(error);
			}
			else
			{
				JobStatusChanged(JobStatus.Finished);
			}
			return error;
		}

		/// <summary>
		/// If the derived job worker needs to, he can overwrite this method in order to create more
		/// job specific contents of the output index.xml file.
		/// </summary>
		/// <param name="document"></param>
		protected virtual JobServerError FillOutputIndexXml(XmlDocument document)
		{
			try
			{
				// We might have the output index.xml already, since jobs / applications can create/change/fill it.
				FileInfo indexXml = FileUtilities.FileInfo(WorkOutputDirectory, JobIndexXml.INDEX_XML_NAME);
				if (FileUtilities.Exists(indexXml))
				{
					Logger.Information("Merging " + JobIndexXml.INDEX_XML_NAME + " from application into final " + JobIndexXml.INDEX_XML_NAME);
					XmlDocument jobIndexXml = new XmlDocument();
					jobIndexXml.Load(indexXml.FullName);
					XmlNodeList resultsNodes = jobIndexXml.SelectNodes("//results");
					foreach (XmlNode resultsNode in resultsNodes)
					{
						XmlNode importNode = document.ImportNode(resultsNode, true); // do not use this.indexXml.Document - because document  must be empty object
						document.DocumentElement.AppendChild(importNode);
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

		/// <summary>
		/// Creates the output index.xml file.
		/// </summary>
		/// <param name="outputIndexXml"></param>
		private JobServerError CreateOutputIndexXml(XmlDocument outputIndexXml)
		{
			XmlElement jobNode = null;
			if (this.indexXml != null)
			{
				jobNode = outputIndexXml.ImportNode(this.indexXml.Document.GetRoot(), false) as XmlElement;
			}
			else
			{
				jobNode = outputIndexXml.CreateElement("job");
				jobNode.SetAttribute("type", this.Job.Type.ToString());
			}
			outputIndexXml.AppendChild(jobNode);

			// Without an input index.xml there is no element to copy.
			XmlNode element = indexXml != null ? indexXml.Document.SelectSingleNode("*/element") : null;
			if (element != null)
			{
				XmlNode temp = outputIndexXml.ImportNode(element, true);
				jobNode.AppendChild(temp);
			}

			try
			{
				JobServerError error = FillOutputIndexXml(outputIndexXml);
				if (error != null)
				{
					return error;
				}
			}
			catch (Exception e)
			{
				Logger.Error(e.ToString());
				return JobServerError.InternalError;
			}

			return null;
		}

		/// <summary>
		/// Any exception here is logged and reported as IndexXmlCreationFailed rather than an
		/// internal error.
		/// </summary>
		private JobServerError WriteOutputIndexXml(DirectoryInfo directory)
		{
			try
			{
				XmlDocument outputIndexXml = new XmlDocument();
				JobServerError error = CreateOutputIndexXml(outputIndexXml);
				if (error != null)
				{
					return error;
				}
				FileInfo outputIndex = FileUtilities.FileInfo(directory, JobIndexXml.INDEX_XML_NAME);
				XmlWriter writer = XmlWriter.Create(outputIndex.FullName);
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

		#region Application Environment

		protected virtual void AddPath(ApplicationEnvironment environment, string key, FileSystemInfo fileOrDirectory)
		{
			string pathString = fileOrDirectory != null ? fileOrDirectory.FullName : null;
			environment.AddVariable(key, pathString);
		}

		/// <summary>
		/// If the derived job worker can offer additional variables to be used within the environment, it should overwrite this method.
		/// </summary>
		/// <param name="environment"></param>
		protected virtual void AddVariables(ApplicationEnvironment environment)
		{
		}

		/// <summary>
		/// Job parameters from index.xml are added after the fixed keys, and AddVariables runs
		/// last, so a later value with the same name can override an earlier one, depending on how
		/// AddVariable handles duplicates. IndexXml must have been read first.
		/// </summary>
		protected ApplicationEnvironment GetApplicationEnvironment()
		{
			ApplicationEnvironment environment = new ApplicationEnvironment();

			environment.AddVariable(JOB_ID_KEY, this.Job.Guid.ToString());

			this.AddPath(environment, JOB_INPUT_DIRECTORY_KEY, this.WorkInputDirectory);
			this.AddPath(environment, JOB_OUTPUT_DIRECTORY_KEY, this.WorkOutputDirectory);
			this.AddPath(environment, JOB_DATA_DIRECTORY_KEY, JobWorkerUtilities.GetDataDirectory(this.WorkInputDirectory, this.IndexXml));
			this.AddPath(environment, JOB_SCRIPT_DIRECTORY_KEY, JobWorkerUtilities.GetScriptDirectory(this.WorkInputDirectory, this.IndexXml));

			this.AddPath(environment, JOB_SEMAPHORE_FILE_KEY, this.SemaphoreFile);
			this.AddPath(environment, JOB_SUCCESS_FILE_KEY, this.SuccessFile);
			this.AddPath(environment, JOB_ERROR_FILE_KEY, this.ErrorFile);
			this.AddPath(environment, JOB_LOG_FILE_KEY, this.LogFile);

			List<JobParameter> parameters = indexXml.GetJobParameters();
			foreach (JobParameter parameter in parameters)
			{
				environment.AddVariable(parameter.Name, parameter.Value);
			}
			this.AddVariables(environment);

			return environment;
		}
		#endregion
	}
}
