using System.Xml.Serialization;
using System.Collections.Generic;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Services;
using GalbeRel.AutomationCore.Factory;
using GalbeRel.JobServer.Persistence;
using GalbeRel.JobServer.Proxies;
using GalbeRel.JobServer.Standalone;
using GalbeRel.JobServer.Standalone.ApplicationManager;
using GalbeRel.JobServer.Staging;
using GalbeRel.JobServer.Types;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.JobServer.Standalone
{
    /// <summary>
    /// Maps a delimited variable key to its replacement text.
    /// </summary>
    public delegate string VariableMapper(string delimitedKey);

    /// <summary>
    /// Interface of a job worker that can be used for interacting applications.
    /// </summary>
    public interface IStandaloneJobWorker : ITypeProperties, IJobWorker
    {
        /// <summary>
        /// Gets the worker's type name
        /// </summary>
        string WorkerType { get; }

        /// <summary>
        /// Gets the configuration with which the instance has been initialized.
        /// </summary>
        JobWorkerConfiguration DefaultConfiguration { get; }

        /// <summary>
        /// Gets the current worker configuration.
        /// </summary>
        JobWorkerConfiguration Configuration { get; }

        /// <summary>
        /// Gets the resources requirements.
        /// </summary>
        ResourceConfigurationSet RequiredResources { get; }

        /// <summary>
        /// Gets the job types supported by this worker.
        /// Note that some job workers may only support a subset of the specified types depending on the
        /// specific worker configuraton.
        /// </summary>
        JobTypeConfigurationSet SupportedJobTypes { get; }

        /// <summary>
        /// Initializes the instance prior to processing a specific job.
        /// </summary>
        /// <param name="job">The job.</param>
        /// <param name="jobServerConfiguration">The job server configuration.</param>
        void Initialize(Job job, StandaloneJobServerConfiguration jobServerConfiguration);

        /// <summary>
        /// Gets the job type this instance is capable to handle.
        /// </summary>
        string SupportingJobType { get; }

        /// <summary>
        /// Checks the job parameters against this worker and the server configuration before
        /// Initialize is called.
        /// </summary>
        CanHandleJobResult CanHandle(List<JobParameter> parameters, StandaloneJobServerConfiguration configuration);
    }

    /// <summary>
    /// Notification interface for asynchronous workers to notify a job about state changes.
    /// </summary>
    public interface IApplicationStatusChanged
    {
        /// <summary>
        /// Notification that the application really runs a job.
        /// This can occur well after the job enters the "Running" state as it is the job server application that starts jobs
        /// without being aware whether the application runs.
        /// </summary>
        void ApplicationRunning();

        /// <summary>
        /// Update the application progress in the range from 0 to 100.
        /// </summary>
        /// <param name="progress">The application progress in the range from 0 to 100.</param>
        void ApplicationProgressed(int progress);
    }
}
