/*
 * Matches job server end points by port and host name. Ports conflict only when both are nonzero
 * and differ. Host comparison is delegated to NetUtilities.IsHostIdentical, with DNS lookup
 * optional.
 */
using System.Collections.Generic;
using GalbeRel.AutomationCore.Net;
using GalbeRel.JobServer.ServerManager.Persistence;
using GalbeRel.JobServer.States;

namespace GalbeRel.JobServer.ServerManager {
	public static class JobServerManagerUtilities {
		/// <summary>
		/// Returns every matching status, or an empty list when none match.
		/// </summary>
		public static List<JobServerStatus> FindJobServers(List<JobServerStatus> jobServerStates, MessageEndPoint jobServer, bool allowDNSLookup) {
			List<JobServerStatus> results = new List<JobServerStatus>();
			foreach (JobServerStatus jobServerState in jobServerStates) {
				if (Compare(jobServerState.MessageEndPoint, jobServer, allowDNSLookup)) {
					results.Add(jobServerState);
				}
			}
			return results;
		}

		/// <summary>
		/// Always allows DNS lookup, so this can be slow for unresolvable hosts.
		/// </summary>
		internal static bool ListContainsJobServer(List<MessageEndPoint> jobServerList, MessageEndPoint newJobServer) {
			foreach (MessageEndPoint jobServerInList in jobServerList) {
				if (Compare(jobServerInList, newJobServer, true)) {
					return true;
				}
			}

			// not in list
			return false;
		}

		internal static JobServerRecord FindDatabaseEntry(IJobServerDatabase jobServerDatabase, MessageEndPoint jobServer) {
			List<JobServerRecord> knownJobServers = jobServerDatabase.GetJobServerList();
			
			// search without DNS lookup to prevent expensive DNS lookups - avoid timeout
			foreach (JobServerRecord knownEntry in knownJobServers) {
				if (Compare(knownEntry.MessageEndPoint, jobServer, false)) {
					return knownEntry;
				}
			}

			// no match in the cheap search - try again with the DNS lookup
			foreach (JobServerRecord knownEntry in knownJobServers) {
				if (Compare(knownEntry.MessageEndPoint, jobServer, true)) {
					return knownEntry;
				}
			}

			// job server not managed (yet)
			return null;
		}

		/// <summary>
		/// For example, "host:0" and "host:8080" match on host alone, while ports 8080 and 9090
		/// never match and skip the host check.
		/// </summary>
		public static bool Compare(MessageEndPoint endPoint1, MessageEndPoint endPoint2, bool allowDNSLookup) {
			if (endPoint1.Port != 0 && endPoint2.Port != 0 && endPoint1.Port != endPoint2.Port) {	// no match possible at all
				return false;
			}

			return NetUtilities.IsHostIdentical(endPoint1.Hostname, endPoint2.Hostname, allowDNSLookup);
		}
	}
}
