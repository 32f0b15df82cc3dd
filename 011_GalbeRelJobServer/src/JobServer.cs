using System;
using System.Data;
using System.Security.Authentication;
using System.Collections.Generic;
using System.IO;
using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Services;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Printing;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.JobServer.Messaging;
using GalbeRel.JobServer.Persistence;
using GalbeRel.JobServer.Proxies;
using GalbeRel.JobServer.States;
using GalbeRel.JobServer.States.Legacy;
using GalbeRel.JobServer.Staging;
using GalbeRel.JobServer.Standalone;
using GalbeRel.JobServer.Types;

namespace GalbeRel.JobServer
{
    /// <summary>
    /// Defines the API of a GalbeRel JobServer.
    /// </summary>
    public interface IJobServer : IAutomationService, IApplicationInfoProvider, IJobStatusChangedHandler, IEventLogProvider, IPrinterManager
    {
        /// <summary>
        /// Gets the end point uri.
        /// This end point can be used to send a message to this JobServer.
        /// </summary>
        /// <value>
        /// The end point.
        /// </value>
        Uri MessageEndPointUri { get; }

        /// <summary>
        /// Asks whether this server can take a job of the given type with these parameters, before
        /// CreateJob is called.
        /// </summary>
        CanHandleJobResult CanHandleJob(string jobType, List<JobParameter> parameters);
        Job CreateJob(JobDescriptor descriptor, List<JobParameter> parameters, string clientRefId);
        AssignJobResult AssignJob(Job job);
        bool ExecuteJob(Guid jobGuid);
        /// <summary>
        /// The overload with callbackUri also records where completion should be reported.
        /// </summary>
        bool ExecuteJob(Guid jobGuid, string callbackUri);
        /// <summary>
        /// force is passed through to the database delete, where it decides whether a job may be
        /// deleted despite its current state.
        /// </summary>
        DeleteJobResult DeleteJob(Guid jobGuid, bool force);
        KillJobResult KillJob(Guid jobGuid);
        Job GetJob(Guid jobGuid);
        List<Job> GetJobList();
        /// <summary>
        /// The parameterless overload leaves out the includeBackupJobs choice; its default is not
        /// shown here.
        /// </summary>
        List<Job> GetJobList(bool includeBackupJobs);
        List<Job> FindJobs(string filterExpression);
        List<string> GetFileTransferConnections();
        List<JobFileInfo> GetJobFileInfo(List<Guid> jobGuids);
        JobServerStatus GetJobServerStatus();
        JobServerStatus GetJobServerStatus(bool includeBackupJobs);
        void PurgeDatabase();

        JobServerConfigurationValues ConfigurationValues { get; }
        /// <summary>
        /// Returns whether the new configuration values were applied.
        /// </summary>
        bool Reconfigure(JobServerConfigurationValues configurationValues);

        /// <summary>
        /// Uploads from a local file to this server.
        /// </summary>
        /// <param name="sourceFile">The source file</param>
        /// <param name="targetFileId">The identifier of the target file on this server</param>
        /// <returns>Returns whether the request was successul or not.</returns>
        JobServerError UploadFile(FileInfo sourceFile, string targetFileId);
        
        /// <summary>
        /// Downloads from this server to a local file.
        /// </summary>
        /// <param name="sourceFileId">The identifier of the source file on this server</param>
        /// <param name="targetFile">The target file</param>
        /// <returns>Returns whether the request was successul or not.</returns>
        JobServerError DownloadFile(string sourceFileId, FileInfo targetFile);

        JobSpoolerStatus GetJobSpoolerStatus();
    }

    /// <summary>
    /// Results of a heap size check.
    /// </summary>
    public enum CheckResult
    {
        /// <summary>
        /// The numeric values are explicit, so existing codes must stay stable; add new codes at
        /// the end.
        /// </summary>
        HEAP_SIZE_OK = 0,
        HEAP_SIZE_TOO_SMALL = 1,
        HEAP_RECONFIGURED = 2,
        HEAP_CHECK_FAILED = 3,
        INTERNAL_ERROR = 4,

        // Monitoring (Nagios) names of the codes above.
        OK = HEAP_SIZE_OK,
        HEAP_SIZE_RECOMMENDED = HEAP_SIZE_OK,
        WARNING = HEAP_SIZE_TOO_SMALL,
        UNKNOWN = HEAP_CHECK_FAILED
    }

    /// <summary>
    /// Defines the possible job server connection states.
    /// </summary>
    [Serializable]
    public enum ConnectionState
    {
        /// <summary>
        /// Indicates that the job server is available, but not yet connected. This doesn't say
        /// anything about online status of the machine or whether the job server runs in principle.
        /// </summary>
        Unknown,
        /// <summary>
        /// Indicates that the machine and the job server are online.
        /// </summary>
        Available,
        /// <summary>
        /// Indicates that the IP host name was not resolvable.
        /// </summary>
        UnresolvableHost,
        /// <summary>
        /// Indicates that the machine is not available.
        /// </summary>
        MachineOffline,
        /// <summary>
        /// Indicates that the machine is running, but the job server service isn't.
        /// </summary>
        ServiceOffline,
        /// <summary>
        /// Indicates that the job server service is running, but of an incompatible version.
        /// </summary>
        Incompatible
    }

    /// <summary>
    /// Error code enumeration.
    /// </summary>
    [Serializable]
    public enum ErrorCode
    {
        /// <summary>
        /// No errors.
        /// </summary>
        NoError,
        /// <summary>
        /// Input data invalid.
        /// </summary>
        InputDataInvalid,
        /// <summary>
        /// No output files found.
        /// </summary>
        NoOutputFilesFound,
        /// <summary>
        /// Download failed.
        /// </summary>
        DownloadFailed,
        /// <summary>
        /// Upload failed.
        /// </summary>
        UploadFailed,
        /// <summary>
        /// Zip failed.
        /// </summary>
        ZipFailed,
        /// <summary>
        /// Unzip failed.
        /// </summary>
        UnzipFailed,
        /// <summary>
        /// Run process failed.
        /// </summary>
        RunProcessFailed,
        /// <summary>
        /// No license.
        /// </summary>
        NoLicense,
        /// <summary>
        /// IndexXml creation failed.
        /// </summary>
        IndexXmlCreationFailed,
        /// <summary>
        /// Connection to JobServer failed.
        /// </summary>
        ConnectionToJobServerFailed,
        /// <summary>
        /// Process killed by user.
        /// </summary>
        ProcessKilled,
        /// <summary>
        /// Printer not configured.
        /// </summary>
        PrinterNotConfigured,
        /// <summary>
        /// Plot failed.
        /// </summary>
        PlotFailed,
        /// <summary>
        /// Internal error. 
        /// </summary>
        InternalError,
        /// <summary>
        /// Application error.
        /// </summary>
        ApplicationError
    }

    /// <summary>
    /// Indicators for a job status.
    /// </summary>
    [Serializable]
    public enum JobStatus
    {
        /// <summary>
        /// Declared order is the serialized integer order, so insert new states only at the end.
        /// </summary>
        Initializing,
        ReadyForExecution,
        Starting,
        Running,
        Finished,
        FailedToStart,
        Killed,
        Failed,
        TransferringResult
    }

    public interface IJobStatusChangedHandler
    {
        /// <summary>
        /// Handler for the <b>JobStatusChangedEvent</b> job event. This event is sent by a job
        /// worker when significant changes in the status of the associated job happen like job
        /// submission, start or termination.
        /// </summary>
        /// <returns>Whether the event has been processed and committend to the database</returns>
        bool JobStatusChanged(JobStatusChangedEvent jobStatusChangedEvent);
    }

    /// <summary>
    /// A worker owns one assigned job. Start returns false when no job is assigned, and status
    /// changes are reported through the handler passed to Start.
    /// </summary>
    public interface IJobWorker : IDisposable2
    {
        /// <summary>
        /// Returns the job assigned to ths jobworker.
        /// </summary>
        /// <returns>The assigned job</returns>
        Job Job { get; }
        /// <summary>
        /// Starts the jobworker if a job is assigned.
        /// </summary>
        bool Start(IJobFileManager fileManager, IJobStatusChangedHandler statusChangedHandler);
        /// <summary>
        /// Kills the associated job.
        /// </summary>
        bool Kill();
    }

    /// <summary>
    /// Manages all jobs assigned to the current JobServer instance
    /// </summary>
    public interface IJobWorkerManager : IDisposable, IJobStatusChangedHandler
    {
        /// <summary>
        /// Called before ProcessJobs; returns whether the manager started.
        /// </summary>
        bool Start();
        void ProcessJobs(List<Job> jobs);
    }

    /// <summary>
    /// The explicit values order the modes from no UI to the fullest UI.
    /// </summary>
    public enum UIMode
    {
        NONE = 0,
        MINIMAL = 1,
        BASIC = 2,
        ADVANCED = 3,
        // The configurator's modes, parsed by name: each keeps a value of its own.
        CONSOLE = 4,
        GUI = 5,
        TUI = 6,

        // The desktop heap tool's modes.
        QUIET = NONE,
        INTERACTIVE = BASIC
    }
}
