using System;
using System.Collections.Generic;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Messaging.Server;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Threading;
using GalbeRel.JobServer.Messaging;
using GalbeRel.JobServer.Proxies;
using GalbeRel.JobServer.States;

namespace GalbeRel.JobServer.ServerManager.Discovery
{
    /// <summary>
    /// Keeps track of the JobServers that answered in the network.
    /// </summary>
    public class JobServerPool : IXmlMessageHandler
    {
        /// <summary>
        /// The representation of JobServers at the JobServerManager.
        /// </summary>
        private List<JobServerStatus> jobServerStates;
        /// <summary>
        /// Used to probe each server's availability.
        /// </summary>
        private IProxyFactory<IJobServer> proxyFactory;

        /// <summary>
        /// Constructor, taking all setting values.
        /// </summary>
        /// <param name="proxyFactory">factory used to create proxies for checking whether a JobServer is available.</param>
        public JobServerPool(IProxyFactory<IJobServer> proxyFactory)
        {
            this.proxyFactory = proxyFactory;
            jobServerStates = new List<JobServerStatus>();
        }

        /// <summary>
        /// Drops servers that no longer answer before returning, so every call probes every pooled
        /// server while holding the lock. A slow server delays all other pool callers. The returned
        /// list is a copy, safe to use after the lock is released.
        /// </summary>
        public List<JobServerStatus> GetJobServerStates()
        {
            lock (jobServerStates)
            {
                List<JobServerStatus> obsoleteServers = GetObsoleteServers(jobServerStates);
                foreach (JobServerStatus server in obsoleteServers)
                {
                    jobServerStates.Remove(server);
                }

                List<JobServerStatus> foundServers = new List<JobServerStatus>(jobServerStates);
                return foundServers;
            }
        }

        /// <summary>
        /// Inherits the probing of GetJobServerStates, so only servers that answered now are
        /// listed.
        /// </summary>
        public List<Uri> GetJobServers()
        {
            List<JobServerStatus> states = GetJobServerStates();
            List<Uri> uriList = new List<Uri>();
            foreach (JobServerStatus status in states)
            {
                uriList.Add(status.MessageEndPoint.Uri);
            }
            return uriList;
        }

        /// <summary>
        /// Rejects a server whose endpoint already matches one in the pool, so the pool has at most
        /// one status per address. Returns false for such a duplicate.
        /// </summary>
        public bool AddJobServer(JobServerStatus newServerStatus)
        {
            MessageEndPoint newServerAddress = newServerStatus.MessageEndPoint;
            lock (jobServerStates)
            {
                List<JobServerStatus> oldServers = JobServerManagerUtilities.FindJobServers(jobServerStates, newServerAddress, true);
                if (oldServers.Count > 0)
                {
                    return false;
                }
                else
                {
                    Logger.Information("Discovered job server " + newServerAddress.Uri);
                    jobServerStates.Add(newServerStatus);
                    return true;
                }
            }
        }

        /// <summary>
        /// Removes a JobServer from the pool.
        /// </summary>
        /// <param name="jobServerStatus">the status of the JobServer that should be removed.</param>
        /// <returns>True, if the JobServer was in the pool.</returns>
        public bool RemoveJobServer(JobServerStatus jobServerStatus)
        {
            lock (jobServerStates)
            {
                // Removes by equality with the stored status object, not by address.
                return jobServerStates.Remove(jobServerStatus);
            }
        }

        /// <summary>
        /// Only a server that answers now is added; the probe runs outside the pool lock.
        /// </summary>
        private void JobServerDetected(JobServerStatus jobServerStatus)
        {
            if (IsAvailable(jobServerStatus))
            {
                AddJobServer(jobServerStatus);
            }
        }

        #region IXmlMessageHandler Members

        /// <summary>
        /// Returns true, if the given message is a GetJobServerStatusResponse send by a JobServer.
        /// </summary>
        public bool CanHandle(XmlMessage message)
        {
            if (message is GetJobServerStatusResponse)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Forward GetJobServerStatusResponse to JobServerDetected method.
        /// </summary>
        public XmlMessage MessageReceived(XmlMessage message)
        {
            // Anything that is not a GetJobServerStatusResponse is ignored. Null is returned
            // because no reply is sent.
            GetJobServerStatusResponse response = message as GetJobServerStatusResponse;
            // defensive programming
            if (response != null)
            {
                JobServerDetected(response.Status);
            }
            return null;
        }

        public void MessageSent(XmlMessage message)
        {
        }

        #endregion

        #region Private methods used when updating server list

        /// <summary>
        /// Tells if a JobServer is available or not.
        /// This method used to make a trial connect to the server, but this showed to be not safe - for a short time the job
        /// server might not be responsive but the job might be still there, present in its database.
        /// Now it just tries to retrieve the application info of the job server.
        /// </summary>
        private bool IsAvailable(JobServerStatus jobServerStatus)
        {
            // A null status or a null proxy counts as unavailable, as does a null application
            // info.
            bool isAvailable = false;
            if (jobServerStatus != null)
            {
                IJobServer proxy = proxyFactory.CreateProxy(jobServerStatus.MessageEndPoint);
                ApplicationInfo info = proxy != null ? proxy.GetApplicationInfo() : null;
                isAvailable = (info != null);
            }
            return isAvailable;
        }

        /// <summary>
        /// Finds JobServers in the pool that are no longer available.
        /// </summary>
        /// <returns>a list of obsolete JobServers</returns>
        private List<JobServerStatus> GetObsoleteServers(List<JobServerStatus> allServers)
        {
            // Collected first and removed afterwards, because the caller cannot remove items while
            // enumerating the same list.
            List<JobServerStatus> obsoleteServers = new List<JobServerStatus>();
            foreach (JobServerStatus server in allServers)
            {
                if (!IsAvailable(server))
                {
                    obsoleteServers.Add(server);
                }
            }
            return obsoleteServers;
        }

        #endregion
    }
}
