/*
 * Places jobs on remote job servers. For each batch it takes a snapshot of the registered servers,
 * then picks the least loaded server that accepts each job. It records the assignment on the job,
 * the server status and the job database, and creates a worker bound to that server's endpoint.
 * Workers are released as soon as their job reports Running.
 */
using System;
using System.Collections.Generic;
using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Messaging.Client;
using GalbeRel.AutomationCore.Net;
using GalbeRel.JobServer;
using GalbeRel.JobServer.Proxies;
using GalbeRel.JobServer.ServerManager;
using GalbeRel.JobServer.States;


namespace GalbeRel.JobServer.Distributed {
internal class DistributedJobWorkerManager : AbstractJobWorkerManager<DistributedJobServerConfiguration, DistributedJobServer>
{
    internal DistributedJobWorkerManager (DistributedJobServer jobServer) : base (jobServer)
    {
        this.workerFactory = new DistributedJobWorkerFactory();
    }
    
    public override void ProcessJobs(List<Job> jobs)
    {
        DistributedJobServer distributedJobServer = this.JobServer as DistributedJobServer;
        // The snapshot is taken once per batch, so every job in the batch is matched against the
        // same list, including jobs added to its entries by earlier iterations.
        this.currentServerStates = distributedJobServer.ServerManager.GetRegisteredJobServers();
        base.ProcessJobs (jobs);
    }

    protected override IJobWorker CreateAvailableWorker (Job job)
    {
        DistributedJobServer distributedJobServer = this.JobServer as DistributedJobServer;
        
        JobServerStatus jobServerStatus = JobAssigner.FindBestJobServer (job, this.currentServerStates, distributedJobServer.JobServerProxyFactory);
        if (jobServerStatus == null)
        {
            return null;
        }
        Logger.Information ("Assigning " + job.Name + " to " + jobServerStatus.MessageEndPoint.ToString());
        
        // The job is marked Starting and given the server's URI before it is written to the
        // database, so the stored record names its host.
        job.UpdateStatus (new JobStatusChangedEvent (job.Guid, JobStatus.Starting));
        job.Server = jobServerStatus.MessageEndPoint.Uri.ToString();
        jobServerStatus.AddJob (job);
        distributedJobServer.JobDatabase.Update (job);
        
        return this.workerFactory.CreateJobWorker (distributedJobServer, job, jobServerStatus.MessageEndPoint);
    }

    protected override bool WorkerCanBeDisposed (JobStatus newStatus)
    {
        // Running counts as disposable here as well as every final state, so a worker is freed
        // once the remote server reports the job running.
        if (newStatus.Equals (JobStatus.Running))
        {
            return true;
        }
        return base.WorkerCanBeDisposed (newStatus);
    }
    
    // +----------------------------------------------------------------+
    // | Data                                                           |
    // +----------------------------------------------------------------+

    private DistributedJobWorkerFactory workerFactory;
    
    private List<JobServerStatus> currentServerStates;
}
}
