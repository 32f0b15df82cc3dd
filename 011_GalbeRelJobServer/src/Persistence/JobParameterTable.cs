/*
 * Saves and loads name/value parameters for a job in a typed data table whose rows are keyed by
 * the job GUID string plus the parameter name. Storing inserts or updates each given parameter and
 * deletes nothing, so parameters absent from the list stay as they were. Reading selects every row
 * of one job and turns the complete rows back into parameter objects.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.JobServer.Persistence
{
   internal class JobParameterTable
   {
      private JobList_15_50.JobParameterDataTable dataTable;

      internal JobParameterTable(JobList_15_50.JobParameterDataTable dataTable)
      {
         this.dataTable = dataTable;
      }

      /// <summary>
      /// Stores given job parameters in DB. Overwrites previously stored job parameters - if any.
      /// </summary>
      /// <param name="jobGuid">Job job parameters should be stored for</param>
      /// <param name="parameters">Job parameters to store</param>
      internal void StoreJobParameters(Guid jobGuid, List<GalbeRel.JobServer.Types.JobParameter> parameters)
      {
         // A null list stores nothing and is not treated as an error.
         if (parameters == null)
         {
            return;
         }

         foreach (GalbeRel.JobServer.Types.JobParameter jobParameter in parameters)
         {
            // Because lookup is by job and name, a name that appears twice in the list hits the
            // same row the second time. For example "mode"=a followed by "mode"=b leaves one row
            // holding b.
            var parameterRow = dataTable.FindByJobGuidName(jobGuid.ToString(), jobParameter.Name);
            if (parameterRow == null)
            {
               parameterRow = dataTable.NewJobParameterRow();
               parameterRow.JobGuid = jobGuid.ToString();
               parameterRow.Name = jobParameter.Name;
               parameterRow.Value = jobParameter.Value;
               dataTable.Rows.Add(parameterRow);
            }
            else
            {
               parameterRow.Value = jobParameter.Value;
            }
         }
      }

      internal List<GalbeRel.JobServer.Types.JobParameter> ReadJobParameters(Guid jobGuid)
      {
         var parameters = new List<GalbeRel.JobServer.Types.JobParameter>();

         // Select all DataRows for given job guid - preserve insertion order
         string selectionFilter = dataTable.JobGuidColumn.ColumnName + " = '" + jobGuid.ToString() + "'";
         var rows = dataTable.Select(selectionFilter);
         foreach (var row in rows)
         {
            var parameterRow = row as JobList_15_50.JobParameterRow;
            string name = parameterRow.Name;
            string value = parameterRow.Value;
            // Rows with a missing name or value are logged and skipped, so the returned list can
            // be shorter than the number of stored rows for the job.
            if (name == null || value == null)
            {
               Logger.Error("Incomplete parameter name/value pair");
               continue;
            }
            parameters.Add(new GalbeRel.JobServer.Types.JobParameter(name, value));
         }

         return parameters;
      }
   }
}
