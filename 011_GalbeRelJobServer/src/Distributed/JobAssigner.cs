/*
 * Chooses which job server should run a job. Candidates are enabled, available servers that list
 * the job type. A candidate's load is the highest load among the resources that job type requires.
 * The lowest-loaded candidate that also confirms through a proxy that it can handle the job's type
 * and parameters wins.
 */
using System;
using System.Collections.Generic;
using GalbeRel.JobServer.Types;
using GalbeRel.JobServer.Proxies;
using GalbeRel.JobServer.ServerManager;
using GalbeRel.JobServer.States;


namespace GalbeRel.JobServer.Distributed {
internal static class JobAssigner
{
    internal static CanHandleJobResult CanHandleJob (IProxyFactory<IJobServer> proxyFactory, JobServerStatus jobServerStatus, string jobType, List<JobParameter> jobParameters)
    {
        IJobServer jobServer = proxyFactory.CreateProxy (jobServerStatus.MessageEndPoint);
        if (jobServer == null)
        {
            // A server that yields no proxy is treated as unable to handle the job instead of
            // raising an error.
            return new CanHandleJobResult (false);
        }
        else
        {
            return jobServer.CanHandleJob (jobType, jobParameters);
        }
    }
    
    internal static List<JobServerStatus> GetCandidateJobServers (string jobType, List<JobServerStatus> jobServerStatusList)
    {
        List<JobServerStatus> candidateJobServers = new List<JobServerStatus>();
        foreach (JobServerStatus jobServerStatus in jobServerStatusList)
        {
            if (jobServerStatus.IsEnabled && jobServerStatus.ConnectionState == ConnectionState.Available)
            {
                JobTypeStatus jobTypeStatus = jobServerStatus.GetJobTypeStatus (jobType);
                if (jobTypeStatus != null)
                {
                    candidateJobServers.Add (jobServerStatus);
                }
            }
        }
        
        return candidateJobServers;
    }

    internal static JobServerStatus FindBestJobServer (Job job, List<JobServerStatus> jobServerStatusList, IProxyFactory<IJobServer> proxyFactory)
    {
        List<JobServerStatus> candidateJobServers = GetCandidateJobServers (job.Type, jobServerStatusList);
        JobServerStatus assignedJobServerStatus = null;
        
        double minLoad = 1.0;
        foreach (JobServerStatus candidate in candidateJobServers)
        {
            JobTypeStatus candidateJobTypeStatus = candidate.GetJobTypeStatus (job.Type);
            
            // With no required resources the load stays 0.0; for example, required loads of 0.2
            // and 0.7 give 0.7.
            double jobServerLoad = 0.0;
            foreach (string resourceName in candidateJobTypeStatus.RequiredResources)
            {
                double resourceLoad = candidate.GetResourceLoad (resourceName);
                if (resourceLoad > jobServerLoad)
                {
                    jobServerLoad = resourceLoad;
                }
            }
            // Only a strictly lower load replaces the current choice, so ties keep the earlier
            // candidate and fully loaded servers are never asked. For example, with loads 0.6, 0.3
            // and 0.3 in that order, all accepting, the first is chosen at 0.6 and the second
            // replaces it at 0.3. The third is skipped because 0.3 is not below 0.3.
            if (jobServerLoad >= 1.0 || jobServerLoad >= minLoad)
            {
                continue;
            }
            CanHandleJobResult result = CanHandleJob (proxyFactory, candidate, job.Type, job.Parameters);
            if (result != null && result.CanHandle)
            {
                assignedJobServerStatus = candidate;
                minLoad = jobServerLoad;
            }
        }
        if (assignedJobServerStatus == null)
        {
            GalbeRel.AutomationCore.Logging.Logger.Information ("Didn't find any available host for job type " + job.Type);
            return null;
        }
        return assignedJobServerStatus;
    }
}
}
