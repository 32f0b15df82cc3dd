/*
 * Keeps a list of job server records in an ADO.NET typed data set. Rows live either in the data
 * set's JobServer table, which is loaded from and saved to a versioned file, or in a separate
 * in-memory table that never joins the data set and so is never saved. JobServerDatabase finds or
 * copies the versioned file, loads it, and then wraps the loaded table in a JobServerTable. Each
 * public call locks the database and delegates to the table, and each changing call saves the
 * whole data set only when the table reports a change. Rows are found by IP address string and
 * port, and an enabled server is stored as a null Enabled value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Persistence;
using GalbeRel.JobServer.ServerManager.Persistence;


namespace GalbeRel.JobServer.ServerManager.Persistence
{
    /// <summary>
    /// Joins the persisted table and an in-memory table into one list; it does not lock its own
    /// changing methods, which depend on JobServerDatabase holding its lock.
    /// </summary>
    internal class JobServerTable
    {
        private JobServerList_15_50.JobServerDataTable persistentTable;
        /// <summary>
        /// Created empty here and never added to a data set, so its rows last only as long as this
        /// object.
        /// </summary>
        private JobServerList_15_50.JobServerDataTable volatileTable;
        
        internal JobServerTable(JobServerList_15_50.JobServerDataTable persistentTable)
        {
            this.persistentTable = persistentTable;
            this.volatileTable = new JobServerList_15_50.JobServerDataTable();
        }

        /// <summary>
        /// Counts rows in both tables; it is used only in log messages.
        /// </summary>
        private int NumberServers
        {
            get
            {
                return this.persistentTable.Rows.Count + this.volatileTable.Rows.Count;
            }
        }

        /// <summary>
        /// Each table is searched on its own, so nothing here stops the same endpoint being added
        /// to both tables. Any exception while filling or adding the row is logged, and the method
        /// returns false.
        /// </summary>
        internal bool Add(JobServerRecord jobServerRecord, bool persist)
        {
            MessageEndPoint jobServerEndPoint = jobServerRecord.MessageEndPoint;
            try
            {
                JobServerList_15_50.JobServerDataTable table = (persist) ? persistentTable : volatileTable;
                JobServerList_15_50.JobServerRow row = table.NewJobServerRow();
                FillRow(row, jobServerRecord);
                table.Rows.Add(row);

                Logger.Information("Job Server '" + jobServerEndPoint.Hostname + "' added. Total number of job servers: " + NumberServers);
                return true;
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }

            return false;
        }

        /// <summary>
        /// Reports false both when no row matches and when removal throws, so callers cannot tell
        /// the two apart.
        /// </summary>
        internal bool Remove(MessageEndPoint endPoint)
        {
            try
            {
                JobServerList_15_50.JobServerRow row = FindRow(endPoint);
                if (row != null)
                {
                    // Removing through the row's own Table works whichever of the two tables
                    // FindRow returned it from.
                    row.Table.Rows.Remove(row);

                    Logger.Information("Job Server '" + endPoint.Hostname + "' removed. Total number of job servers: " + NumberServers);
                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }

            return false;
        }

        /// <summary>
        /// Persisted rows come before in-memory rows. A row that fails conversion is skipped, and
        /// an exception part way through returns the records gathered so far.
        /// </summary>
        internal List<JobServerRecord> GetJobServerList()
        {
            List<JobServerRecord> list = new List<JobServerRecord>();
            lock (this)
            {
                try
                {
                    foreach (JobServerList_15_50.JobServerRow row in persistentTable.Rows)
                    {
                        JobServerRecord record = RowToRecord(row);
                        if (record != null)
                        {
                            list.Add(record);
                        }
                    }

                    foreach (JobServerList_15_50.JobServerRow row in volatileTable.Rows)
                    {
                        JobServerRecord record = RowToRecord(row);
                        if (record != null)
                        {
                            list.Add(record);
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                }
            }

            return list;
        }

        /// <summary>
        /// Rewrites all four endpoint fields in place and returns true even when the new endpoint
        /// equals the old one. The row stays in its table, so a persisted server stays persisted.
        /// </summary>
        internal bool UpdateEndPoint(MessageEndPoint oldEndPoint, MessageEndPoint newEndPoint)
        {
            try
            {
                JobServerList_15_50.JobServerRow row = FindRow(oldEndPoint);
                if (row != null)
                {
                    Logger.Information("Updating job server end point " + oldEndPoint.Hostname);
                    WriteEndPoint(row, newEndPoint);
                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }

            return false;
        }

        /// <summary>
        /// Returns true only when the state really changes. For example, a row with a null Enabled
        /// value reads as enabled, so UpdateEnabled(true) returns false and nothing is saved.
        /// </summary>
        internal bool UpdateEnabled(MessageEndPoint endPoint, bool enabled)
        {
            try
            {
                JobServerList_15_50.JobServerRow row = FindRow(endPoint);
                if (row != null)
                {
                    bool previousEnabled = ReadEnabled(row);
                    if (previousEnabled != enabled)
                    {
                        Logger.Information((enabled ? "Enabling" : "Disabling") + " job server " + endPoint.Hostname);
                        WriteEnabled(row, enabled);
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }

            return false;
        }

        /// <summary>
        /// Searches the persisted table first, so if both tables hold the same IP address and port,
        /// the persisted row is the one updated or removed.
        /// </summary>
        private JobServerList_15_50.JobServerRow FindRow(MessageEndPoint endPoint)
        {
            JobServerList_15_50.JobServerRow row = persistentTable.FindByIPAddressPort(endPoint.IPAddressString, endPoint.Port);
            if (row != null) return row;

            return volatileTable.FindByIPAddressPort(endPoint.IPAddressString, endPoint.Port);
        }

        /// <summary>
        /// IsEnabledNull is checked first because a typed row throws when a null column is read
        /// through its property; a null value counts as enabled.
        /// </summary>
        private static bool ReadEnabled(JobServerList_15_50.JobServerRow row)
        {
            return row.IsEnabledNull() || row.Enabled;
        }

        /// <summary>
        /// Enabled is stored as null, so only disabled servers hold a value in the Enabled column.
        /// </summary>
        private static void WriteEnabled(JobServerList_15_50.JobServerRow row, bool enabled)
        {
            if (enabled)
            {
                row.SetEnabledNull();
            }
            else
            {
                row.Enabled = false;
            }
        }

        private static void WriteEndPoint(JobServerList_15_50.JobServerRow row, MessageEndPoint endPoint)
        {
            row.Protocol = endPoint.Protocol;
            row.Hostname = endPoint.Hostname;
            row.IPAddress = endPoint.IPAddressString;
            row.Port = endPoint.Port;
        }

        /// <summary>
        /// Used only for new rows; the endpoint and enabled state go through the same writers that
        /// the update methods use.
        /// </summary>
        private static void FillRow(JobServerList_15_50.JobServerRow row, JobServerRecord jobServerRecord)
        {
            WriteEndPoint(row, jobServerRecord.MessageEndPoint);
            WriteEnabled(row, jobServerRecord.IsEnabled);
        }

        /// <summary>
        /// Returns null on any read failure, such as a null column, and the caller then leaves that
        /// row out of the list.
        /// </summary>
        private static JobServerRecord RowToRecord(JobServerList_15_50.JobServerRow row)
        {
            try
            {
                MessageEndPoint endPoint = new MessageEndPoint();
                endPoint.Protocol = row.Protocol;
                endPoint.Hostname = row.Hostname;
                endPoint.IPAddressString = row.IPAddress;
                endPoint.Port = row.Port;

                bool enabled = ReadEnabled(row);

                return new JobServerRecord(endPoint, enabled);
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return null;
            }
        }
    }
}

namespace GalbeRel.JobServer.ServerManager.Persistence
{
    /// <summary>
    /// Public front for the table. The lock on this instance orders calls and keeps each change
    /// together with its save.
    /// </summary>
    public class JobServerDatabase : IJobServerDatabase
    {
        public static readonly string FILE_BASENAME = "JobServerList";

        private JobServerList_15_50 jobServerDataSet;
        private IDataSetStorage storage;
        /// <summary>
        /// Holds the same JobServer table object as jobServerDataSet, so changes to persisted rows
        /// are in the data set that Save writes.
        /// </summary>
        private JobServerTable serverTable;

        private JobServerDatabase(JobServerList_15_50 jobServerDataSet, FileInfo storageFile)
        {
            this.jobServerDataSet = jobServerDataSet;

            storage = new DataSetFileStorage(storageFile);
            // Loading happens before serverTable is built, so the table starts with the rows read
            // from the file.
            storage.Load(jobServerDataSet);

            serverTable = new JobServerTable(jobServerDataSet.JobServer);
        }

        /// <summary>
        /// Returns the file for the current version. If that file is missing, it looks for the
        /// latest earlier version and copies it to the current name, so the next load upgrades it;
        /// if no earlier file exists, it returns the missing current file.
        /// </summary>
        private static VersionedFile GetDatabaseFile(DirectoryInfo metadataDir, Version currentVersion)
        {
            VersionedFile databaseFile = VersionedFile.CreateInstance(metadataDir, FILE_BASENAME, currentVersion);
            if (databaseFile.Exists) return databaseFile;

            VersionedFile earlierMetadataFile = VersionedFile.FindLatest(metadataDir, FILE_BASENAME, currentVersion);
            if (earlierMetadataFile == null) return databaseFile;
            if (!earlierMetadataFile.Exists) return databaseFile;

            // A copy is made only when the found file has a different version, which leaves the
            // source file untouched.
            if (earlierMetadataFile.CompareVersion(currentVersion) != 0)
            {
                // Copy the earlier version to the new name so that the code will upgrade the file to the current version
                Logger.Information("Copying " + earlierMetadataFile.FileInfo.FullName + " to " + databaseFile.FileInfo.FullName);
                earlierMetadataFile.FileInfo.CopyTo(databaseFile.FileInfo.FullName);
            }

            return databaseFile;
        }

        /// <summary>
        /// Column mapping must be set before the constructor calls Load, because loading reads the
        /// file against these mappings.
        /// </summary>
        public static IJobServerDatabase CreateInstance(JobServerList_15_50 dataSet, FileInfo storageFile)
        {
            // So that the column data types are correctly inferred from the XML file we need to set the mapping type
            // for each column correctly
            dataSet.JobServer.ProtocolColumn.ColumnMapping = MappingType.Attribute;
            dataSet.JobServer.HostnameColumn.ColumnMapping = MappingType.Attribute;
            dataSet.JobServer.IPAddressColumn.ColumnMapping = MappingType.Attribute;
            dataSet.JobServer.PortColumn.ColumnMapping = MappingType.Attribute;
            dataSet.JobServer.EnabledColumn.ColumnMapping = MappingType.Attribute;

            return new JobServerDatabase(dataSet, storageFile);
        }

        /// <summary>
        /// Starts from an empty data set, which the constructor fills from the chosen file.
        /// </summary>
        public static IJobServerDatabase CreateInstance(DirectoryInfo metadataDir, Version currentVersion)
        {
            VersionedFile databaseFile = GetDatabaseFile(metadataDir, currentVersion);
            JobServerList_15_50 jobServerDataSet = new JobServerList_15_50();
            return CreateInstance(jobServerDataSet, databaseFile.FileInfo);
        }

        /// <summary>
        /// Writes the whole data set, which holds only the persisted table.
        /// </summary>
        private void Save()
        {
            storage.Save(jobServerDataSet);
        }

        /// <summary>
        /// An add to the in-memory table also returns true and triggers a save, but that save
        /// writes only the persisted rows.
        /// </summary>
        public bool Add(JobServerRecord jobServerRecord, bool persist)
        {
            lock (this)
            {
                bool changed = serverTable.Add(jobServerRecord, persist);
                if (changed) Save();
                return changed;
            }
        }

        /// <summary>
        /// Saves only when a row was found and removed.
        /// </summary>
        public bool Remove(MessageEndPoint serverEndPoint)
        {
            lock (this)
            {
                bool changed = serverTable.Remove(serverEndPoint);
                if (changed) Save();
                return changed;
            }
        }

        /// <summary>
        /// Takes the database lock and then the table's own lock inside it; every call follows this
        /// same order.
        /// </summary>
        public List<JobServerRecord> GetJobServerList()
        {
            lock (this)
            {
                return serverTable.GetJobServerList();
            }
        }

        /// <summary>
        /// Saves only when the old endpoint was found. A matched row that lives in the in-memory
        /// table still causes a save, but its new endpoint is not written to the file.
        /// </summary>
        public bool UpdateEndPoint(MessageEndPoint oldEndPoint, MessageEndPoint newEndPoint)
        {
            lock (this)
            {
                bool changed = serverTable.UpdateEndPoint(oldEndPoint, newEndPoint);
                if (changed) Save();
                return changed;
            }
        }

        /// <summary>
        /// Because UpdateEnabled returns false for a request that changes nothing, repeated
        /// requests with the same value cause no file writes.
        /// </summary>
        public bool UpdateEnabled(MessageEndPoint serverEndPoint, bool enabled)
        {
            lock (this)
            {
                bool changed = serverTable.UpdateEnabled(serverEndPoint, enabled);
                if (changed) Save();
                return changed;
            }
        }

    }
}
