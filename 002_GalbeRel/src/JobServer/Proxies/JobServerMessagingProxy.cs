using System;
using System.Collections.Generic;
using System.IO;
using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.FileTransfer.Client;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Messaging.Client;
using GalbeRel.AutomationCore.Messaging.Proxies;
using GalbeRel.AutomationCore.Printing;
using GalbeRel.AutomationCore.Services;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.JobServer.Messaging;
using GalbeRel.JobServer.States;
using GalbeRel.JobServer.Types;

namespace GalbeRel.JobServer.Proxies
{
    /// <summary>
    /// Proxy class used to send messages to a job server and receive the responses.
    /// </summary>
    public class JobServerMessagingProxy : AbstractAutomationServiceMessagingProxy, IJobServer
    {
        private IJobStatusChangedHandler jobStatusChangedHandler;
        private IEventLogProvider eventLogProvider;
        private IPrinterManager printerManager;

        /// <summary>
        /// Runs JobServerMessageInitializer.InitMessages once, before the first proxy exists, so
        /// message setup comes before any Send.
        /// </summary>
        static JobServerMessagingProxy()
        {
            JobServerMessageInitializer.InitMessages();
        }

        /// <summary>
        /// Creates a JobServerMessagingProxy instance.
        /// </summary>
        public JobServerMessagingProxy(IXmlMessageSender sender) : base(sender)
        {
            // Status notifications, event log and printer calls go through their own proxies,
            // which share this proxy's sender.
            jobStatusChangedHandler = new JobStatusChangedHandlerMessagingProxy(sender);
            eventLogProvider = new EventLogProviderMessagingProxy(sender);
            printerManager = new PrinterManagerMessagingProxy(sender);
        }

        /// <summary>
        /// XMLMessage Receiver URI
        /// </summary>
        public Uri MessageEndPointUri
        {
            get { return RemoteEndPoint.Uri; }
        }

        /// <summary>
        /// Checks wheter or not the remote job server can handle a certain job type.
        /// </summary>
        /// <param name="jobType">The job type in question.</param>
        /// <param name="parameters">The job parameters in question.</param>
        /// <returns>A CanHandleJobResult object, or null if there was a message transfer error.</returns>
        public CanHandleJobResult CanHandleJob(string jobType, List<JobParameter> parameters)
        {
            CanHandleJobRequest request = new CanHandleJobRequest(jobType, parameters);
            // Every call here blocks on one request/response round trip. "as" turns both a missing
            // reply and a reply of another type into null, so callers cannot tell those cases
            // apart.
            CanHandleJobResponse response = Send(request) as CanHandleJobResponse;
            if (response == null)
                return null;
            return response.CanHandleJobResult;
        }

        /// <summary>
        /// Assigns a job to the remote job server.
        /// </summary>
        /// <param name="job">The job to assign.</param>
        /// <returns>An AssignJobResult object, or null if there was a message transfer error.</returns>
        public AssignJobResult AssignJob(Job job)
        {
            AssignJobRequest request = new AssignJobRequest(job);
            AssignJobResponse response = Send(request) as AssignJobResponse;
            if (response == null)
                return null;
            return response.AssignJobResult;
        }

        /// <summary>
        /// Creates a new job on the remote job server.
        /// </summary>
        /// <param name="descriptor">The job descriptor for the job to create.</param>
        /// <param name="parameters">The job parameters for the job to create.</param>
        /// <param name="clientRefId">Reference id supplied by the client</param>
        /// <returns>The new job, or null if there was a message transfer error.</returns>
        public Job CreateJob(JobDescriptor descriptor, List<JobParameter> parameters, string clientRefId)
        {
            CreateJobRequest request = new CreateJobRequest(descriptor, parameters, clientRefId);
            CreateJobResponse response = Send(request) as CreateJobResponse;
            if (response == null)
                return null;
            return response.Job;
        }

        /// <summary>
        /// Execute the specified job on the remote job server.
        /// </summary>
        /// <param name="jobId">The id of the job to execute.</param>
        /// <returns>True, if the job remote job server has executed the job. False otherwise.</returns>
        /// <remarks>The method returns true when the job is transferred to the remote job server. It does
        /// not imply that the job is running.</remarks>
        public bool ExecuteJob(Guid jobId)
        {
            // Passing null means no callback Uri is sent with the request.
            return this.ExecuteJob(jobId, null);
        }

        /// <summary>
        /// Execute the specified job on the remote job server.
        /// </summary>
        /// <param name="jobId">The id of the job to execute.</param>
        /// <param name="callbackUri">The callback Uri of the client.</param>
        /// <returns>True, if the job remote job server has executed the job. False otherwise.</returns>
        /// <remarks>The method returns true when the job is transferred to the remote job server. It does
        /// not imply that the job is running.</remarks>
        public bool ExecuteJob(Guid jobId, string callbackUri)
        {
            ExecuteJobRequest request = new ExecuteJobRequest(jobId, callbackUri);
            ExecuteJobResponse response = Send(request) as ExecuteJobResponse;
            // False covers both a transfer failure and the server reporting that it did not
            // execute the job.
            if (response == null)
                return false;
            return response.Executed;
        }

        /// <summary>
        /// Deletes the specified job from the remote job server.
        /// </summary>
        /// <param name="jobId">The id of the job to delete.</param>
        /// <param name="force">Should deletion occur even if jobdata file transfer or execution is running</param>
        /// <returns>A DeleteJobResult object, or null if there was a message transfer error.</returns>
        public DeleteJobResult DeleteJob(Guid jobId, bool force)
        {
            DeleteJobRequest request = new DeleteJobRequest(jobId, force);
            DeleteJobResponse response = Send(request) as DeleteJobResponse;
            if (response == null)
                return null;
            return response.DeleteJobResult;
        }

        /// <summary>
        /// Kills the specified job from the remote job server.
        /// </summary>
        /// <param name="jobId">The job id.</param>
        /// <returns>A KillJobResult object, or null if there was a message transfer error.</returns>
        public KillJobResult KillJob(Guid jobId)
        {
            KillJobRequest request = new KillJobRequest(jobId);
            KillJobResponse response = Send(request) as KillJobResponse;
            if (response == null)
                return null;
            return response.KillJobResult;
        }

        /// <summary>
        /// Gets a specified job from the remote job server.
        /// </summary>
        /// <param name="jobId">The id of the job ot get.</param>
        /// <returns>The job, or null if there was a message transfer error.</returns>
        public Job GetJob(Guid jobId)
        {
            GetJobRequest request = new GetJobRequest(jobId);
            GetJobResponse response = Send(request) as GetJobResponse;
            if (response == null)
                return null;
            return response.Job;
        }

        /// <summary>
        /// Gets the list of jobs on the remote job server, excluding backup jobs.
        /// </summary>
        /// <returns>The job list, or null if there was a message transfer error.</returns>
        public List<Job> GetJobList()
        {
            // Backup jobs are left out by default.
            return this.GetJobList(false);
        }
        
        /// <summary>
        /// Gets the list of jobs on the remote job server.
        /// </summary>
        /// <param name="includeBackupJobs">True to include backup jobs.</param>
        /// <returns>The job list, or null if there was a message transfer error.</returns>
        /// <remarks>The GetJobList(bool) method is mainly intended to be used by
        /// distributed job server for handling the backup job stuff correctly.
        /// Please make sure that you know what you do, if you use this method with true.
        /// The GetJobList() method should do for all other applications.</remarks>
        public List<Job> GetJobList(bool includeBackupJobs)
        {
            GetJobListRequest request = new GetJobListRequest();
            // The backup flag is set through a property because the request constructor takes no
            // arguments.
            request.IncludeBackupJobs = includeBackupJobs;
            
            GetJobListResponse response = Send(request) as GetJobListResponse;
            if (response == null)
                return null;
            return response.JobList;
        }
        
        /// <summary>
        /// Finds a job on remote job server by filtering job attributes.
        /// </summary>
        /// <param name="filterExpression">Filter expression e.g. %job.attribute.label="Date"</param>
        /// <returns>The list of jobs fulfilling the critera, or null if there was a message transfer error.</returns>
        public List<Job> FindJobs(String filterExpression)
        {
        	FindJobsRequest request = new FindJobsRequest(filterExpression);
            FindJobsResponse response = Send(request) as FindJobsResponse;
            if (response == null)
                return null;
            return response.JobList;
        }

        /// <summary>
        /// Gets a list of file transfer connection URIs from the remote job server.
        /// </summary>
        /// <returns>The connection list, or null if there was a message transfer error.</returns>
        public List<string> GetFileTransferConnections()
        {
            GetFileTransferConnectionsRequest request = new GetFileTransferConnectionsRequest();
            GetFileTransferConnectionsResponse response = Send(request) as GetFileTransferConnectionsResponse;
            if (response == null)
                return null;
            return response.ConnectionList;
        }
        
        /// <summary>
        /// Gets the file transfer info of the specified jobs.
        /// </summary>
        /// <param name="jobIds">The ids of the jobs in question.</param>
        /// <returns>The list of file infos, and null if there was a message transfer error.</returns>
        public List<JobFileInfo> GetJobFileInfo(List<Guid> jobIds)
        {
        	GetJobFileInfoRequest request = new GetJobFileInfoRequest(jobIds);
            GetJobFileInfoResponse response = Send(request) as GetJobFileInfoResponse;
            if (response == null)
                return null;
            return response.JobFileInfoList;
        }

        /// <summary>
        /// Gets the job server status, excluding backup jobs.
        /// </summary>
        /// <returns>A JobServerStatus object, or null if there was a message transfer error.</returns>
        public JobServerStatus GetJobServerStatus()
        {
            return this.GetJobServerStatus(false);
        }
        
        /// <summary>
        /// Gets the job server status.
        /// </summary>
        /// <param name="includeBackupJobs">True to include backup jobs.</param>
        /// <returns>A JobServerStatus object, or null if there was a message transfer error.</returns>
        public JobServerStatus GetJobServerStatus(bool includeBackupJobs)
        {
        	GetJobServerStatusRequest request = new GetJobServerStatusRequest(includeBackupJobs);
            GetJobServerStatusResponse response = Send(request) as GetJobServerStatusResponse;
            if (response == null)
                return null;
            return response.Status;
        }

        /// <summary>
        /// Gets the status of a job spooler.
        /// </summary>
        /// <returns>A JobSpoolerStatus object, or null if there was a message transfer error.</returns>
        public 	States.Legacy.JobSpoolerStatus GetJobSpoolerStatus()
        {
            GetStatusRequest request = new GetStatusRequest();
            GetStatusResponse response = Send(request) as GetStatusResponse;
            if (response == null)
                return null;
            return response.Status;
        }
       
        /// <summary>
        /// Purges the job server database.
        /// </summary>
        public void PurgeDatabase()
        {
        	// The response is ignored, so the caller gets no sign of whether the purge happened.
        	PurgeDatabaseRequest request = new PurgeDatabaseRequest();
            Send(request);
        }
        
        /// <summary>
        /// Gets the configuration values from the remote job server.
        /// </summary>
		public JobServerConfigurationValues ConfigurationValues
        {
            // Each read of this property makes a network round trip. It returns null when the
            // transfer fails, so callers should read it once and keep the result.
            get
            {
                GetConfigurationRequest request = new GetConfigurationRequest();
                GetConfigurationResponse response = Send(request) as GetConfigurationResponse;
                if (response == null)
                    return null;
                return response.ConfigurationValues;
            }
        }

        /// <summary>
        /// Reconfigures the job server.
        /// </summary>
        /// <returns>True if reconfiguration was successful, false otherwise.</returns>
        public bool Reconfigure(JobServerConfigurationValues configurationValues)
        {
        	ReconfigureJobServerRequest request = new ReconfigureJobServerRequest(configurationValues);
            ReconfigureJobServerResponse response = Send(request) as ReconfigureJobServerResponse;
            if (response == null)
                return false;
            return response.Reconfigured;
        }

        /// <summary>
        /// Notifies the job server, that the job status has changed.
        /// </summary>
        /// <param name="jobStatusChangedEvent">The event containing the job, the status, and some additional information.</param>
        /// <returns>True if message was heared, that is - no exception occured.</returns>
        public bool JobStatusChanged(JobStatusChangedEvent jobStatusChangedEvent)
        {
            // The return value is whatever the status-changed proxy reports.
            return jobStatusChangedHandler.JobStatusChanged(jobStatusChangedEvent);
        }
        
        /// <summary>
        /// Gets the job server log. Can be used if log is streamed over network.
        /// It is up to implementation.
        /// </summary>
        public EventLog EventLog
        {
            // Each read goes through the event log proxy to the remote server.
            get { return eventLogProvider.EventLog; }
        }

        /// <summary>
        /// Tell remote job server to clear its log
        /// </summary>
        public bool ClearEventLog()
        {
            return eventLogProvider.ClearEventLog();
        }

        /// <summary>
        /// Gets the list of installed printers on the remote job server.
        /// </summary>
        /// <returns>A list of PrinterInfo objects.</returns>
        public List<PrinterInfo> GetInstalledPrinters()
        {
            return this.printerManager.GetInstalledPrinters();
        }

        /// <summary>
        /// Gets the printer information of the specified printer.
        /// </summary>
        public PrinterInfo GetPrinterInfo(string printerName)
        {
            return this.printerManager.GetPrinterInfo(printerName);
        }
    
		/// <summary>
	    /// Copies a local file to the job server and assigns it the specified
	    /// target file id. This id can be used as in input parameter value to
	    /// signal that a file with that name is in the job server file transfer area.
        /// That will automatically cause the file to be deleted when the job goes
        /// to the Completed state.
	    /// </summary>
        /// <param name="sourceFile">source local file</param>
        /// <param name="targetFileId">target id</param>
		public JobServerError UploadFile(FileInfo sourceFile, string targetFileId)
        {
			// Returns null on success and a JobServerError otherwise. Having no transfer
			// connection counts as a failed upload.
			bool success = false;

            // Each transfer first asks the server for its connections, which adds one extra round
            // trip per file.
            FileTransferClient fileTransferClient = CreateFileTransferClient();
			if (fileTransferClient != null)
            {
				success = fileTransferClient.UploadFile(targetFileId, sourceFile);
			}
			
            if (!success)
            {
                return JobServerError.Create(ErrorCode.UploadFailed, MessageEndPointUri);
			}

			return null;
		}
		
        /// <summary>
        /// Download a file from the job server file transfer area to a local file.
        /// The files are stored using the file name, @see UploadFile(FileInfo sourceFile, string targetFileId).
        /// </summary>
        /// <param name="sourceFileId">source file name</param>
        /// <param name="targetFile">new local file</param>
		public JobServerError DownloadFile(string sourceFileId, FileInfo targetFile)
        {
			// Returns null on success and a JobServerError otherwise. Having no transfer
			// connection counts as a failed download.
			bool success = false;
			
            FileTransferClient fileTransferClient = CreateFileTransferClient();
			
            if (fileTransferClient != null)
            {
				success = fileTransferClient.DownloadFile(sourceFileId, targetFile);
			}
			
            if (!success)
            {
                return JobServerError.Create(ErrorCode.DownloadFailed, MessageEndPointUri);
			}

			return null;
		}
		
		private FileTransferClient CreateFileTransferClient()
		{
			List<string> connections = GetFileTransferConnections();
			// A transfer error (null) and an empty list are both treated as no connection
			// available.
			if (connections == null || connections.Count == 0)
            {
				Logger.Error("Couldn't obtain file transfer connections on " + MessageEndPointUri);
				return null;
			}
			
			// Only the first connection is used; any further ones are ignored. The client is built
			// on the shared default channel factory instance.
			return FileTransferClient.CreateInstance(Singleton<GalbeRel.AutomationCore.Communication.DefaultChannelFactory>.GetInstance(), connections[0]);
		}
    }
}
