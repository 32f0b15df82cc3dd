/*
 * Provides the base for job workers. Start records the file manager and status handler, reports
 * Starting, and runs the subclass's ExecuteJob on a named thread from the ThreadFactory singleton.
 * Whatever ExecuteJob returns or throws is turned into a failure event on that thread, while Kill
 * raises its failure from the caller's thread. Every status, progress and failure report goes
 * through JobStatusChanged(JobStatusChangedEvent), which updates the job's own status first and
 * then forwards the event to the handler. Job must be assigned, through the constructor or the
 * property, before Start, because Start reads its status and name.
 */
using System;
using System.IO;
using System.Threading;

using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.FileShare;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.AutomationCore.Utilities.Zip;
using GalbeRel.AutomationCore.Threading;
using GalbeRel.JobServer.Persistence;
using GalbeRel.JobServer.Types;

namespace GalbeRel.JobServer {
    /// <summary>
    /// Base class for writing your own job worker
    /// 
    /// You have to overload the ExecuteJob method.
    /// </summary>
    public abstract class AbstractJobWorker : AbstractDisposable2, IJobWorker {
        private Job job;
        private Thread executeThread;

        /// <summary>
        /// Both stay null until Start assigns them, so status reports made earlier only update the
        /// job and return false.
        /// </summary>
        private IJobFileManager fileManager;
        private IJobStatusChangedHandler statusChangedHandler;

        protected AbstractJobWorker()
            : this(null) {
        }
            
        protected AbstractJobWorker(Job job) {
            this.job = job;
        }

        protected override void DoDispose() {
        }

        #region IJobWorker Members

        public Job Job {
            get { return job; }
            set { job = value; }
        }

        protected IJobFileManager FileManager {
            get { return fileManager; }
        }
        
        /// <summary>
        /// Default implementation runs the jobWorker.ExecuteJob() in a background thread.
        /// </summary>
        public bool Start(IJobFileManager fileManager, IJobStatusChangedHandler statusChangedHandler) {
            this.fileManager = fileManager;
            this.statusChangedHandler = statusChangedHandler;

            JobStatusChanged(JobStatus.Starting);
            
            executeThread = Singleton<ThreadFactory>.GetInstance()
                .CreateSafeThread("Worker '" + job.Name + "'", ExecuteJobWrapper);

            executeThread.Start();
            
            // Returns true once the thread is launched, and the outcome of ExecuteJob arrives
            // later through status events.
            return true;
        }
        
        /// <summary>
        /// You can overwrite this behaviour e.g. to kill your 
        /// external executable.
        /// 
        /// NOTE: Please call AbstractJobWorker.Kill() in your overwritten Kill-Method!
        /// </summary>
        public virtual bool Kill() {
            // A job that is no longer active yields false and no event. The base version only
            // raises the ProcessKilled failure and does not touch the worker thread.
            if (!job.IsActive) {
                return false;
            }
                        
            JobFailed(JobServerError.Create(
                          ErrorCode.ProcessKilled,
                          new object[] { Job.Name }));
            
            return true;
        }

        #endregion

        private void ExecuteJobWrapper() {
            try {
                JobServerError error = null;

                try {
                    // A null result means success, and this wrapper raises no event for it.
                    error = ExecuteJob();                    
                } catch (Exception x) {
                    Logger.Error(x.ToString());
                    // Exceptions are logged in full and mapped to the generic InternalError, so
                    // they still reach the handler as a failure.
                    error = JobServerError.InternalError;
                }
                
                if (error != null) {
                    JobFailed(error);
                }
            } catch(ThreadAbortException) {
                Logger.Warning("JobWorker thread - caught ThreadAbortException - resetting.");
                // ResetAbort cancels the pending abort, so the exception is not rethrown at the
                // end of this catch block and the thread method returns normally.
                Thread.ResetAbort();
            }
        }

        protected abstract JobServerError ExecuteJob();

        protected bool JobStatusChanged(JobStatusChangedEvent jobStatusChangedEvent) {
            job.UpdateStatus(jobStatusChangedEvent);

            if (statusChangedHandler == null) {
                return false;
            }

            return statusChangedHandler.JobStatusChanged(jobStatusChangedEvent);
        }

        protected bool JobStatusChanged(JobStatus newStatus) {
            // Reporting the status the job already has returns false and sends no duplicate event.
            if (newStatus.Equals(job.Status)) {
                return false;
            }

            JobStatusChangedEvent jobStatusChangedEvent =
                new JobStatusChangedEvent(job.Guid, newStatus);

            return JobStatusChanged(jobStatusChangedEvent);
        }

        protected bool JobProgressChanged(int progress) {
            // Progress values that the ordering check rejects are dropped with false instead of
            // being reported.
            if (!JobServerUtilities.IsProgressMessageInRightOrder(job, progress)) {
                return false;
            }
                
            JobStatusChangedEvent jobStatusChangedEvent =
                new JobStatusChangedEvent(job.Guid, progress);

            return JobStatusChanged(jobStatusChangedEvent);
        }

        protected bool JobFailed(JobServerError error) {
            JobStatusChangedEvent jobStatusChangedEvent =
                new JobStatusChangedEvent(job, error);

            return JobStatusChanged(jobStatusChangedEvent);
        }
    }
}
