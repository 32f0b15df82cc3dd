/*
 * Keeps the registry of job servers in two typed tables with the same schema: a persistent one
 * supplied by the caller and a volatile one created here. The persist flag picks the table for
 * each Add. Rows are located by IP address and port, with the persistent table searched first, and
 * removal and updates act on whichever table holds the row. Failures are logged and reported as
 * false or an empty list instead of being thrown. An Enabled column left null counts as enabled,
 * and enabling a server writes null back rather than true.
 */
using System;
using System.Collections.Generic;

using GalbeRel.AutomationCore.Diagnostics;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Net;

namespace GalbeRel.JobServer.ServerManager.Persistence
{
	internal class JobServerTable
	{
		internal JobServerTable(JobServerList_15_50.JobServerDataTable persistentTable)
		{
			this.persistentTable = persistentTable;
			// The volatile table shares the schema but is created here, so servers added with
			// persist false live only in this object.
			this.volatileTable = new JobServerList_15_50.JobServerDataTable();
		}

		private int NumberServers
		{
			// The count spans both tables; for example, 3 persistent and 2 volatile servers are
			// logged as 5.
			get { return (persistentTable.Rows.Count + volatileTable.Rows.Count); }
		}

		internal bool Add(JobServerRecord jobServerRecord, bool persist)
		{
			MessageEndPoint endPoint = jobServerRecord.MessageEndPoint;
			try
			{
				JobServerList_15_50.JobServerDataTable dataTable = persist ? this.persistentTable : this.volatileTable;
				JobServerList_15_50.JobServerRow newRow = dataTable.NewJobServerRow();
				FillRow(newRow, jobServerRecord);
				// The IP and port pair is the table key, so adding an endpoint that already exists
				// in the chosen table throws, and the catch turns that into false. Uniqueness is
				// enforced within each table only.
				dataTable.Rows.Add(newRow);
				
				Logger.Information("Job Server '" + endPoint.Hostname + "' added. Total number of job servers: " + NumberServers);
				
				return true;
			}
			catch (Exception exception)
			{
				Logger.Error(exception);
			}
			return false;
		}

		internal bool Remove(MessageEndPoint endPoint)
		{
			try
			{
				JobServerList_15_50.JobServerRow row = FindRow(endPoint);
				if (row != null)
				{
					// row.Table removes the row from whichever of the two tables FindRow found it
					// in.
					row.Table.Rows.Remove(row);
					
					Logger.Information("Job Server '" + endPoint.Hostname + "' removed. Total number of job servers: " + NumberServers);
					
					return true;
				}
			}
			catch (Exception exception)
			{
				Logger.Error(exception);
			}			
			return false;
		}

		internal List<JobServerRecord> GetJobServerList()
		{
			List<JobServerRecord> jobServerList = new List<JobServerRecord>();
			// The object's monitor is held while both tables are enumerated. Persistent rows come
			// first in the result, then volatile ones.
			lock (this)
			{
				try
				{
					foreach (JobServerList_15_50.JobServerRow row in this.persistentTable.Rows)
					{
						// A row that fails to convert comes back null from RowToRecord and is
						// skipped, so one bad row does not drop the others.
						JobServerRecord jobServerRecord = RowToRecord(row);
						if (jobServerRecord != null)
						{
							jobServerList.Add(jobServerRecord);
						}
					}
					foreach (JobServerList_15_50.JobServerRow row in this.volatileTable.Rows)
					{
						JobServerRecord jobServerRecord = RowToRecord(row);
						if (jobServerRecord != null)
						{
							jobServerList.Add(jobServerRecord);
						}
					}
				}
				catch (Exception exception)
				{
					Logger.Error(exception);
				}
			}
			return jobServerList;
		}

		internal bool UpdateEndPoint(MessageEndPoint oldEndPoint, MessageEndPoint newEndPoint)
		{
			try
			{
				JobServerList_15_50.JobServerRow row = FindRow(oldEndPoint);
				if (row != null)
				{
					Logger.Information("Updating job server end point " + oldEndPoint.Hostname);

					// Rewriting IP and port changes the row's key. If the new pair already exists
					// in that table, the write throws and the method returns false.
					WriteEndPoint(row, newEndPoint);
					return true;
				}
			}
			catch (Exception exception)
			{
				Logger.Error(exception);
			}
			return false;
		}

		internal bool UpdateEnabled(MessageEndPoint endPoint, bool enabled)
		{
			try
			{
				JobServerList_15_50.JobServerRow row = FindRow(endPoint);
				if (row != null)
				{
					bool current_enabled = ReadEnabled(row);
					// Returns true only when the state actually changes. Requesting the current
					// state, or naming an unknown endpoint, gives false.
					if (current_enabled != enabled) 
					{
						Logger.Information((enabled ? "Enabling" : "Disabling") + " job server " + endPoint.Hostname);

						WriteEnabled(row, enabled);
						return true;
					}
				}
			}
			catch (Exception exception)
			{
				Logger.Error(exception);
			}
			return false;
		}

		private JobServerList_15_50.JobServerRow FindRow(MessageEndPoint endPoint)
		{
			// When both tables hold the same IP and port, the persistent row wins.
			JobServerList_15_50.JobServerRow row = this.persistentTable.FindByIPAddressPort(endPoint.IPAddressString, endPoint.Port);
			if (row != null)
			{
				return row;
			}
			return this.volatileTable.FindByIPAddressPort(endPoint.IPAddressString, endPoint.Port);
		}

		private static bool ReadEnabled(JobServerList_15_50.JobServerRow row)
		{
			// NULL value means 'Enabled'
			return row.IsEnabledNull() || row.Enabled;
		}
		
		private static void WriteEnabled(JobServerList_15_50.JobServerRow row, bool enabled)
		{
			if (enabled)
			{
				// Enabling stores null rather than true, keeping the "null means enabled"
				// convention that ReadEnabled relies on.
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

		private static void FillRow(JobServerList_15_50.JobServerRow row, JobServerRecord jobServerRecord)
		{
			WriteEndPoint(row, jobServerRecord.MessageEndPoint);
			WriteEnabled(row, jobServerRecord.IsEnabled);
		}

		private static JobServerRecord RowToRecord(JobServerList_15_50.JobServerRow row)
		{
			try
			{
				// Any failing column read here is logged and turned into a null record, and
				// GetJobServerList skips null records.
				MessageEndPoint messageEndPoint = new MessageEndPoint();
				messageEndPoint.Protocol = row.Protocol;
				messageEndPoint.Hostname = row.Hostname;
				messageEndPoint.IPAddressString = row.IPAddress;
				messageEndPoint.Port = row.Port;
				bool isEnabled = ReadEnabled(row);
				return new JobServerRecord(messageEndPoint, isEnabled);
			}
			catch (Exception exception)
			{
				Logger.Error(exception);
				return null;
			}
		}

		// Private data
		JobServerList_15_50.JobServerDataTable persistentTable;
		JobServerList_15_50.JobServerDataTable volatileTable;
	}
}
