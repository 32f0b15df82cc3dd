/*
 * Runs one job on its own thread and reports its status changes. Start stores the file manager and
 * status handler, reports Starting, then launches a thread that calls the derived ExecuteJob. If
 * ExecuteJob returns a non-null error or throws, the result becomes a failure event. Every status
 * report goes through JobStatusChanged(event), which first updates the job and then forwards the
 * event to the handler, if there is one. Job must be set before Start, and FileManager is null
 * until Start runs.
 */
using System;
using System.Threading;

using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Threading;
using GalbeRel.JobServer.Persistence;

namespace GalbeRel.JobServer
{
	/// <summary>
	/// Basic job worker implementation.
	/// </summary>
	public abstract class AbstractJobWorker : AbstractDisposable2, IJobWorker
	{
		/// <summary>
		/// Called on the worker thread. Returning null reports nothing from here, and a non-null
		/// error is turned into a failed event by ExecuteJobWrapper.
		/// </summary>
		protected abstract JobServerError ExecuteJob();

		private Job job;
		private Thread executeThread;
		private IJobFileManager fileManager;
		/// <summary>
		/// Null until Start runs. While it is null, status events only update the job, and the
		/// JobStatusChanged helpers return false.
		/// </summary>
		private IJobStatusChangedHandler statusChangedHandler;

		protected AbstractJobWorker()
			: this(null)
		{ }

		protected AbstractJobWorker(Job job)
		{
			this.job = job;
		}
		
		protected override void DoDispose()
		{}

		public Job Job
		{
			get { return this.job; }
			set { this.job = value; }
		}

		protected IJobFileManager FileManager
		{
			get { return this.fileManager; }
		}

		public bool Start(IJobFileManager fileManager, IJobStatusChangedHandler statusChangedHandler)
		{
			this.fileManager = fileManager;
			this.statusChangedHandler = statusChangedHandler;
			
			// Reported before the thread is created, so Starting always comes before any status
			// that the worker thread sends.
			JobStatusChanged(JobStatus.Starting);
			
			// Dereferences job.Name, so a worker built without a job fails here. Start returns
			// true as soon as the thread is launched, without waiting for the job.
			this.executeThread = Singleton<ThreadFactory>.GetInstance().CreateSafeThread("Worker '" + job.Name + "'", new ThreadStart(this.ExecuteJobWrapper));
			this.executeThread.Start();
			return true;
		}

		public virtual bool Kill()
		{
			// Killing a job that is not active reports nothing and returns false.
			if (!this.job.IsActive)
			{
				return false;
			}
			// Only records a ProcessKilled failure for the job; it does not stop the worker
			// thread.
			JobFailed(JobServerError.Create(ErrorCode.ProcessKilled, Job.Name));
			return true;
		}

		private void ExecuteJobWrapper()
		{
			try
			{
				JobServerError error = null;
				try
				{
					error = this.ExecuteJob();
				}
				catch (Exception e)
				{
					Logger.Error(e.ToString());
					// An exception from ExecuteJob is logged and becomes InternalError, so the
					// handler still receives a failure.
					error = JobServerError.InternalError;
				}

				if (error != null)
				{
					JobFailed(error);
				}
			}
			catch (ThreadAbortException)
			{
				Logger.Warning("JobWorker thread - caught ThreadAbortException - resetting.");
				// Without ResetAbort, the ThreadAbortException would be raised again at the end of
				// this catch block.
				Thread.ResetAbort();
			}
		}

		protected bool JobStatusChanged(JobStatusChangedEvent jobStatusChangedEvent)
		{
			// The job is updated even when there is no handler; false then means the event was not
			// forwarded.
			this.job.UpdateStatus(jobStatusChangedEvent);
			if (this.statusChangedHandler == null)
			{
				return false;
			}

			return this.statusChangedHandler.JobStatusChanged(jobStatusChangedEvent);
		}

		protected bool JobStatusChanged(JobStatus newStatus)
		{
			// A status equal to the current one is dropped and returns false without an event.
			if (newStatus.Equals(this.job.Status))
			{
				return false;
			}

			JobStatusChangedEvent jobStatusChangedEvent = new JobStatusChangedEvent(this.job.Guid, newStatus);
			return JobStatusChanged(jobStatusChangedEvent);
		}

		protected bool JobProgressChanged(int progress)
		{
			// Progress values that JobServerUtilities judges out of order are dropped and return
			// false.
			if (!JobServerUtilities.IsProgressMessageInRightOrder(this.job, progress))
			{
				return false;
			}

			JobStatusChangedEvent jobStatusChangedEvent = new JobStatusChangedEvent(this.job.Guid, progress);
			return JobStatusChanged(jobStatusChangedEvent);
		}

		protected bool JobFailed(JobServerError error)
		{
			JobStatusChangedEvent jobStatusChangedEvent = new JobStatusChangedEvent(this.Job, error);
			return JobStatusChanged(jobStatusChangedEvent);
		}
	}
}
