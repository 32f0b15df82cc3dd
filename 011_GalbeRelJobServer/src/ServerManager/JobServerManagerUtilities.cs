using System.Collections.Generic;
using System.Linq;
using GalbeRel.JobServer.States;
using GalbeRel.AutomationCore.Net;
using GalbeRel.JobServer.ServerManager.Persistence;
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.JobServer.ServerManager
{
   /// <summary>
   /// Endpoint matching helpers shared by the pool and the server database.
   /// </summary>
   public static class JobServerManagerUtilities
   {
      /// <summary>
      /// Determines if the given job server is already in the list of registered job servers.
      /// </summary>
      /// <param name="jobServerStates">List of all Job Servers to look in.</param>
      /// <param name="jobServer">Job server that should be present in list of job servers.</param>
      /// <param name="allowDNSLookup">Specifies of a dns look up for the host name should be performed. May take longer to be processed.</param>
      /// <returns>
      /// List of Job Servers matching the specified query.
      /// </returns>
      public static List<JobServerStatus> FindJobServers(List<JobServerStatus> jobServerStates, MessageEndPoint jobServer, bool allowDNSLookup)
      {
         List<JobServerStatus> result = new List<JobServerStatus>();
         // Returns every match, so an empty list means the server is not known yet.
         foreach (JobServerStatus jsi in jobServerStates)
         {
            if (Compare(jsi.MessageEndPoint, jobServer, allowDNSLookup))
            {
               result.Add(jsi);
            }
         }
         return result;
      }

      /// <summary>
      ///   Determines if specified job server is a job server in the specified list. 
      /// </summary>
      internal static bool ListContainsJobServer(List<MessageEndPoint> jobServerList, MessageEndPoint newJobServer)
      {
         foreach (MessageEndPoint endPoint in jobServerList)
         {
            if (Compare(endPoint, newJobServer, true))
            {
               return true;
            }
         }
         return false;
      }

      /// <summary>
      ///   Finds the host from the job servers mdf
      /// </summary>
      internal static JobServerRecord FindDatabaseEntry(IJobServerDatabase jobServerDatabase, MessageEndPoint jobServer)
      {
         // Two passes: the first without DNS, so an exact hostname match never waits on a lookup.
         List<JobServerRecord> jobServerList = jobServerDatabase.GetJobServerList();

         // First search server list for identical host name an port
         foreach (JobServerRecord record in jobServerList)
         {
            if (Compare(record.MessageEndPoint, jobServer, false))
            {
               return record;
            }
         }
         // Search again, now spending time on dns lookups for host name
         foreach (JobServerRecord record in jobServerList)
         {
            if (Compare(record.MessageEndPoint, jobServer, true))
            {
               return record;
            }
         }

         // Null means no record matches even after DNS lookups.
         return null;
      }

      /// <summary>
      /// Determines if two endpoints are referring to the same host and port
      /// </summary>
      /// <param name="endPoint1">Endpoint to compare</param>
      /// <param name="endPoint2">Endpoint to compare</param>
      /// <param name="allowDNSLookup">Specifies of a dns look up for the host name should be performed. May take longer to be processed.</param>
      public static bool Compare(MessageEndPoint endPoint1, MessageEndPoint endPoint2, bool allowDNSLookup)
      {
         // If both specify non-zero ports - make sure they are the same
         if (endPoint1.Port != 0 && endPoint2.Port != 0 && endPoint1.Port != endPoint2.Port)
         {
            return false;
         }

         // compare hostnames - optionally using dns for looking up the hostname
         return NetUtilities.IsHostIdentical(endPoint1.Hostname, endPoint2.Hostname, allowDNSLookup);
      }
   }
}
