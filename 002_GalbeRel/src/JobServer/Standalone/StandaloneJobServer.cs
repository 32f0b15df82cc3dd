/*
 * Job server that runs jobs on this machine with its own worker manager and message handler. On
 * construction it logs the desktop heap state and, when a worker can supply a printer manager, the
 * installed printers. Job questions (whether one can be handled, killing one) go through the
 * StandaloneJobWorkerManager, with a fallback answer when no such manager is present. Status
 * reporting builds fresh worker instances from the shared factory to list supported job types and
 * the resources available here.
 */
using System;
using System.Collections.Generic;

using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Collections;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Threading;
using GalbeRel.AutomationCore.Win32;
using GalbeRel.AutomationCore.Printing;

using GalbeRel.JobServer.Standalone;
using GalbeRel.JobServer.States;
using GalbeRel.JobServer.Messaging;

using GalbeRel.JobServer.Standalone.Windows;
using GalbeRel.JobServer.Types;

namespace GalbeRel.JobServer.Standalone
{
	public class StandaloneJobServer : AbstractJobServer<StandaloneJobServerConfiguration>
    {
        /// <summary>
        /// SERVICE_NAME and DISPLAY_NAME are passed to the base constructor; EVENT_LOG_NAME is not
        /// used inside this class.
        /// </summary>
        public static readonly string SERVICE_NAME = "JobServer";
        public static readonly string DISPLAY_NAME = "Creo Elements Direct Job Server";
        public static readonly string EVENT_LOG_NAME = "Job Server";

        /// <summary>
        /// Create job server instance
        /// </summary>
        public StandaloneJobServer(StandaloneJobServerConfiguration configuration)
            : base(SERVICE_NAME, DISPLAY_NAME, configuration)
        {
            // Used for logging only; the heap manager is not kept.
            DesktopHeapManager desktopHeapManager = DesktopHeapManager.CreateInstance();
            desktopHeapManager.LogState();

            // Worker instances are built here just to find a printer manager, and the printers are
            // logged only if that manager is an AbstractPrinterManager.
            IPrinterManager printerManager = GetPrinterManager();
            if (printerManager is AbstractPrinterManager)
            {
                ((AbstractPrinterManager)printerManager).LogInstalledPrinters();
            }
        }

        protected override IJobWorkerManager CreateJobWorkerManager() 
        {
            return new StandaloneJobWorkerManager(this);
        }

        protected override IXmlMessageHandler CreateMessageHandler()
        {
            return new JobServerMessageHandler(this);
        }

        /// <summary>
        /// Null when the base WorkerManager is not a StandaloneJobWorkerManager; the methods below
        /// check for that.
        /// </summary>
        private StandaloneJobWorkerManager MyWorkerManager
        {
            get { return this.WorkerManager as StandaloneJobWorkerManager; }
        }

        public override CanHandleJobResult CanHandleJob(string jobType, List<JobParameter> parameters)
        {
            // A throwaway job carries only the type and parameters, so FindBestWorker applies the
            // same selection and parameter checks it uses for real jobs. No worker is registered
            // or started, and the result carries no message.
            Job job = new Job();
            job.Type = jobType;
            job.Parameters = parameters;
            IJobWorker jobWorker = MyWorkerManager != null ? MyWorkerManager.FindBestWorker(job, Configuration) : null;
            bool success = jobWorker != null;
            return new CanHandleJobResult(success);
        }

        /// <summary>
        /// Without a worker manager, both flags of the result are false.
        /// </summary>
        public override KillJobResult KillJob(Guid jobGuid)
        {
            if (MyWorkerManager == null)
            {
                return new KillJobResult(false, false);
            }

            return MyWorkerManager.KillJob(jobGuid);
        }

        public override JobServerStatus GetJobServerStatus(bool includeBackupJobs)
        {
            // Locks on the server instance, so concurrent status requests are built one at a time.
            lock (this)
            {
                JobServerStatus jobServerStatus = base.GetJobServerStatus(includeBackupJobs);
                jobServerStatus.IsDistributed = false;

                // Create job types
                ResourceConfigurationSet allResources = new ResourceConfigurationSet();
                // These are fresh instances, not the running workers; they serve only to read
                // supported job types and required resources.
                List<IStandaloneJobWorker> jobWorkers = Singleton<StandaloneJobWorkerFactory>.GetInstance().CreateInstances(this.Configuration);
                foreach (IStandaloneJobWorker jobWorker in jobWorkers)
                {
                    JobWorkerConfiguration configuration = jobWorker.Configuration;
                    List<string> supportedJobTypes = configuration.SupportedJobTypes;
                    ResourceConfigurationSet resources = jobWorker.RequiredResources;

                    foreach (string jobType in supportedJobTypes)
                    {
                        JobTypeConfiguration jobTypeConfiguration = this.Configuration.GetJobTypeConfiguration(jobType);
                        // A job type is reported only if the server configuration has a valid
                        // entry for it. Its active count is the number of registered workers with
                        // an active job of that type.
                        if (jobTypeConfiguration != null && jobTypeConfiguration.IsValid)
                        {
                            JobTypeStatus jobTypeStatus = new JobTypeStatus(jobType);
                            jobTypeStatus.RequiredResources.AddRange(resources.GetKeys());
                            if (MyWorkerManager != null)
                            {
                                jobTypeStatus.ActiveJobCount += MyWorkerManager.CountActiveWorkersForSupportedJobType(jobType.ToString());
                            }
                            jobServerStatus.SupportedJobTypes.Add(jobTypeStatus);

                            // Only the resources of job types reported above are collected for the
                            // availability check below.
                            allResources.Add(resources);
                        }
                    }
                }

                // Add resources that are available on the machine
                foreach (ResourceConfiguration resource in allResources)
                {
                    // The resource configuration itself decides availability. Each reported
                    // resource gets its concurrency limit, plus its product and internal version
                    // when executable information exists.
                    if (resource.IsResourceAvailable())
                    {
                        ResourceStatus resourceStatus = new ResourceStatus(resource.ResourceType);
                        resourceStatus.MaxNumberInstances = resource.MaxNumberConcurrentInstances;
                        ExecutableInfo execInfo = resource.ExecutableInfo;
                        if (execInfo != null)
                        {
                            resourceStatus.ProductVersion = execInfo.ProductVersion;
                            resourceStatus.InternalVersion = execInfo.InternalVersion;
                        }
                        jobServerStatus.AddAvailableResource(resourceStatus);
                    }
                }

                return jobServerStatus;
            }
        }

        /// <summary>
        /// Availability for a job type is answered from the status object built by
        /// GetJobServerStatus.
        /// </summary>
        protected override bool IsServerAvailable(JobServerStatus jobServerStatus, string jobType)
        {
            return jobServerStatus.ResourcesAvailable(jobType);
        }

        /// <summary>
        /// Returns the printer manager of the first worker instance that implements
        /// IPrinterManagerFactory, or null when none does; new instances are built on every call.
        /// </summary>
        private IPrinterManager GetPrinterManager()
        {
            List<IStandaloneJobWorker> jobWorkers = Singleton<StandaloneJobWorkerFactory>.GetInstance().CreateInstances(Configuration);
            foreach (IStandaloneJobWorker jobWorker in jobWorkers)
            {
                if (jobWorker is IPrinterManagerFactory)
                {
                    return ((IPrinterManagerFactory)jobWorker).GetPrinterManager(Configuration.PrinterConfiguration);
                }
            }
            return null;
        }

        public override List<PrinterInfo> GetInstalledPrinters()
        {
            IPrinterManager printerManager = GetPrinterManager();
            if (printerManager == null)
            {
                // Returns an empty list rather than null when no worker provides a printer
                // manager.
                return new List<PrinterInfo>();
            }
            else
            {
                return printerManager.GetInstalledPrinters();
            }
        }
    }
}
