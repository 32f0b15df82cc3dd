/*
 * Runs jobs on the local machine by giving the abstract job server a local worker manager and
 * message handler. CanHandleJob asks the worker manager for a best worker, and KillJob forwards
 * the request to it. Status reports combine the base status with each configured worker's
 * supported job types and required resources. StandaloneJobWorkerFactory creates fresh worker
 * instances from the configuration whenever resources or printers are inspected. Printer access
 * goes through the first worker that can supply a printer manager.
 */
using System;
using System.Collections.Generic;
using System.Management;

using GalbeRel.AutomationCore.Collections;
using GalbeRel.AutomationCore.Configuration;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Threading;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.AutomationCore.Printing;
using GalbeRel.AutomationCore.Win32;

using GalbeRel.JobServer.Messaging;
using GalbeRel.JobServer.Persistence;
using GalbeRel.JobServer.States;
using GalbeRel.JobServer.Types;

namespace GalbeRel.JobServer.Standalone
{
	/// <summary>
	/// JobServer enabled to calculate jobs on the local machine
	/// </summary>
    public class StandaloneJobServer : AbstractJobServer<StandaloneJobServerConfiguration>
    {
        #region Static members

		// The name of the service
		public static readonly string SERVICE_NAME = "JobServer";

		// The display name of the service
        public static readonly string DISPLAY_NAME = "Creo Elements Direct Job Server";

		// The name of the event log to write to.
		public static readonly string EVENT_LOG_NAME = "Job Server";

		#endregion Static members

		/// <summary>
		/// Creates a new instance
		/// </summary>
		/// <param name="configuration">the configuration to use.</param>
		public StandaloneJobServer(StandaloneJobServerConfiguration configuration)
			: base(StandaloneJobServer.SERVICE_NAME, StandaloneJobServer.DISPLAY_NAME, configuration)
        {
			// DEBUG: log desktop state
			DesktopHeapManager.CreateInstance().LogState();

			// DEBUG: log printer state
			IPrinterManager printerManager = GetPrinterManager();
			// Only AbstractPrinterManager offers LogInstalledPrinters, so a null manager or any
			// other implementation skips this logging.
			AbstractPrinterManager printerManager2 = printerManager as AbstractPrinterManager;
			if (printerManager2 != null)
			{
				printerManager2.LogInstalledPrinters();
			}
		}

		/// <inherentDoc />
		protected override IJobWorkerManager CreateJobWorkerManager()
		{
			return new StandaloneJobWorkerManager(this);
		}

		/// <inherentDoc />
		protected override IXmlMessageHandler CreateMessageHandler()
		{
			return new JobServerMessageHandler(this);
		}

		/// <summary>
		/// Hides the base property with a downcast. It yields null when the base manager is missing
		/// or of another type, which is why every caller checks for null.
		/// </summary>
		private new StandaloneJobWorkerManager WorkerManager
		{
			get { return base.WorkerManager as StandaloneJobWorkerManager; }
		}

		/// <inheritdoc />
		public override CanHandleJobResult CanHandleJob(String jobType, List<JobParameter> parameters) {
            // A temporary Job with only its type and parameters set is enough for FindBestWorker
            // to pick a worker; nothing is queued.
            Job job = new Job();
            job.Type = jobType;
            job.Parameters = parameters;

            IJobWorker worker = (this.WorkerManager != null) ? this.WorkerManager.FindBestWorker(job, this.Configuration) : null;

            bool canHandle = worker != null;

            return new CanHandleJobResult(canHandle);
		}

		/// <inheritdoc />
		public override KillJobResult KillJob(Guid jobGuid) {
            if (this.WorkerManager == null)
            {
                // With no worker manager, the request is answered with both result flags false and
                // nothing is forwarded.
                return new KillJobResult(false, false);
            }
            else 
			{
                return this.WorkerManager.KillJob(jobGuid);
            }
		}

		/// <inheritdoc />
		public override JobServerStatus GetJobServerStatus(bool includeBackupJobs)
		{
			// Locking the server makes concurrent status requests run one at a time while worker
			// instances are built and counts are read.
			lock (this)
			{
				JobServerStatus result = base.GetJobServerStatus(includeBackupJobs);

				// fine-tune the result for this derived type

				result.IsDistributed = false;

				// determine resources

				ResourceConfigurationSet resourceConfigurations = new ResourceConfigurationSet();

				List<IStandaloneJobWorker> jobWorkers = StandaloneJobWorkerFactory.GetInstance().CreateInstances(this.Configuration);

				foreach (IStandaloneJobWorker jobWorker in jobWorkers)
				{
					JobWorkerConfiguration configuration = jobWorker.Configuration;

					List<String> supportedJobTypes = configuration.SupportedJobTypes;

					ResourceConfigurationSet requiredResourceTypes = jobWorker.RequiredResources;

					foreach (String supportedJobType in supportedJobTypes)
					{
						JobTypeConfiguration jobTypeConfiguration = this.Configuration.GetJobTypeConfiguration(supportedJobType);

						// Job types with no configuration or an invalid one are left out of the
						// status entirely.
						if ((jobTypeConfiguration != null) && jobTypeConfiguration.IsValid)
						{
							JobTypeStatus jobTypeStatus = new JobTypeStatus(supportedJobType);
							jobTypeStatus.RequiredResources.AddRange(requiredResourceTypes.GetKeys());

							if (this.WorkerManager != null)
							{
								// Adds the number of active workers for this job type. Without a
								// worker manager the count keeps the value it was created with.
								jobTypeStatus.ActiveJobCount += this.WorkerManager.CountActiveWorkersForSupportedJobType(supportedJobType.ToString());
							}

							result.SupportedJobTypes.Add(jobTypeStatus);

							// A worker's required resources are added to one ordered set once for
							// each valid job type it supports. Only workers with at least one
							// valid type contribute resources.
							resourceConfigurations.Add(requiredResourceTypes);
						}
					}
				}

				foreach (ResourceConfiguration resourceConfiguration in resourceConfigurations)
				{
					// Only resources that report themselves available are listed. Version fields
					// are filled only when executable info is present.
					if (resourceConfiguration.IsResourceAvailable())
					{
						ResourceStatus resourceStatus = new ResourceStatus(resourceConfiguration.ResourceType);
						resourceStatus.MaxNumberInstances = resourceConfiguration.MaxNumberConcurrentInstances;

						ExecutableInfo executableInfo = resourceConfiguration.ExecutableInfo;

						if (executableInfo != null)
						{
							resourceStatus.ProductVersion = executableInfo.ProductVersion;
							resourceStatus.InternalVersion = executableInfo.InternalVersion;
						}

						result.AddAvailableResource(resourceStatus);
					}
				}

				return result;
			}
		}

		/// <inheritdoc />
		protected override bool IsServerAvailable(JobServerStatus jobServerStatus, string jobType)
		{
            // A server counts as available for a job type when the status says that type's
            // resources are available; active job counts are not checked here.
            return (jobServerStatus.ResourcesAvailable(jobType));
		}

		//------------------------

		private IPrinterManager GetPrinterManager()
		{
			List<IStandaloneJobWorker> jobWorkers = StandaloneJobWorkerFactory.GetInstance().CreateInstances(this.Configuration);

			foreach (IStandaloneJobWorker jobWorker in jobWorkers)
			{
				if (jobWorker is IPrinterManagerFactory)
				{
					// Stops at the first worker that implements IPrinterManagerFactory, so later
					// workers are not asked. If no worker qualifies, the result is null.
					return (jobWorker as IPrinterManagerFactory).GetPrinterManager(Configuration.PrinterConfiguration);
				}
			}

			return null;
		}

        /// <inheritdoc />
        public override List<PrinterInfo> GetInstalledPrinters()
		{
			IPrinterManager printerManager = GetPrinterManager();

			if (printerManager == null)
			{
				// Returns an empty list, not null, when no worker can supply a printer manager.
				return new List<PrinterInfo>();
			}

			return printerManager.GetInstalledPrinters();
		}
	}
}
