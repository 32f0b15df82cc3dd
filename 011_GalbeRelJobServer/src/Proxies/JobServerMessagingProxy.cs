/*
 * Client-side proxy for a remote job server: each IJobServer call wraps its arguments in a request
 * message, sends it through the IXmlMessageSender, and unwraps the matching response. The event
 * log, printer and job status members are forwarded to separate messaging proxies built over the
 * same sender. File upload and download first fetch the server's file transfer connections with
 * another remote call and open a client on the first one. The static constructor initializes the
 * job server messages before any instance can send.
 */
using System;
using System.Collections.Generic;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Messaging.Client;
using GalbeRel.AutomationCore.Messaging.Proxies;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Printing;
using GalbeRel.JobServer.Messaging;
using GalbeRel.JobServer.Types;
using GalbeRel.JobServer.States;
using GalbeRel.JobServer.States.Legacy;
using System.IO;
using GalbeRel.AutomationCore.FileTransfer.Client;
using GalbeRel.AutomationCore.Communication;

namespace GalbeRel.JobServer.Proxies
{
	public class JobServerMessagingProxy : AbstractAutomationServiceMessagingProxy, IJobServer, IJobStatusChangedHandler, IEventLogProvider, IPrinterManager
	{
        private IJobStatusChangedHandler jobStatusChangedHandler;
        private IEventLogProvider eventLogProvider;
        private IPrinterManager printerManager;

		/// <summary>
		/// Runs once, before the first instance is created, so message initialization has happened
		/// before any Send below.
		/// </summary>
		static JobServerMessagingProxy()
		{
			JobServerMessageInitializer.InitMessages();
		}

		/// <summary>
		/// The three forwarding proxies share the sender passed here with this object.
		/// </summary>
		public JobServerMessagingProxy(IXmlMessageSender sender) : base(sender)
		{
            jobStatusChangedHandler = new JobStatusChangedHandlerMessagingProxy(sender);
            eventLogProvider = new EventLogProviderMessagingProxy(sender);
            printerManager = new PrinterManagerMessagingProxy(sender);
		}

		/// <summary>
		/// Address of the remote job server as held by the base class; it is used in error results
		/// and log text.
		/// </summary>
		public Uri MessageEndPointUri
		{
			get { return RemoteEndPoint.Uri; }
		}

		public CanHandleJobResult CanHandleJob(string jobType, List<JobParameter> parameters)
		{
			CanHandleJobRequest request = new CanHandleJobRequest(jobType, parameters);
			// Send's result is cast with as, so a null result or a response of another type
			// becomes null here; the request methods below follow this pattern, returning false
			// where the result is boolean.
			CanHandleJobResponse response = Send(request) as CanHandleJobResponse;
			if (response == null) return null;
			return response.CanHandleJobResult;
		}

		public AssignJobResult AssignJob(Job job)
		{
			AssignJobRequest request = new AssignJobRequest(job);
			AssignJobResponse response = Send(request) as AssignJobResponse;
			if (response == null) return null;
			return response.AssignJobResult;
		}

		public Job CreateJob(JobDescriptor descriptor, List<JobParameter> parameters, string clientRefId)
		{
			CreateJobRequest request = new CreateJobRequest(descriptor, parameters, clientRefId);
			CreateJobResponse response = Send(request) as CreateJobResponse;
			if (response == null) return null;
			return response.Job;
		}

        /// <summary>
        /// Overload without a callback; the request is sent with CallbackUri null.
        /// </summary>
        public bool ExecuteJob(Guid jobId)
        {
            return ExecuteJob(jobId, null);
        }

		public bool ExecuteJob(Guid jobId, String callbackUri)
		{
            ExecuteJobRequest request = new ExecuteJobRequest(jobId, callbackUri);
			ExecuteJobResponse response = Send(request) as ExecuteJobResponse;
			if (response == null) return false;
			return response.Executed;
		}

        public DeleteJobResult DeleteJob(Guid jobId, bool force)
        {
			DeleteJobRequest request = new DeleteJobRequest(jobId, force);
			DeleteJobResponse response = Send(request) as DeleteJobResponse;
			if (response == null) return null;
			return response.DeleteJobResult;
		}

		public KillJobResult KillJob(Guid jobId)
		{
			KillJobRequest request = new KillJobRequest(jobId);
			KillJobResponse response = Send(request) as KillJobResponse;
			if (response == null) return null;
			return response.KillJobResult;
		}

        public Job GetJob(Guid jobId)
        {
			GetJobRequest request = new GetJobRequest(jobId);
			GetJobResponse response = Send(request) as GetJobResponse;
			if (response == null) return null;
			return response.Job;
		}

		public List<Job> GetJobList()
		{
			// Backup jobs are left out by default, as in GetJobServerStatus().
			return GetJobList(false);
		}

		public List<Job> GetJobList(bool includeBackupJobs)
		{
			// The request is built with its parameterless constructor, so the flag has to be set
			// afterwards.
			GetJobListRequest request = new GetJobListRequest();
			request.IncludeBackupJobs = includeBackupJobs;
			GetJobListResponse response = Send(request) as GetJobListResponse;
			if (response == null) return null;
			return response.JobList;
		}

        public List<Job> FindJobs(String filterExpression)
        {
            FindJobsRequest request = new FindJobsRequest(filterExpression);
            FindJobsResponse response = Send(request) as FindJobsResponse;
            if (response == null) return null;
            return response.JobList;
        }

		public List<String> GetFileTransferConnections()
		{
			GetFileTransferConnectionsRequest request = new GetFileTransferConnectionsRequest();
			GetFileTransferConnectionsResponse response = Send(request) as GetFileTransferConnectionsResponse;
			if (response == null) return null;
			return response.ConnectionList;
		}

		public List<JobFileInfo> GetJobFileInfo(List<Guid> jobIds)
		{
			GetJobFileInfoRequest request = new GetJobFileInfoRequest(jobIds);
			GetJobFileInfoResponse response = Send(request) as GetJobFileInfoResponse;
			if (response == null) return null;
			return response.JobFileInfoList;
		}

		public JobServerStatus GetJobServerStatus()
		{
            return GetJobServerStatus(false);
		}

		public JobServerStatus GetJobServerStatus(bool includeBackupJobs)
		{
            GetJobServerStatusRequest request = new GetJobServerStatusRequest(includeBackupJobs);
            GetJobServerStatusResponse response = Send(request) as GetJobServerStatusResponse;
			if (response == null) return null;
			return response.Status;
		}

        /// <summary>
        /// Uses GetStatusRequest rather than GetJobServerStatusRequest and returns a
        /// JobSpoolerStatus.
        /// </summary>
        public JobSpoolerStatus GetJobSpoolerStatus()
        {
            GetStatusRequest request = new GetStatusRequest();
            GetStatusResponse response = Send(request) as GetStatusResponse;
			if (response == null) return null;
			return response.Status;
        }

        public void PurgeDatabase()
        {
			PurgeDatabaseRequest request = new PurgeDatabaseRequest();
			// The response is not inspected, so the caller learns nothing about the purge's
			// outcome.
			Send(request);
        }

		public JobServerConfigurationValues ConfigurationValues
		{
			get
			{
				// Every read of this property makes a remote round trip, and nothing is cached
				// here.
				GetConfigurationRequest request = new GetConfigurationRequest();
				GetConfigurationResponse response = Send(request) as GetConfigurationResponse;
				if (response == null) return null;
				return response.ConfigurationValues;
			}
		}
		public bool Reconfigure(JobServerConfigurationValues configurationValues)
		{
			ReconfigureJobServerRequest request = new ReconfigureJobServerRequest(configurationValues);

			ReconfigureJobServerResponse response = Send(request) as ReconfigureJobServerResponse;
			// False covers both a refused reconfiguration and a missing or mismatched response.
			if (response == null) return false;
			return response.Reconfigured;
		}

        #region IJobStatusChanged Members

        /// <summary>
        /// Forwarded to the JobStatusChangedHandlerMessagingProxy made in the constructor; the
        /// event log and printer members below are forwarded the same way.
        /// </summary>
        public bool JobStatusChanged(JobStatusChangedEvent jobStatusChangedEvent)
        {
            return jobStatusChangedHandler.JobStatusChanged(jobStatusChangedEvent);
        }

        #endregion

        #region IEventLogProvider Members

        public EventLog EventLog
        {
            get { return eventLogProvider.EventLog; }
        }

        public bool ClearEventLog()
        {
            return eventLogProvider.ClearEventLog();
        }

        #endregion

        #region IPrinterManager Members

        public List<AutomationCore.Printing.PrinterInfo> GetInstalledPrinters()
        {
            return printerManager.GetInstalledPrinters();
        }

        public AutomationCore.Printing.PrinterInfo GetPrinterInfo(string printerName)
        {
            return printerManager.GetPrinterInfo(printerName);
        }

        #endregion

        /// <summary>
        /// Returns null on success. Otherwise it returns a JobServerError with UploadFailed and
        /// this endpoint's URI, either when no client could be created or when the upload returned
        /// false.
        /// </summary>
        public JobServerError UploadFile(FileInfo sourceFile, string targetFileId)
        {
            bool success = false;

            FileTransferClient fileTransferClient = CreateFileTransferClient();
            if (fileTransferClient != null)
            {
                success = fileTransferClient.UploadFile(targetFileId, sourceFile);
            }

            // success stays false when CreateFileTransferClient returned null, so that case ends
            // in the same error as a failed transfer.
            if (!success)
                return JobServerError.Create(ErrorCode.UploadFailed, MessageEndPointUri);

            return null;
        }

        /// <summary>
        /// Same flow as UploadFile: null on success, a DownloadFailed error otherwise.
        /// </summary>
        public JobServerError DownloadFile(String sourceFileId, FileInfo targetFile)
        {
            bool success = false;

            FileTransferClient fileTransferClient = CreateFileTransferClient();
            if (fileTransferClient != null)
            {
                success = fileTransferClient.DownloadFile(sourceFileId, targetFile);
            }

            if (!success)
                return JobServerError.Create(ErrorCode.DownloadFailed, MessageEndPointUri);

            return null;
        }

        /// <summary>
        /// Asks the server for its file transfer connection strings; with none available it logs
        /// and returns null, which the callers turn into an error. Only the first connection is
        /// used, together with the shared DefaultChannelFactory instance.
        /// </summary>
        private FileTransferClient CreateFileTransferClient()
        {
            List<string> connectionList = GetFileTransferConnections();

            if (connectionList == null || connectionList.Count == 0)
            {
                GalbeRel.AutomationCore.Logging.Logger.Error("Couldn't obtain file transfer connections on " + MessageEndPointUri);
                return null;
            }

            return FileTransferClient.CreateInstance(AutomationCore.Singleton<DefaultChannelFactory>.GetInstance(), connectionList[0]);
        }
	}
}
