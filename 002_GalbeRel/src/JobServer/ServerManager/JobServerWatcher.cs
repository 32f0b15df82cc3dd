/*
 * Keeps an in-memory picture of registered job servers in step with a job server database by
 * polling each server on a background loop. Add and Remove only queue changes under listLock; each
 * Update pass, holding the database lock throughout, snapshots those queues, applies removals and
 * then additions to the database, polls every stored record through a proxy, marks servers whose
 * major version is below the master's as incompatible, rewrites changed IP addresses, and swaps in
 * the fresh list before raising StatesUpdated. Readers get copies that merge registered and queued
 * servers. Where both locks are held, the database lock is taken first.
 */
using System;
using System.Collections.Generic;
using System.Net;
using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Exceptions;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Threading;
using GalbeRel.JobServer.Proxies;
using GalbeRel.JobServer.ServerManager.Persistence;
using GalbeRel.JobServer.States;

namespace GalbeRel.JobServer.ServerManager
{
    /// <summary>
    /// Watches registered job servers to check their state.
    /// </summary>
    internal class JobServerWatcher : BackgroundLoop
    {
        /// <summary>
        /// Serves both as the record store and as the lock object that serializes database work in
        /// Update, SetJobServerEnabled and the initial load.
        /// </summary>
        private IJobServerDatabase jobServerDatabase;
        private IProxyFactory<IJobServer> proxyFactory;
        /// <summary>
        /// Its major version is the compatibility floor in Update, and its endpoint URI is appended
        /// to each server's master list.
        /// </summary>
        private IJobServer masterServer;

        /// <summary>
        /// Lock for all three lists; it is never replaced, unlike the list fields.
        /// </summary>
        private readonly object listLock = new object();

        /// <summary>
        /// The field is replaced wholesale at the end of each poll, so callers only ever get
        /// snapshot copies.
        /// </summary>
        private List<JobServerStatus> registeredJobServers;
        /// <summary>
        /// Servers accepted by Add but not yet written to the database; Update drains only the
        /// entries it copied at the start of its pass.
        /// </summary>
        private List<AddJobServerParameter> jobServersToBeAdded;
        /// <summary>
        /// Endpoints queued by Remove for deletion from the database on the next Update pass.
        /// </summary>
        private List<MessageEndPoint> jobServersToBeRemoved;

        private JobServerManagerConfiguration configuration;

        /// <summary>
        /// Event raised when job server states updated
        /// </summary>
        internal event StatesUpdatedHandler StatesUpdated;
        
        /// <summary>
        /// The base loop interval comes from the configuration, and the initial list holds each
        /// database record in the Unknown state.
        /// </summary>
        public JobServerWatcher(IJobServerDatabase jobServerDatabase, IProxyFactory<IJobServer> proxyFactory, IJobServer masterServer, JobServerManagerConfiguration configuration) : base(configuration.RegisteredServerCheckIntervalInSeconds)
        {
            this.jobServerDatabase = jobServerDatabase;
            this.proxyFactory = proxyFactory;
            this.masterServer = masterServer;
            
            this.registeredJobServers = GetInitialJobServerList(jobServerDatabase);

            this.jobServersToBeAdded = new List<AddJobServerParameter>();
            this.jobServersToBeRemoved = new List<MessageEndPoint>();

            this.configuration = configuration;
        }

        /// <summary>
        /// Each loop pass runs one full Update and reports true whatever that pass found.
        /// </summary>
        protected override bool Action()
        {
            Update();
            return true;
        }

        /// <summary>
        /// Enumerates registered and added job servers, excluding servers to be removed.
        /// </summary>
        /// <returns></returns>
        internal List<JobServerStatus> GetJobServerStates()
        {
            // The returned list is new, but its elements are the same status objects the watcher
            // holds, so changes such as IsEnabled show through.
            List<JobServerStatus> result = new List<JobServerStatus>();
            lock (listLock)
            {
                foreach (JobServerStatus js in registeredJobServers)
                {
                    // Update can swap in a list polled before a queued removal reached the
                    // database; filtering against the removal queue keeps such servers hidden
                    // until a later pass finishes.
                    if (!JobServerManagerUtilities.ListContainsJobServer(jobServersToBeRemoved, js.MessageEndPoint))
                    {
                        result.Add(js);
                    }
                }

                // Queued additions are listed too, so a server shows up in the Unknown state as
                // soon as Add accepts it.
                foreach (AddJobServerParameter toBeAdded in jobServersToBeAdded)
                {
                    JobServerStatus js = toBeAdded.Status;
                    if (!JobServerManagerUtilities.ListContainsJobServer(jobServersToBeRemoved, js.MessageEndPoint))
                    {
                        result.Add(js);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Adds the specified job server.
        /// </summary>
        /// <param name="jobServerEndPoint">The job server.</param>
        /// <param name="persist">if set to <c>true</c> [persist].</param>
        /// <returns>True, if host not already registered in the configuration with the same port.</returns>
        internal AddJobServerResult Add(MessageEndPoint jobServerEndPoint, bool persist)
        {
            lock (listLock)
            {
                // The search key is a clone with port zero, leaving the caller's endpoint and its
                // port untouched for the checks and the new entry below.
                MessageEndPoint endPoint = (MessageEndPoint) jobServerEndPoint.Clone();
                endPoint.Port = 0;
                List<JobServerStatus> jobServers = JobServerManagerUtilities.FindJobServers(registeredJobServers, endPoint, false);
                List<AddJobServerParameter> jobServersToAdd = FindJobServers(jobServersToBeAdded, endPoint, false);
                foreach (AddJobServerParameter jobServerParameter in jobServersToAdd)
                {
                    jobServers.Add(jobServerParameter.Status);
                }

                JobServerStatus alreadyRegisteredJobServerWithSameHost = null;
                foreach (JobServerStatus jobServer in jobServers)
                {
                    // Any match counts as a conflict unless several servers per machine are
                    // allowed and the ports differ: with that setting on, an existing 5000 blocks
                    // a new 5000 but not 5001; with it off, any match blocks.
                    if (!IsPortAllowed(jobServer.MessageEndPoint.Port, jobServerEndPoint.Port))
                    {
                        alreadyRegisteredJobServerWithSameHost = jobServer;
                        break;
                    }
                }

                bool success = alreadyRegisteredJobServerWithSameHost == null;
                if (!success)
                {
                    int port = alreadyRegisteredJobServerWithSameHost.MessageEndPoint.Port;
                    Logger.Warning("AddJobServer : Host " + jobServerEndPoint.Hostname + " already registered with port " + port);
                }
                else
                {
                    // On success the same variable holds the new Unknown-state entry, so the
                    // result carries either that entry or the conflicting one.
                    alreadyRegisteredJobServerWithSameHost = new JobServerStatus(jobServerEndPoint, ConnectionState.Unknown);
                    AddMasterServerUri(alreadyRegisteredJobServerWithSameHost.MasterServers);
                    lock (jobServersToBeAdded)
                    {
                        jobServersToBeAdded.Add(new AddJobServerParameter(alreadyRegisteredJobServerWithSameHost, persist));
                    }
                    WakeUp();
                }

                return new AddJobServerResult(success, alreadyRegisteredJobServerWithSameHost);
            }
        }

        /// <summary>
        /// Removes the specified jobserver from the in memory list and the database.
        /// </summary>
        /// <param name="jobServerEndPoint">The jobserver.</param>
        /// <returns>
        /// 	<c>True</c> if removed; otherwise <c>false</c>
        /// </returns>
        internal bool Remove(MessageEndPoint jobServerEndPoint)
        {
            lock (listLock)
            {
                bool removed = false;

                List<AddJobServerParameter> addedJobServers = FindJobServers(jobServersToBeAdded, jobServerEndPoint, false);
                foreach (AddJobServerParameter parameter in addedJobServers)
                {
                    jobServersToBeAdded.Remove(parameter);
                    removed = true;
                }

                List<JobServerStatus> jobServers = JobServerManagerUtilities.FindJobServers(registeredJobServers, jobServerEndPoint, false);
                foreach (JobServerStatus jobServer in jobServers)
                {
                    registeredJobServers.Remove(jobServer);
                    removed = true;
                }
    
                // Queued even when nothing matched in memory, so a record present only in the
                // database is still deleted on the next pass; the return value reflects only
                // in-memory matches.
                jobServersToBeRemoved.Add(jobServerEndPoint);
                WakeUp();
                return removed;
            }
        }

        /// <summary>
        /// Returns false when no matching server is found; otherwise it returns true, for a
        /// successful disable too.
        /// </summary>
        internal bool SetJobServerEnabled(MessageEndPoint jobServerEndPoint, bool enabled)
        {
            List<JobServerStatus> enabledRegistered = new List<JobServerStatus>();
            List<JobServerStatus> enabledAdding = new List<JobServerStatus>();
            lock (listLock)
            {
                // Flags are flipped directly on the shared status objects; GetStates hands back
                // the queued objects themselves, so queued entries are updated too.
                enabledRegistered = SetJobServersEnabled(registeredJobServers,
                                                         jobServerEndPoint, enabled);
                enabledAdding = SetJobServersEnabled(GetStates(jobServersToBeAdded), jobServerEndPoint, enabled);
                // Both lists hold only servers whose flag actually changed, so this branch is also
                // taken when matches exist but already have the requested state, and the warning
                // still says not found.
                if (enabledRegistered.Count == 0 && enabledAdding.Count == 0)
                {
                    Logger.Warning("Job server " + jobServerEndPoint.Hostname + " not found - cannot " +
                                   (enabled ? "enable" : "disable"));
                    return false;
                }
            }

            // Only registered servers are written back, since queued additions have no database
            // record yet; listLock is released first, so this thread never holds both locks at
            // once.
            if (enabledRegistered.Count != 0)
            {
                lock(jobServerDatabase)
                {
                    foreach (JobServerStatus jobServerStatus in enabledRegistered)
                    {
                        JobServerRecord record = JobServerManagerUtilities.FindDatabaseEntry(jobServerDatabase,
                                                                                             jobServerStatus.
                                                                                                 MessageEndPoint);
                        // A server without a matching database record keeps only its in-memory
                        // flag.
                        if (record != null)
                        {
                            jobServerDatabase.UpdateEnabled(record.MessageEndPoint, enabled);
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns just the servers whose flag changed; ones already in the requested state are
        /// logged and left out.
        /// </summary>
        private static List<JobServerStatus> SetJobServersEnabled(List<JobServerStatus> jobServers, MessageEndPoint jobServerEndPoint, bool enabled)
        {
            List<JobServerStatus> jobServersWithEndPoint = JobServerManagerUtilities.FindJobServers(jobServers, jobServerEndPoint, false);

            List<JobServerStatus> enabledServers = new List<JobServerStatus>();
            foreach (JobServerStatus jobServer in jobServersWithEndPoint)
            {
                if (jobServer.IsEnabled != enabled)
                {
                    enabledServers.Add(jobServer);
                    jobServer.IsEnabled = enabled;
                }
                else
                {
                    Logger.Warning("Job server " + jobServerEndPoint.Hostname + " already " + (enabled ? "enabled" : "disabled"));
                }
            }
            return enabledServers;
        }

        #region Private methods

        /// <summary>
        /// Each record starts as Unknown; a failing database read is logged and keeps whatever
        /// records were built before it, so construction does not fail on it.
        /// </summary>
        private static List<JobServerStatus> GetInitialJobServerList(IJobServerDatabase jobServerDatabase)
        {
            List<JobServerStatus> jobServerList = new List<JobServerStatus>();
            if (jobServerDatabase != null)
            //jobServerDatabase may be null in standalone or unit test versions
            {
                lock (jobServerDatabase)
                {
                    try
                    {
                        List<JobServerRecord> jobServerDbList = jobServerDatabase.GetJobServerList();
                        foreach (JobServerRecord record in jobServerDbList)
                        {
                            JobServerStatus jobServerStatus = new JobServerStatus(record.MessageEndPoint,
                                                                                  ConnectionState.Unknown);
                            jobServerList.Add(jobServerStatus);
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e.ToString());
                    }
                }
            }
            return jobServerList;
        }

        private List<JobServerStatus> Update()
        {
            // The database lock is held for the whole pass, network polls included, so database
            // writes in SetJobServerEnabled wait until the pass ends.
            lock (jobServerDatabase)
            {
                // Because this method blocks for a long time, the lists may be changed after the copies were made.
                AddJobServerParameter[] tobeAddedCopy = null;
                MessageEndPoint[] tobeRemovedCopy = null;
                lock (listLock)
                {
                    // Copies let Add and Remove keep queueing under listLock while the slow
                    // database and network work runs outside it.
                    tobeAddedCopy = new AddJobServerParameter[jobServersToBeAdded.Count];
                    jobServersToBeAdded.CopyTo(tobeAddedCopy);

                    tobeRemovedCopy = new MessageEndPoint[jobServersToBeRemoved.Count];
                    jobServersToBeRemoved.CopyTo(tobeRemovedCopy);
                }

                // Removals are applied before additions, so a server removed and then added again
                // within one interval is kept; Remove already drops a queued addition.
                foreach (MessageEndPoint tobeRemoved in tobeRemovedCopy)
                {
                    RemoveFromDatabase(tobeRemoved);
                }

                foreach (AddJobServerParameter tobeAdded in tobeAddedCopy)
                {
                    AddToDatabase(tobeAdded);
                }

                // Example: a master at 5.2 marks an Available server at 4.9 Incompatible, while
                // 5.0 and 6.1 pass; servers not Available are never marked.
                Version thisVersion = masterServer.GetApplicationInfo().Version;
                int majorVersion = thisVersion.Major;

                List<JobServerStatus> updatedRegisteredJobServers = new List<JobServerStatus>();
                List<JobServerRecord> jobServerList = jobServerDatabase.GetJobServerList();
                foreach (JobServerRecord record in jobServerList)
                {
                    try
                    {
                        JobServerStatus jobServerStatus = JobServerUtilities.GetJobServerStatus(proxyFactory, record);
                        if (jobServerStatus != null)
                        {
                            if ((jobServerStatus.ConnectionState == ConnectionState.Available) &&
                                (jobServerStatus.Version.Major < majorVersion))
                            {
                                Logger.Warning("Job server incompatible - is version " + jobServerStatus.Version );
                                // Incompatible servers are still listed below, but their endpoint
                                // is not rewritten and no master URI is added.
                                jobServerStatus.ConnectionState = ConnectionState.Incompatible;
                            }
                            else
                            {
                                IPAddress ipAddress = jobServerStatus.MessageEndPoint != null
                                                      ? jobServerStatus.MessageEndPoint.IPAddress
                                                      : null;
                                // When the server now reports a different IP than the stored
                                // record, the record is rewritten to the polled endpoint; a null
                                // IP leaves it unchanged.
                                if (ipAddress != null && !ipAddress.Equals(record.MessageEndPoint.IPAddress))
                                {
                                    Logger.Information("Updating job server database");
                                    jobServerDatabase.UpdateEndPoint(record.MessageEndPoint, jobServerStatus.MessageEndPoint);
                                }

                                AddMasterServerUri(jobServerStatus.MasterServers);
                            }

                            // A null status leaves the server out of this pass's list, though its
                            // database record stays.
                            updatedRegisteredJobServers.Add(jobServerStatus);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on one record is logged and only that server is left out of
                        // this pass.
                        Logger.Error(ex.ToString());
                    }
                }

                lock (listLock)
                {
                    // Swapping the reference discards in-memory edits made to the old list during
                    // the poll; GetJobServerStates covers that gap through the queues.
                    registeredJobServers = updatedRegisteredJobServers;

                    // Only the copied entries leave the queues, including additions AddToDatabase
                    // rejected; AddJobServerParameter has no Equals of its own, so exact instances
                    // are matched and anything queued during the poll waits for the next pass.
                    foreach (AddJobServerParameter addedjobserver in tobeAddedCopy)
                    {
                        jobServersToBeAdded.Remove(addedjobserver);
                    }

                    foreach (MessageEndPoint removedjobserver in tobeRemovedCopy)
                    {
                        jobServersToBeRemoved.Remove(removedjobserver);
                    }

                    // Handlers run while both locks are held and receive the live list rather than
                    // a copy.
                    if (StatesUpdated != null)
                    {
                        StatesUpdated(registeredJobServers);
                    }
                }
            }
            return registeredJobServers;
        }

        private bool AddMasterServerUri(List<string> masterServers)
        {
            // Returns false and leaves the list alone when there is no master or it has no URI; no
            // duplicate check is made before appending.
            Uri uri = masterServer != null ? masterServer.MessageEndPointUri : null;
            if (uri == null)
            {
                return false;
            }

            masterServers.Add(uri.ToString());
            return true;
        }

        /// <summary>
        /// Selects queued additions whose status endpoint Compare accepts; allowDNSLookup is passed
        /// through unchanged.
        /// </summary>
        private static List<AddJobServerParameter> FindJobServers(List<AddJobServerParameter> addJobServerParameters, MessageEndPoint jobServer, bool allowDNSLookup)
        {
            List<AddJobServerParameter> result = new List<AddJobServerParameter>();

            foreach (AddJobServerParameter js in addJobServerParameters)
            {
                if (JobServerManagerUtilities.Compare(js.Status.MessageEndPoint, jobServer, allowDNSLookup))
                {
                    result.Add(js);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the queued status objects themselves, so changes made through the result reach
        /// the queue.
        /// </summary>
        private static List<JobServerStatus> GetStates(List<AddJobServerParameter> addJobServerParameters)
        {
            List<JobServerStatus> states = new List<JobServerStatus>();
            foreach (AddJobServerParameter parameter in addJobServerParameters)
            {
                states.Add(parameter.Status);
            }
            return states;
        }

        private bool IsPortAllowed(int port1, int port2)
        {
            // True only when several servers per machine are allowed and the two ports differ;
            // equal ports are never allowed.
            return (configuration.AllowMultipleJobServersOnSameMachine && port1 != port2);
        }

        private bool AddToDatabase(AddJobServerParameter toBeAdded)
        {
            JobServerStatus status = toBeAdded.Status;
            // The server is polled before anything is stored, and the new record is built from
            // that polled status, not from the queued one.
            JobServerStatus jobServerStatus = JobServerUtilities.GetJobServerStatus(proxyFactory, new JobServerRecord(status));
            // Each rejection returns false; Update ignores the result and still removes the queued
            // entry afterwards.
            if (jobServerStatus == null)
            {
                return false;
            }

            if (jobServerStatus.ConnectionState == ConnectionState.UnresolvableHost)
            {
                Logger.Warning("Hostname " + status.MessageEndPoint.Hostname + " cannot be resolved - ignoring");
                return false;
            }

            if (jobServerStatus.MessageEndPoint == null)
            {
                Logger.Warning("Incomplete job server status - ignoring");
                return false;
            }

            if (jobServerStatus.IsDistributed)
            {
                Logger.Warning("Registered server is a JobSpooler - ignoring");
                return false;
            }

            MessageEndPoint messageEndPoint = (MessageEndPoint) jobServerStatus.MessageEndPoint.Clone();
            // With one server per machine the duplicate check uses port zero as the key; otherwise
            // the full polled endpoint is checked.
            if (!configuration.AllowMultipleJobServersOnSameMachine)
            {
                messageEndPoint.Port = 0;
            }
            JobServerRecord jobServer = JobServerManagerUtilities.FindDatabaseEntry(jobServerDatabase, messageEndPoint);

            if (jobServer != null)
            {
                Logger.Warning("Host " + status.MessageEndPoint.Hostname + " already registered");
                return false;
            }

            // The queued Persist flag is handed to the database along with the new record.
            return jobServerDatabase.Add(new JobServerRecord(jobServerStatus), toBeAdded.Persist);
        }

        private void RemoveFromDatabase(MessageEndPoint jobServer)
        {
            // A concrete port means one lookup and at most one deletion; port zero scans every
            // record and deletes each one Compare accepts with DNS lookup allowed.
            if (jobServer.Port != 0)
            {
                JobServerRecord jobServerRecord = JobServerManagerUtilities.FindDatabaseEntry(jobServerDatabase, jobServer);
                if (jobServerRecord != null)
                {
                    jobServerDatabase.Remove(jobServerRecord.MessageEndPoint);
                }
            }
            else
            {
                List<JobServerRecord> jobServerRecords = jobServerDatabase.GetJobServerList();
                foreach (JobServerRecord jobServerRecord in jobServerRecords)
                {
                    if (JobServerManagerUtilities.Compare(jobServerRecord.MessageEndPoint, jobServer, true))
                    {
                        jobServerDatabase.Remove(jobServerRecord.MessageEndPoint);
                    }
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Pairs a queued server status with the flag later passed to the database's Add.
    /// </summary>
    internal class AddJobServerParameter
    {
        private JobServerStatus status;
        private bool persist;

        internal AddJobServerParameter(JobServerStatus status, bool persist)
        {
            this.status = status;
            this.persist = persist;
        }

        internal JobServerStatus Status
        {
            get { return status; }
        }

        internal bool Persist
        {
            get { return persist; }
        }
    }
}
