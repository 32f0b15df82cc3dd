/*
 * Keeps an in-memory list of registered job servers in step with a job server database by polling
 * each stored server on a background loop. Add and Remove only change the in-memory lists and
 * queue requests under registeredJobServersLock, then call WakeUp. Update later applies queued
 * removals and then queued additions to the database, queries every stored record through the
 * proxy factory, marks older versions as incompatible, swaps in the new list and raises
 * StatesUpdated. GetJobServerStates merges the registered list with pending additions and hides
 * anything queued for removal. Where Update holds both locks, it takes the database lock first.
 */
using System.Collections.Generic;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Threading;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.JobServer.ServerManager.Persistence;
using GalbeRel.JobServer.States;
using GalbeRel.JobServer.Proxies;
using System;
using System.Net;

namespace GalbeRel.JobServer.ServerManager
{
	internal class JobServerWatcher : BackgroundLoop
	{
		IJobServerDatabase jobServerDatabase;
		IProxyFactory<IJobServer> proxyFactory;
		IJobServer masterServer;
		/// <summary>
		/// Guards the registered list and the two pending queues. Update swaps in a new list, but
		/// this lock object is never replaced.
		/// </summary>
		readonly object registeredJobServersLock = new object();
		/// <summary>
		/// Replaced as a whole by each Update pass, so in-memory removals done by Remove last only
		/// until the next swap.
		/// </summary>
		List<JobServerStatus> registeredJobServers;
		/// <summary>
		/// Pending additions, taken out only by Update after it has tried to write them to the
		/// database.
		/// </summary>
		List<AddJobServerParameter> jobServersToBeAdded;
		/// <summary>
		/// End points queued for database removal; a port of 0 stands for every server on that host
		/// (see RemoveFromDatabase).
		/// </summary>
		List<MessageEndPoint> jobServersToBeRemoved;
		JobServerManagerConfiguration configuration;
		
		internal event StatesUpdatedHandler StatesUpdated;

		/// <summary>
		/// The base loop is given the check interval; the starting list is read from the database
		/// with every state Unknown until the first Update.
		/// </summary>
		public JobServerWatcher(IJobServerDatabase jobServerDatabase, IProxyFactory<IJobServer> proxyFactory, IJobServer masterServer, JobServerManagerConfiguration configuration)
				: base(configuration.RegisteredServerCheckIntervalInSeconds)
		{
			this.jobServerDatabase = jobServerDatabase;
			this.proxyFactory = proxyFactory;
			this.masterServer = masterServer;
			this.registeredJobServers = GetInitialJobServerList(jobServerDatabase);
			this.jobServersToBeAdded = new List<AddJobServerParameter>();
			this.jobServersToBeRemoved = new List<MessageEndPoint>();
			this.configuration = configuration;
		}
		
		protected override bool Action()
		{
			Update();
			return true;
		}
		
		/// <summary>
		/// Builds a new list, but the status objects are the ones the watcher holds, so later
		/// in-place changes such as SetJobServerEnabled show through.
		/// </summary>
		internal List<JobServerStatus> GetJobServerStates()
		{
			List<JobServerStatus> jobServerStates = new List<JobServerStatus>();
			lock (registeredJobServersLock)
			{
				foreach (JobServerStatus registeredJobServer in registeredJobServers)
				{
					if (!JobServerManagerUtilities.ListContainsJobServer(jobServersToBeRemoved, registeredJobServer.MessageEndPoint))
						jobServerStates.Add(registeredJobServer);
				}
				foreach (AddJobServerParameter addJobServerParameter in jobServersToBeAdded)
				{
					JobServerStatus toBeAdded = addJobServerParameter.Status;
					if (!JobServerManagerUtilities.ListContainsJobServer(jobServersToBeRemoved, toBeAdded.MessageEndPoint))
						jobServerStates.Add(toBeAdded);
				}
			}
			return jobServerStates;
		}
		
		/// <summary>
		/// Zeroing the port on a clone lets the lookup match entries on the same host whatever
		/// their port, across both registered and pending servers. The request is refused when any
		/// match fails IsPortAllowed. The result carries the blocking status on refusal, or the new
		/// pending status on success.
		/// </summary>
		internal AddJobServerResult Add(MessageEndPoint jobServerEndPoint, bool persist)
		{
			AddJobServerResult result;
			lock (registeredJobServersLock)
			{
				MessageEndPoint hostnameEndPoint = jobServerEndPoint.Clone() as MessageEndPoint;
				hostnameEndPoint.Port = 0;
				List<JobServerStatus> existingJobServers = JobServerManagerUtilities.FindJobServers(registeredJobServers, hostnameEndPoint, false);
				List<AddJobServerParameter> addJobServerParameters = FindJobServers(jobServersToBeAdded, hostnameEndPoint, false);
				foreach (AddJobServerParameter addJobServerParameter in addJobServerParameters)
				{
					existingJobServers.Add(addJobServerParameter.Status);
				}
				JobServerStatus existingJobServer = null;
				foreach (JobServerStatus jobServerStatus in existingJobServers)
				{
					if (!IsPortAllowed(jobServerStatus.MessageEndPoint.Port, jobServerEndPoint.Port))
					{
						existingJobServer = jobServerStatus;
						break;
					}
				}
				bool couldAdd = existingJobServer == null;
				if (!couldAdd)
				{
					int port = existingJobServer.MessageEndPoint.Port;
					Logger.Warning("AddJobServer : Host " + jobServerEndPoint.Hostname + " already registered with port " + port);
				}
				else
				{
					// The new entry starts as Unknown and carries this master's URI; it is only
					// queued here, and the database write happens in AddToDatabase during the next
					// Update.
					existingJobServer = new JobServerStatus(jobServerEndPoint, ConnectionState.Unknown);
					AddMasterServerUri(existingJobServer.MasterServers);
					lock (jobServersToBeAdded)
						jobServersToBeAdded.Add(new AddJobServerParameter(existingJobServer, persist));
					WakeUp();
				}
				result = new AddJobServerResult(couldAdd, existingJobServer);
			}
			return result;
		}
		
		/// <summary>
		/// Matching pending additions and registered entries are dropped at once, so callers stop
		/// seeing them before the database changes. Returns true only if something in memory
		/// matched.
		/// </summary>
		internal bool Remove(MessageEndPoint jobServerEndPoint)
		{
			bool removed;
			lock (registeredJobServersLock)
			{
				removed = false;
				List<AddJobServerParameter> addJobServerParameters = FindJobServers(jobServersToBeAdded, jobServerEndPoint, false);
				foreach (AddJobServerParameter addJobServerParameter in addJobServerParameters)
				{
					jobServersToBeAdded.Remove(addJobServerParameter);
					removed = true;
				}
				List<JobServerStatus> existingJobServers = JobServerManagerUtilities.FindJobServers(registeredJobServers, jobServerEndPoint, false);
				foreach (JobServerStatus registeredJobServer in existingJobServers)
				{
					registeredJobServers.Remove(registeredJobServer);
					removed = true;
				}
				// Queued even when nothing matched in memory, so a stored record that was never
				// loaded is still removed by Update.
				jobServersToBeRemoved.Add(jobServerEndPoint);
				WakeUp();
			}
			return removed;
		}
		
		/// <summary>
		/// Flips IsEnabled in place on matching registered and pending statuses, then writes the
		/// flag to the database only for registered ones. A server that already has the requested
		/// value counts as unmodified, so if every match is already in that state the method logs
		/// not-found and returns false.
		/// </summary>
		internal bool SetJobServerEnabled(MessageEndPoint jobServerEndPoint, bool enabled)
		{
			List<JobServerStatus> modifiedJobServers = new List<JobServerStatus>();
			List<JobServerStatus> modifiedToBeAddedJobServers = new List<JobServerStatus>();
			 
			lock (registeredJobServersLock)
			{
				modifiedJobServers = SetJobServersEnabled(registeredJobServers, jobServerEndPoint, enabled);
				// GetStates returns the queued status objects themselves, so changing them changes
				// the pending entries.
				modifiedToBeAddedJobServers = SetJobServersEnabled(GetStates(jobServersToBeAdded), jobServerEndPoint, enabled);
				if (modifiedJobServers.Count == 0 && modifiedToBeAddedJobServers.Count == 0)
				{
					Logger.Warning("Job server " + jobServerEndPoint.Hostname + " not found - cannot " + (enabled ? "enable" : "disable"));
					return false;
				}
			}
			if (modifiedJobServers.Count != 0)
			{
				// Taken only after the list lock is released, and only for registered entries; a
				// status with no database record is skipped.
				lock (jobServerDatabase)
				{
					foreach (JobServerStatus modifiedJobServer in modifiedJobServers)
					{
						JobServerRecord foundModifiedJobServer = JobServerManagerUtilities.FindDatabaseEntry(jobServerDatabase, modifiedJobServer.MessageEndPoint);
						if (foundModifiedJobServer != null)
						{
							jobServerDatabase.UpdateEnabled(foundModifiedJobServer.MessageEndPoint, enabled);
						}
					}
				}
			}
			return true;
		}
		
		/// <summary>
		/// Returns only the statuses whose flag actually changed; ones already at the requested
		/// value are logged and left out.
		/// </summary>
		private static List<JobServerStatus> SetJobServersEnabled(List<JobServerStatus> jobServers, MessageEndPoint jobServerEndPoint, bool enabled)
		{
			List<JobServerStatus> existingJobServers = JobServerManagerUtilities.FindJobServers(jobServers, jobServerEndPoint, false);
			List<JobServerStatus> modified = new List<JobServerStatus>();
			foreach (JobServerStatus existingJobServer in existingJobServers)
			{
				if (existingJobServer.IsEnabled != enabled)
				{
					modified.Add(existingJobServer);
					existingJobServer.IsEnabled = enabled;
				}
				else
					Logger.Warning("Job server " + jobServerEndPoint.Hostname + " already " + (enabled ? "enabled" : "disabled"));
			}	
			return modified;
		}
		
		/// <summary>
		/// A null database gives an empty list. If reading throws, the error is logged and the
		/// statuses collected before the failure are returned.
		/// </summary>
		private static List<JobServerStatus> GetInitialJobServerList(IJobServerDatabase jobServerDatabase)
		{
			List<JobServerStatus> jobServerStates = new List<JobServerStatus>();
			if (jobServerDatabase != null)
			{
				lock (jobServerDatabase)
				{
					try
					{
						List<JobServerRecord> jobServerList = jobServerDatabase.GetJobServerList();
						foreach (JobServerRecord jobServerRecord in jobServerList)
						{
							JobServerStatus jobServerStatus = new JobServerStatus(jobServerRecord.MessageEndPoint, ConnectionState.Unknown);
							jobServerStates.Add(jobServerStatus);
						}
					}
					catch (Exception e)
					{
						Logger.Error(e.ToString());
					}
				}
			}
			return jobServerStates;
		}
		
		/// <summary>
		/// Updates the states of registered job servers.
		/// Also, removes states of job servers which are no longer registered with the job server watcher.
		/// </summary>
		/// <returns>states of all registered job servers.</returns>
		private List<JobServerStatus> Update()
		{
			AddJobServerParameter[] jobServersToAdd;
			MessageEndPoint[] jobServerEndPointsToRemove;
			// The database lock covers the whole pass, including the remote calls. The list lock
			// is held only briefly, to copy the queues, so Add and Remove are not blocked
			// meanwhile.
			lock (jobServerDatabase)
			{
				lock (registeredJobServersLock)
				{
					jobServersToAdd = new AddJobServerParameter[jobServersToBeAdded.Count];
					jobServersToBeAdded.CopyTo(jobServersToAdd);
					jobServerEndPointsToRemove = new MessageEndPoint[jobServersToBeRemoved.Count];
					jobServersToBeRemoved.CopyTo(jobServerEndPointsToRemove);
				}
				// Removals run before additions, so a host that was removed and then added again
				// in the same batch ends up registered.
				foreach (MessageEndPoint jobServerToRemove in jobServerEndPointsToRemove)
				{
					RemoveFromDatabase(jobServerToRemove);
				}
				foreach (AddJobServerParameter jobServerToAdd in jobServersToAdd)
				{
					AddToDatabase(jobServerToAdd);
				}
				// Example with this server at 3.2: an Available server at 2.9 fails on major and
				// one at 3.1 fails on minor, so both are marked Incompatible; 3.5 and 4.0 stay
				// Available. Servers in other states are not version-checked.
				Version thisServerVersion = masterServer.GetApplicationInfo().Version;
				int thisServerVersionMajor = thisServerVersion.Major;
				int thisServerVersionMinor = thisServerVersion.Minor;
				List<JobServerStatus> updatedRegisteredJobServers = new List<JobServerStatus>();
				List<JobServerRecord> jobServerList = jobServerDatabase.GetJobServerList();
				foreach (JobServerRecord jobServerRecord in jobServerList)
				{
					try
					{
						// A null status drops the record from this pass's list. An exception is
						// logged and the record is likewise left out, while the loop goes on with
						// the next record.
						JobServerStatus jobServerStatus = JobServerUtilities.GetJobServerStatus(proxyFactory, jobServerRecord);
						if (jobServerStatus != null)
						{
							if ((jobServerStatus.ConnectionState == ConnectionState.Available) && (jobServerStatus.Version.Major < thisServerVersionMajor))
							{
								Logger.Warning("Job server incompatible - is version " + jobServerStatus.Version);
								jobServerStatus.ConnectionState = ConnectionState.Incompatible;
							}
							else if ((jobServerStatus.ConnectionState == ConnectionState.Available) && (jobServerStatus.Version.Major == thisServerVersionMajor) && (jobServerStatus.Version.Minor < thisServerVersionMinor))
							{
								Logger.Warning("Job server incompatible - is version " + jobServerStatus.Version);
								Logger.Warning("Job server incompatible for minor version - is version " + jobServerStatus.Version.Minor);
								jobServerStatus.ConnectionState = ConnectionState.Incompatible;
							}
							else
							{
								// If the server reports an IP address that differs from the stored
								// one, the stored end point is updated to the reported end point.
								MessageEndPoint retrieveMessageEndPoint = jobServerStatus.MessageEndPoint;
								IPAddress retrieveIp = retrieveMessageEndPoint != null ? retrieveMessageEndPoint.IPAddress : null;
								if (retrieveIp != null)
								{
									if (!retrieveIp.Equals(jobServerRecord.MessageEndPoint.IPAddress))
									{
										Logger.Information("Updating job server database");
										jobServerDatabase.UpdateEndPoint(jobServerRecord.MessageEndPoint, jobServerStatus.MessageEndPoint);
									}
								}
								AddMasterServerUri(jobServerStatus.MasterServers);
							}
							updatedRegisteredJobServers.Add(jobServerStatus);
						}
					}
					catch (Exception e)
					{
						Logger.Error(e.ToString());
					}
				}
				// Only the items copied at the start are taken off the queues, so requests that
				// arrive during the pass wait for the next one. Removals queued meanwhile stay
				// hidden by GetJobServerStates even though the fresh list may still hold them.
				lock (registeredJobServersLock)
				{
					registeredJobServers = updatedRegisteredJobServers;
					foreach (AddJobServerParameter jobServerToAdd in jobServersToAdd)
					{
						jobServersToBeAdded.Remove(jobServerToAdd);
					}
					foreach (MessageEndPoint jobServerToRemove in jobServerEndPointsToRemove)
					{
						jobServersToBeRemoved.Remove(jobServerToRemove);
					}
					// Handlers run while both locks are held and receive the live list.
					if (StatesUpdated != null)
						StatesUpdated(registeredJobServers);
				}
			}
			return registeredJobServers;
		}
		
		/// <summary>
		/// Returns false and leaves the list unchanged when there is no master server or it has no
		/// URI.
		/// </summary>
		private bool AddMasterServerUri(List<string> masterServers)
		{
			Uri masterServerUri = this.masterServer != null ? this.masterServer.MessageEndPointUri : null;
			if (masterServerUri == null)
				return false;
			masterServers.Add(masterServerUri.ToString());
			return true;
		}

		/// <summary>
		/// Counterpart of JobServerManagerUtilities.FindJobServers for pending entries, comparing
		/// each queued status's end point.
		/// </summary>
		private static List<AddJobServerParameter> FindJobServers(List<AddJobServerParameter> addJobServerParameters, MessageEndPoint jobServer, bool allowDNSLookup)
		{
			List<AddJobServerParameter> matchingJobServers = new List<AddJobServerParameter>();
			foreach (AddJobServerParameter addJobServerParameter in addJobServerParameters)
			{
				if (JobServerManagerUtilities.Compare(addJobServerParameter.Status.MessageEndPoint, jobServer, allowDNSLookup))
					matchingJobServers.Add(addJobServerParameter);
			}
			return matchingJobServers;
		}
		
		private static List<JobServerStatus> GetStates(List<AddJobServerParameter> addJobServerParameters)
		{
			List<JobServerStatus> states = new List<JobServerStatus>();
			foreach (AddJobServerParameter addJobServerParameter in addJobServerParameters)
			{
				states.Add(addJobServerParameter.Status);
			}
			return states;
		}
		
		/// <summary>
		/// With multiple servers per machine disallowed this is always false, so any server on the
		/// host blocks a new one. When multiple servers are allowed, an existing server on 8080
		/// blocks a new one on 8080 but not one on 8081.
		/// </summary>
		private bool IsPortAllowed(int port1, int port2)
		{
			return configuration.AllowMultipleJobServersOnSameMachine && port1 != port2;
		}

		/// <summary>
		/// The server is queried first; null status, unresolvable host, missing end point or a
		/// distributed server each reject the entry. The record is built from the retrieved status,
		/// so its end point and enabled flag come from the server, not from the request.
		/// </summary>
		private bool AddToDatabase(AddJobServerParameter toBeAdded)
		{
			JobServerStatus jobServerStatus = toBeAdded.Status;
			JobServerStatus retrievedJobServerStatus = JobServerUtilities.GetJobServerStatus(proxyFactory, new JobServerRecord(jobServerStatus));
			if (retrievedJobServerStatus == null)
			{
				return false;
			}
			else if (retrievedJobServerStatus.ConnectionState == ConnectionState.UnresolvableHost)
			{
				Logger.Warning("Hostname " + jobServerStatus.MessageEndPoint.Hostname + " cannot be resolved - ignoring");
				return false;
			}
			else if (retrievedJobServerStatus.MessageEndPoint == null)
			{
				Logger.Warning("Incomplete job server status - ignoring");
				return false;
			}
			else if (retrievedJobServerStatus.IsDistributed)
			{
				Logger.Warning("Registered server is a JobSpooler - ignoring");
				return false;
			}
			else
			{
				MessageEndPoint addMessageEndPoint = retrievedJobServerStatus.MessageEndPoint.Clone() as MessageEndPoint;
				// When only one server per machine is allowed, the duplicate check uses port 0 so
				// that any stored server on the host counts as already registered.
				if (!configuration.AllowMultipleJobServersOnSameMachine)
					addMessageEndPoint.Port = 0;
				JobServerRecord databaseRecord = JobServerManagerUtilities.FindDatabaseEntry(jobServerDatabase, addMessageEndPoint);
				if (databaseRecord != null)
				{
					Logger.Warning("Host " + jobServerStatus.MessageEndPoint.Hostname + " already registered");
					return false;
				}
				else
				{
					return jobServerDatabase.Add(new JobServerRecord(retrievedJobServerStatus), toBeAdded.Persist);
				}
			}
		}
		
		/// <summary>
		/// A nonzero port removes the one matching record. Port 0 removes every record whose host
		/// matches, with DNS lookup allowed in the comparison.
		/// </summary>
		private void RemoveFromDatabase(MessageEndPoint jobServer)
		{
			if (jobServer.Port != 0)
			{ // the end point is identified
				JobServerRecord recordToRemove = JobServerManagerUtilities.FindDatabaseEntry(jobServerDatabase, jobServer);
				if (recordToRemove != null)
				{
					jobServerDatabase.Remove(recordToRemove.MessageEndPoint);
				}
			}
			else
			{ // the end point is just a hostname - remove all of those with that host name
				List<JobServerRecord> jobServerList = jobServerDatabase.GetJobServerList();
				foreach (JobServerRecord jobServerRecord in jobServerList)
				{
					if (JobServerManagerUtilities.Compare(jobServerRecord.MessageEndPoint, jobServer, true))
					{
						jobServerDatabase.Remove(jobServerRecord.MessageEndPoint);
					}
				}
			}
		}
	}
}
