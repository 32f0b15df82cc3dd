/*
 * Persists the list of registered job servers in a versioned file inside a metadata directory.
 * Creation chooses the file for the current version, copying the latest existing versioned file to
 * that name when needed. It then sets the column mappings and loads the data set from the file.
 * Each mutating call runs under a lock on the instance and rewrites the whole data set to disk
 * only when the table reports a change; reads take the same lock.
 */
#region Using Directives

using System.Collections.Generic;
using System.IO;
using GalbeRel.AutomationCore.Locking;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Persistence;
using System;

#endregion

namespace GalbeRel.JobServer.ServerManager.Persistence
{
	public class JobServerDatabase : IJobServerDatabase
	{
		public static readonly string FILE_BASENAME = "JobServerList";

		/// <summary>
		/// In-memory copy of the file, loaded in the constructor and written back whole by Save;
		/// serverTable wraps its JobServer table.
		/// </summary>
		private JobServerList_15_50 jobServerDataSet;
		private IDataSetStorage storage;
		private JobServerTable serverTable;

		#region Constructor

		/// <summary>
		/// Loading happens here, so every instance is populated from storageFile before any method
		/// runs, and the table wrapper is built only after loading.
		/// </summary>
		private JobServerDatabase(JobServerList_15_50 jobServerDataSet, FileInfo storageFile)
		{
			this.jobServerDataSet = jobServerDataSet;

			storage = new DataSetFileStorage(storageFile);
			storage.Load(jobServerDataSet);

			serverTable = new JobServerTable(jobServerDataSet.JobServer);
		}

		#endregion

		#region VersionedFile Creation

		/// <summary>
		/// If the file for currentVersion exists it is used as is. Otherwise, when FindLatest
		/// returns an existing file of a different version, that file is copied to the current name
		/// so its data carries over. When nothing usable is found, the still-missing requested file
		/// is returned.
		/// </summary>
		static VersionedFile GetDatabaseFile(DirectoryInfo metadataDir, Version currentVersion)
		{
			VersionedFile requestedFile = VersionedFile.CreateInstance(metadataDir, FILE_BASENAME, currentVersion);
			if (requestedFile.Exists)
			{
				return requestedFile;
			}

			VersionedFile latestFile = VersionedFile.FindLatest(metadataDir, FILE_BASENAME, currentVersion);
			if (latestFile == null)
			{
				return requestedFile;
			}
			if (!latestFile.Exists)
			{
				return requestedFile;
			}

			// copy old file to the current file name
			if (latestFile.CompareVersion(currentVersion) != 0)
			{
				Logger.Information("Copying " + latestFile.FileInfo.FullName + " to " + requestedFile.FileInfo.FullName);
				latestFile.FileInfo.CopyTo(requestedFile.FileInfo.FullName);
			}

			return requestedFile;
		}

		#endregion

		#region Instance Creation

		public static IJobServerDatabase CreateInstance(JobServerList_15_50 dataSet, FileInfo storageFile)
		{
			// make sure we read the file using the same attributes we are using to save
			dataSet.JobServer.ProtocolColumn.ColumnMapping = System.Data.MappingType.Attribute;
			dataSet.JobServer.HostnameColumn.ColumnMapping = System.Data.MappingType.Attribute;
			dataSet.JobServer.IPAddressColumn.ColumnMapping = System.Data.MappingType.Attribute;
			dataSet.JobServer.PortColumn.ColumnMapping = System.Data.MappingType.Attribute;
			dataSet.JobServer.EnabledColumn.ColumnMapping = System.Data.MappingType.Attribute;

			// The mappings above must be set before this call, because the constructor loads the
			// file immediately.
			return new JobServerDatabase(dataSet, storageFile);
		}

		/// <summary>
		/// The data set starts empty and is filled from the chosen versioned file by the
		/// constructor.
		/// </summary>
		public static IJobServerDatabase CreateInstance(DirectoryInfo metadataDir, Version currentVersion)
		{
			VersionedFile file = GetDatabaseFile(metadataDir, currentVersion);
			JobServerList_15_50 dataSet = new JobServerList_15_50();

			return CreateInstance(dataSet, file.FileInfo);
		}

		#endregion

		#region Storage

		void Save()
		{
			storage.Save(jobServerDataSet);
		}

		#endregion

		#region IJobServerDatabase Interface

		/// <summary>
		/// Save runs only on a true result, so a rejected add leaves the file as it was.
		/// </summary>
		public bool Add(JobServerRecord jobServerRecord, bool persist)
		{
			lock (this)
			{
				bool result = serverTable.Add(jobServerRecord, persist);
				if (result)
				{
					Save();
				}
				return result;
			}
		}

		public bool Remove(MessageEndPoint serverEndPoint)
		{
			lock (this)
			{
				bool result = serverTable.Remove(serverEndPoint);
				if (result)
				{
					Save();
				}
				return result;
			}
		}

		/// <summary>
		/// The lock keeps this read from overlapping an add, remove or update on the same instance.
		/// </summary>
		public List<JobServerRecord> GetJobServerList()
		{
			lock (this)
			{
				return serverTable.GetJobServerList();
			}
		}

		/// <summary>
		/// Same pattern as Add: the file is rewritten only when the table reports the end point was
		/// changed.
		/// </summary>
		public bool UpdateEndPoint(MessageEndPoint oldEndPoint, MessageEndPoint newEndPoint)
		{
			lock (this)
			{
				bool result = serverTable.UpdateEndPoint(oldEndPoint, newEndPoint);
				if (result)
				{
					Save();
				}
				return result;
			}
		}

		public bool UpdateEnabled(MessageEndPoint serverEndPoint, bool enabled)
		{
			lock (this)
			{
				bool result = serverTable.UpdateEnabled(serverEndPoint, enabled);
				if (result)
				{
					Save();
				}
				return result;
			}
		}
		#endregion
	}
}
