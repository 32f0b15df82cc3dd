/*
 * Keeps one callback URI per job GUID in a typed data table, keyed by the GUID's string form.
 * Storing again for the same GUID replaces the URI, and a lookup for an unknown GUID yields null.
 */
using System;
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.JobServer.Persistence
{
   internal class JobCallbackUriTable
   {
      private JobList_15_50.JobCallbackUriDataTable dataTable;

      internal JobCallbackUriTable(JobList_15_50.JobCallbackUriDataTable dataTable)
      {
         this.dataTable = dataTable;
      }

      internal void StoreJobCallbackUri(Guid jobGuid, string callbackUri)
      {
         // The GUID is converted to its string form each time because the table's key column holds
         // strings.
         var row = dataTable.FindByJobGuid(jobGuid.ToString());
         if (row == null)
         {
            row = dataTable.NewJobCallbackUriRow();
            row.JobGuid = jobGuid.ToString();
            row.CallbackUri = callbackUri;
            dataTable.Rows.Add(row);
         }
         else
         {
            row.CallbackUri = callbackUri;
         }
      }

      internal string GetJobCallbackUri(Guid jobGuid)
      {
         var row = dataTable.FindByJobGuid(jobGuid.ToString());
         if (row == null)
         {
            return null;
         }
         else
         {
            return row.CallbackUri;
         }
      }
   }
}
