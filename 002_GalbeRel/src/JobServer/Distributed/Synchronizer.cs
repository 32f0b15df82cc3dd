/*
 * Corrects local jobs that are still Starting or Running while a remote server reports them as
 * ended with a different status. Synchronize collects the matching remote jobs under a lock on the
 * local database, clones them, and hands them to a background thread. Run checks each job again
 * under the same lock, logs it, and raises status events after releasing the lock. IsRunning is
 * true from the moment the thread is launched until Run returns.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Threading;
using GalbeRel.JobServer.Persistence;
using GalbeRel.JobServer.States;

namespace GalbeRel.JobServer.Distributed
{
	/// <summary>
	/// This class is needed to handle inconsistency during sequential starting and stopping of job servers.
	/// </summary>
	internal class Synchronizer : IDisposable
	{
		private IJobDatabase localJobDatabase;
		private IJobStatusChangedHandler statusChangedHandler;
		private bool isRunning;
		/// <summary>
		/// Counts calls to Run; every call after the first waits 5000 ms before checking again.
		/// </summary>
		private long callCount;

		internal Synchronizer(IJobDatabase localJobDatabase, IJobStatusChangedHandler statusChangedHandler)
		{
			this.localJobDatabase = localJobDatabase;
			this.statusChangedHandler = statusChangedHandler;
			this.isRunning = false;
			this.callCount = 0;
		}

		public void Dispose()
		{
		}

		public bool IsRunning
		{
			get { return this.isRunning; }
		}

		internal bool Synchronize(List<JobServerStatus> remoteStates)
		{
			// The same object is locked in Run, so filtering never overlaps with Run's second
			// check.
			lock (this.localJobDatabase)
			{
				List<Job> remoteJobList = new List<Job>();
				foreach (JobServerStatus jobServerStatus in remoteStates)
				{
					foreach (Job remoteJob in jobServerStatus.Jobs)
					{
						Job localJob = GetLocalJobToBeSynchronized(remoteJob);
						if (localJob != null)
						{
							// Clones each job so the background thread works on a copy that does
							// not depend on the caller's remoteStates.
							remoteJobList.Add((Job)remoteJob.Clone());
						}
					}
				}

				if (remoteJobList.Count == 0)
				{
					// No job qualifies, so no thread is started and false is returned.
					return false;
				}
				else
				{
					// Set before the thread starts, so IsRunning is already true when Synchronize
					// returns.
					this.isRunning = true;
					Thread synchronizeThread = Singleton<ThreadFactory>.GetInstance().CreateSafeThread("Job Status Synchronizer", new ParameterizedThreadStart(Run));
					synchronizeThread.Start(remoteJobList);
					return true;
				}
			}
		}

		private void Run(object jobList)
		{
			callCount++;
			List<Job> remoteJobList = (List<Job>)jobList;

			try
			{
				if (callCount > 1)
				{
					Thread.Sleep(5000); // to be sure that the other driver have been shut dow already.
				}
				List<Job> jobs = new List<Job>();
				lock (this.localJobDatabase)
				{
					foreach (Job remoteJob in remoteJobList)
					{
						// Checked again because the local job may have changed since Synchronize
						// ran; jobs that no longer qualify are skipped.
						Job localJob = GetLocalJobToBeSynchronized(remoteJob);
						if (localJob != null)
						{
							LogSynchronization(localJob, remoteJob);
							jobs.Add(remoteJob);
						}
					}
				}

				foreach (Job job in jobs)
				{
					// Raised outside the lock, and each event is built from the remote copy of the
					// job.
					this.statusChangedHandler.JobStatusChanged(new JobStatusChangedEvent(job));
				}
			}
			catch (Exception ex)
			{
				Logger.Error(ex.ToString());
			}
			finally
			{
				// Cleared in finally, so an exception does not leave IsRunning stuck at true.
				this.isRunning = false;
			}
		}

		/// <summary>
		/// Returns the local job only if it exists, its status differs from the remote one, the
		/// remote job has HasEnded set, and the local status is Starting or Running. Example: a
		/// local Running job with a remote job that differs and has ended is returned; the same job
		/// with local status Finished gives null.
		/// </summary>
		private Job GetLocalJobToBeSynchronized(Job remoteJob)
		{
			Job localJob = this.localJobDatabase.GetJob(remoteJob.Guid);
			if (localJob == null)
			{
				return null;
			}
			if (localJob.Status == remoteJob.Status)
			{
				return null;
			}
			if (!remoteJob.HasEnded)
			{
				return null;
			}

			if (localJob.Status != JobStatus.Starting && localJob.Status != JobStatus.Running)
			{
				return null;
			}

			return localJob;
		}

		private void LogSynchronization(Job localJob, Job remoteJob)
		{
			string message = "Inconsistent state of '" + localJob.Name + "' : ";
			message += "local = " + JobServerEnums.DisplayString(localJob.Status) + " ";
			message += "remote = " + JobServerEnums.DisplayString(remoteJob.Status) + " ";
			message += "--> synchronizing";
			Logger.Warning(message);
		}
	}
}
