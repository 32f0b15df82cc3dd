/*
 * Picks a job server for a job. Starting from the status list, GetCandidateJobServers keeps the
 * enabled, available servers that report a status for the job type. FindBestJobServer then ranks
 * those servers by the heaviest load among the resources that job type requires. It asks a server
 * over a proxy, through CanHandleJob, whether it accepts the job only when that server would beat
 * the current best. It returns null when no server qualifies.
 */
using System.Collections.Generic;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.JobServer.Notification;
using GalbeRel.JobServer.Persistence;
using GalbeRel.JobServer.Proxies;
using GalbeRel.JobServer.ServerManager;
using GalbeRel.JobServer.States;
using GalbeRel.JobServer.Types;

namespace GalbeRel.JobServer.Distributed
{
    /// <summary>
    /// This class is responsible for selecting the best job server for a given job.
    /// </summary>
    internal static class JobAssigner
    {
        /// <summary>
        /// Finds out whether a certain job server can handle the given job.
        /// </summary>
        internal static CanHandleJobResult CanHandleJob(IProxyFactory<IJobServer> proxyFactory, JobServerStatus jobServerStatus, string jobType, List<JobParameter> jobParameters)
        {
            // The proxy is built from the server's message end point. A null proxy counts as
            // "cannot handle", so an unreachable server never becomes the choice.
            IJobServer jobServer = proxyFactory.CreateProxy(jobServerStatus.MessageEndPoint);
            if (jobServer == null)
            {
                return new CanHandleJobResult(false);
            }
            return jobServer.CanHandleJob(jobType, jobParameters);
        }

        /// <summary>
        /// Filters only on local status data and makes no remote calls. The result keeps the input
        /// order, and an empty input gives an empty list.
        /// </summary>
        internal static List<JobServerStatus> GetCandidateJobServers(string jobType, List<JobServerStatus> jobServerStatusList)
        {
            List<JobServerStatus> candidateJobServers = new List<JobServerStatus>();

            foreach (JobServerStatus jobServerStatus in jobServerStatusList)
            {
                if (!jobServerStatus.IsEnabled || jobServerStatus.ConnectionState != ConnectionState.Available)
                {
                    continue;
                }
                JobTypeStatus jobTypeStatus = jobServerStatus.GetJobTypeStatus(jobType);
                if (jobTypeStatus == null)
                {
                    continue;
                }
                candidateJobServers.Add(jobServerStatus);
            }
            return candidateJobServers;
        }

        /// <summary>
        /// The loop runs in candidate order. Each server is scored by the maximum load across its
        /// required resources, and the lowest score under 1.0 wins. Example: scores A=0.5, B=0.3,
        /// C=0.3 give A, then B replaces it, and C is skipped because 0.3 is not below 0.3, so on a
        /// tie the earlier server wins.
        /// </summary>
        internal static JobServerStatus FindBestJobServer(Job job, List<JobServerStatus> jobServerStatusList, IProxyFactory<IJobServer> proxyFactory)
        {
            List<JobServerStatus> candidateJobServers = GetCandidateJobServers(job.Type, jobServerStatusList);
            JobServerStatus bestJobServer = null;
            // Starting at 1.0 makes the first test reject any server already at full load before a
            // best server exists.
            double smallestResourceLoad = 1.0;

            foreach (JobServerStatus jobServerStatus in candidateJobServers)
            {
                // The candidate filter already dropped servers whose job type status was null, so
                // this lookup is used without a null check.
                JobTypeStatus jobTypeStatus = jobServerStatus.GetJobTypeStatus(job.Type);
                // A job type with no required resources scores 0.0, the best possible load.
                double maxResourceLoad = 0.0;
                foreach (string resource in jobTypeStatus.RequiredResources)
                {
                    double resourceLoad = jobServerStatus.GetResourceLoad(resource);
                    if (resourceLoad > maxResourceLoad)
                    {
                        maxResourceLoad = resourceLoad;
                    }
                }
                // Skipping here avoids the remote CanHandleJob call for servers that could not
                // improve on the current best.
                if (maxResourceLoad >= 1.0 || maxResourceLoad >= smallestResourceLoad)
                {
                    continue;
                }
                CanHandleJobResult result = CanHandleJob(proxyFactory, jobServerStatus, job.Type, job.Parameters);
                // A null reply from the remote server is treated like a refusal.
                if (result != null && result.CanHandle)
                {
                    bestJobServer = jobServerStatus;
                    smallestResourceLoad = maxResourceLoad;
                }
            }
            if (bestJobServer == null)
            {
                Logger.Information("Didn't find any available host for job type " + job.Type);
                return null;
            }
            return bestJobServer;
        }
    }
}
