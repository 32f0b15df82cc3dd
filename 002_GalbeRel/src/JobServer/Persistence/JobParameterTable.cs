/*
 * Wraps a typed data table of job parameters keyed by the job GUID string and the parameter name.
 * StoreJobParameters inserts or updates one row per parameter, and ReadJobParameters rebuilds
 * JobParameter objects for a single job by filtering on the GUID column.
 */
using System; 
using System.Data;
using System.Collections.Generic;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.JobServer.Types;

namespace GalbeRel.JobServer.Persistence 
{

	/// <summary>
	/// Creates a server-side 'Job Parameter' table with the following layout
	/// columns:  'JobGuid', 'Name', 'Value'
	/// </summary>
	internal class JobParameterTable
	{
		private JobList_15_50.JobParameterDataTable dataTable;
		
		internal JobParameterTable(JobList_15_50.JobParameterDataTable dataTable)
		{
			this.dataTable = dataTable;
		} // JobParameterTable()


		#region Methods

		internal void StoreJobParameters( Guid jobGuid, List<JobParameter> parameters )
		{
			if( parameters == null )
				return;

			foreach( JobParameter jobParameter in parameters )
			{
				// The GUID is stored in its default ToString form, and ReadJobParameters builds
				// its filter with the same form, so the stored rows and the lookup agree.
				string guid = jobGuid.ToString();
				string name = jobParameter.Name;

				// If the list repeats a name, the second occurrence finds the row the first one
				// added and overwrites its value, so the last value wins.
				JobList_15_50.JobParameterRow dbParameter = dataTable.FindByJobGuidName(guid, name) as JobList_15_50.JobParameterRow;

				if( dbParameter == null )
				{
					dbParameter = dataTable.NewJobParameterRow();
					dbParameter.JobGuid = guid;
					dbParameter.Name	= name;
					dbParameter.Value	= jobParameter.Value;
					dataTable.Rows.Add( dbParameter );
					continue;
				}
				dbParameter.Value = jobParameter.Value;
			}
		} //StoreJobParameters()

		internal List<JobParameter> ReadJobParameters( Guid jobGuid )
		{
			List<JobParameter> parameters = new List<JobParameter>();
			
			// Builds an expression of the form <JobGuid column> = '<guid>' for DataTable.Select.
			string filter = string.Format
			(
				dataTable.JobGuidColumn.ColumnName + " = '{0}'",
				jobGuid.ToString()
			);

			DataRow[] rows = dataTable.Select( filter );

			foreach( DataRow row in rows )
			{
				JobList_15_50.JobParameterRow dbParameter = row as JobList_15_50.JobParameterRow;

				string name	 = dbParameter.Name;
				string value = dbParameter.Value;

				// Rows with a missing name or value are logged and skipped rather than failing the
				// whole read.
				if ( name == null || value == null )
				{
					Logger.Error( "Incomplete parameter name/value pair" );
					continue;
				}

				parameters.Add( new JobParameter ( name, value ) );
			}

			return parameters;
		} //ReadJobParameters

		#endregion // Methods

	}//class

}//namespace
