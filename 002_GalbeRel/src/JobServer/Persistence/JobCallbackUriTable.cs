/*
 * Wraps the typed JobCallbackUri data table, keyed by the job GUID string, to store and read one
 * callback URI per job.
 */
using System;
using GalbeRel.JobServer;

namespace GalbeRel.JobServer.Persistence {
	internal class JobCallbackUriTable {
		private JobList_15_50.JobCallbackUriDataTable dataTable;

		internal JobCallbackUriTable(JobList_15_50.JobCallbackUriDataTable dataTable) {
			this.dataTable = dataTable;
		}

		/// <summary>
		/// Inserts a row if none exists for the GUID, otherwise overwrites the URI. A null URI is
		/// stored as given.
		/// </summary>
		internal void StoreJobCallbackUri(Guid jobGuid, string callbackUri) {
			JobList_15_50.JobCallbackUriRow row = dataTable.FindByJobGuid(jobGuid.ToString());

			if (row == null) {
				row = dataTable.NewJobCallbackUriRow();
				row.JobGuid = jobGuid.ToString();
				row.CallbackUri = callbackUri;
				dataTable.Rows.Add(row);
			}
			else {
				row.CallbackUri = callbackUri;
			}
		}

		internal string GetJobCallbackUri(Guid jobGuid) {
			JobList_15_50.JobCallbackUriRow row = dataTable.FindByJobGuid(jobGuid.ToString());
			// Null means either that no row exists or that a null URI was stored.
			if (row == null) {
				return null;
			}
			return row.CallbackUri;
		}
	}
}
