/*
 * Holds the list of discovered job servers and acts as the message handler for discovery replies.
 * Each status response is probed by creating a proxy and asking for application info. A server
 * that answers is added unless one at the same host and port is already listed. Reading the states
 * re-probes every listed server and drops those that no longer answer, so pruning happens lazily
 * on read. All list access is done under a lock on the list itself.
 */
using System;
using System.Collections.Generic;
using GalbeRel.AutomationCore;
using GalbeRel.JobServer.Proxies;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.JobServer.Messaging;
using GalbeRel.JobServer.States;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.JobServer.ServerManager.Discovery
{
   public class JobServerPool : IXmlMessageHandler
   {
      private IProxyFactory<IJobServer> proxyFactory;
      /// <summary>
      /// Shared between the receive path and readers; every access to it takes a lock on this list.
      /// </summary>
      List<JobServerStatus> jobServerStates;

      public JobServerPool(IProxyFactory<IJobServer> proxyFactory)
      {
         this.proxyFactory = proxyFactory;
         this.jobServerStates = new List<JobServerStatus>();
      }

      public List<JobServerStatus> GetJobServerStates()
      {
         lock (jobServerStates)
         {
            // Probing happens while the lock is held, so one slow server delays adds and other
            // reads until its proxy call returns.
            IEnumerable<JobServerStatus> discardServers = GetObsoleteServers(jobServerStates);
            foreach (JobServerStatus status in discardServers)
            {
               jobServerStates.Remove(status);
            }
            // A copy is returned so callers can iterate over it without holding the lock.
            return new List<JobServerStatus>(jobServerStates);
         }
      }

      public List<Uri> GetJobServers()
      {
         List<JobServerStatus> jobServerStatus = GetJobServerStates();

         List<Uri> jobServers = new List<Uri>();
         foreach (JobServerStatus status in jobServerStatus)
         {
            jobServers.Add(status.MessageEndPoint.Uri);
         }

         return jobServers;
      }

      public bool AddJobServer(JobServerStatus newServerStatus)
      {
         lock (jobServerStates)
         {
            MessageEndPoint newJobServer = newServerStatus.MessageEndPoint;

            // First check if new job server is available at exact same endpoint (=host name and port)
            List<JobServerStatus> jsList = JobServerManagerUtilities.FindJobServers(jobServerStates, newJobServer, true);
            // Comparison allows a DNS lookup, so the same server reached under another host name
            // is not listed twice. Ports are compared only when both are non-zero.
            if (jsList.Count > 0)
            {
               return false;
            }

            // Note: We no longer check for a possible different port used by the job server, since we allow 
            //       multiple servers running on the same machine now.
            Logger.Information("Discovered job server " + newJobServer.Uri.ToString());
            jobServerStates.Add(newServerStatus);
            return true;
         }
      }

      public bool RemoveJobServer(JobServerStatus jobServerStatus)
      {
         lock (jobServerStates)
         {
            return jobServerStates.Remove(jobServerStatus);
         }
      }

      private void JobServerDetected(JobServerStatus jobServerStatus)
      {
         // Availability is probed before AddJobServer takes the lock, so probing a new server does
         // not block access to the list.
         if (IsAvailable(jobServerStatus))
         {
            AddJobServer(jobServerStatus);
         }
      }

      #region IXmlMessageHandler Members

      public bool CanHandle(XmlMessage message)
      {
         if (message is GetJobServerStatusResponse)
         {
            return true;
         }

         return false;
      }

      public XmlMessage MessageReceived(XmlMessage message)
      {
         GetJobServerStatusResponse response = message as GetJobServerStatusResponse;
         if (response != null)
         {
            JobServerDetected(response.Status);
         }
         // A status response produces no reply message.
         return null;
      }

      public void MessageSent(XmlMessage message)
      {
      }
      #endregion


      private bool IsAvailable(JobServerStatus jobServerStatus)
      {
         bool result = false;

         if (jobServerStatus != null)
         {
            // Proxy retrieved should be configured for default polling of the job server
            IJobServer jobServer = proxyFactory.CreateProxy(jobServerStatus.MessageEndPoint);
            // A server counts as available only when a proxy is created and it returns non-null
            // application info. A null status counts as unavailable.
            ApplicationInfo info = jobServer != null ? jobServer.GetApplicationInfo() : null;
            result = info != null;
         }
         return result;
      }

      private List<JobServerStatus> GetObsoleteServers(List<JobServerStatus> allServers)
      {
         List<JobServerStatus> result = new List<JobServerStatus>();
         foreach (JobServerStatus joi in allServers)
         {
            if (!IsAvailable(joi))
            {
               result.Add(joi);
            }
         }

         return result;
      }
   }
}
