/*
 * Hands a local job to a remote job server and starts it there. The factory gets a proxy for the
 * remote end point from the local server's proxy factory and, if it gets one, builds a worker
 * bound to both servers. The worker's ExecuteJob runs three steps in order: assign a clone of the
 * job remotely, upload the input file, then ask the remote server to execute it. Each step runs
 * only if the earlier ones left no error, and the first error is returned.
 */
using System;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Net;
using GalbeRel.JobServer.Types;

namespace GalbeRel.JobServer.Distributed {
	internal class DistributedJobWorkerFactory {
		internal DistributedJobWorkerFactory() {
		}

		internal DistributedJobWorker CreateJobWorker(DistributedJobServer localServer, Job job, MessageEndPoint remoteEndPoint) {
			// A null proxy yields a null worker, so callers must check the result before starting
			// it.
			IJobServer remoteServer = localServer.JobServerProxyFactory.CreateProxy(remoteEndPoint);
			if (remoteServer == null) {
				return null;
			}

			Logger.Information("Starting " + job.Type + " on JobServer " + remoteEndPoint.ToString());
			return new DistributedJobWorker(job, localServer, remoteServer);
		}
	}

	public class DistributedJobWorker : AbstractJobWorker {

		private DistributedJobServer localServer;
		private IJobServer remoteServer;

		public DistributedJobWorker(Job job, DistributedJobServer localServer, IJobServer remoteServer) : base(job) {
			this.localServer = localServer;
			this.remoteServer = remoteServer;
		}

		protected override JobServerError ExecuteJob() {
			JobServerError error = null;
			// Status and notification are reset on the clone rather than on this.Job.
			Job remoteJob = (Job) this.Job.Clone();
			remoteJob.Status = JobStatus.Initializing;
			remoteJob.Notification = null;

			#region Assign and upload
			AssignJobResult result = remoteServer.AssignJob(remoteJob);
			// A null result counts as not assigned. This also stops the dereference of result.Job
			// in the upload step.
			bool assigned = result != null ? result.Assigned : false;
			if (!assigned) {
				Logger.Error("Couldn't assign job to job server");
				error = JobServerError.InternalError;
			}
			if (error == null) {
				// The upload target comes from result.Job.InputData, the job as the remote server
				// returned it, not from the local job.
				error = remoteServer.UploadFile(FileManager.GetInputFile(this.Job.Guid), result.Job.InputData);
			}
			#endregion

			#region Execute
			if (error == null) {
				// The remote server is given this server's message end point URI as the place to
				// send notifications for the job.
				string notificationEndPointUri = localServer.MessageEndPointIpUri.ToString();
				// remote server must know this job
				if (!remoteServer.ExecuteJob(this.Job.Guid, notificationEndPointUri)) {
					Logger.Error("Couldn't execute job on job server");
					error = JobServerError.InternalError;
				}
			}
			#endregion

			return error;
		}
	}
}
