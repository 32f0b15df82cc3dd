/*
 * Assigns pending jobs to remote job servers in a distributed setup. ProcessJobs first takes a
 * snapshot of the registered servers' states and then hands the batch to the base manager. For
 * each job, CreateAvailableWorker picks a server from that snapshot, marks the job as starting
 * there, saves it, and builds a worker bound to that server's message endpoint.
 */
using System;
using System.Collections.Generic;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore;
using GalbeRel.JobServer.States;
using GalbeRel.JobServer.Types;

namespace GalbeRel.JobServer.Distributed
{
    class DistributedJobWorkerManager : AbstractJobWorkerManager<DistributedJobServerConfiguration, DistributedJobServer>
    {

        #region Constructors
        internal DistributedJobWorkerManager(DistributedJobServer jobServer)
            : base(jobServer)
        {
            workerFactory = new DistributedJobWorkerFactory();
        }
        #endregion

        #region Abstracts implementations

        public override void ProcessJobs(List<Job> jobs)
        {
            DistributedJobServer distributedJobServer = (this.JobServer as DistributedJobServer);
            // The snapshot is refreshed only here, so CreateAvailableWorker works from the list
            // taken when this batch began.
            currentServerStates = distributedJobServer.ServerManager.GetRegisteredJobServers();
            base.ProcessJobs(jobs);
        }

        protected override IJobWorker CreateAvailableWorker(Job job)
        {
            DistributedJobServer distributedJobServer = (this.JobServer as DistributedJobServer);
            JobServerStatus jobServerStatus = JobAssigner.FindBestJobServer(job, currentServerStates, distributedJobServer.JobServerProxyFactory);

            // When no suitable server is found, no worker is created and the job is not touched.
            if (jobServerStatus == null)
                return null;

            Logger.Information("Assigning " + job.Name + " to " + jobServerStatus.MessageEndPoint.ToString());

            // This goes through UpdateStatus, so the start date is set, the finish date is reset
            // and progress drops to 0 before the job is saved.
            job.UpdateStatus(new JobStatusChangedEvent(job.Guid, JobStatus.Starting));
            job.Server = jobServerStatus.MessageEndPoint.Uri.ToString();

            // Records the job on the chosen server's entry in the snapshot, so that entry carries
            // this job for any later choice made from the same snapshot.
            jobServerStatus.AddJob(job);

            distributedJobServer.JobDatabase.Update(job);

            return workerFactory.CreateJobWorker(distributedJobServer, job, jobServerStatus.MessageEndPoint);
        }

        protected override bool WorkerCanBeDisposed(JobStatus newStatus)
        {
            // Running already allows disposal here; every other status falls back to the base
            // rule.
            if (newStatus.Equals(JobStatus.Running))
                return true;

            return base.WorkerCanBeDisposed(newStatus);
        }
        #endregion

        #region Private members

        private List<JobServerStatus> currentServerStates;
        private DistributedJobWorkerFactory workerFactory; 

        #endregion

    }
}
