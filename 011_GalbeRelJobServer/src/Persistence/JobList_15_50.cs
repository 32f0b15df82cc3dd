/*
 * Defines a typed ADO.NET data set for job records: one table of jobs keyed by Guid, one of named
 * parameters keyed by job and name, and one of callback URIs keyed by job. Each table subclass
 * creates its columns in its constructor and overrides the row factory, so NewRow, Clone and Find
 * return the matching typed row class. Row properties read through two shared helpers: Text turns
 * DBNull into null for string columns, while Value throws StrongTypingException for unset int,
 * bool and DateTime columns. The tables are tied together only by equal JobGuid strings, since the
 * constructor declares no relation or foreign key between them.
 */
using System;
using System.Data;

namespace GalbeRel.JobServer.Persistence
{
    /// <summary>
    /// Typed data set of the job database (schema version 15.50): the jobs, their parameters and
    /// their callback URIs. Stored as XML by DataSetFileStorage.
    /// </summary>
    [Serializable]
    public class JobList_15_50 : DataSet
    {
        /// <summary>
        /// Created once in the constructor and exposed read-only by the properties below; these
        /// same instances are the ones added to Tables.
        /// </summary>
        private JobDataTable tableJob;
        private JobParameterDataTable tableJobParameter;
        private JobCallbackUriDataTable tableJobCallbackUri;

        public JobList_15_50()
        {
            // When a DataSet is written as XML, DataSetName and the table and column names become
            // element names, so renaming any of them changes the shape that stored files must
            // match.
            DataSetName = "JobList_15_50";
            tableJob = new JobDataTable();
            tableJobParameter = new JobParameterDataTable();
            tableJobCallbackUri = new JobCallbackUriDataTable();
            Tables.Add(tableJob);
            Tables.Add(tableJobParameter);
            Tables.Add(tableJobCallbackUri);
        }

        public JobDataTable Job { get { return tableJob; } }
        public JobParameterDataTable JobParameter { get { return tableJobParameter; } }
        public JobCallbackUriDataTable JobCallbackUri { get { return tableJobCallbackUri; } }

        /// <summary>
        /// Getter for value-type columns. No column sets a DefaultValue, so a row from NewJobRow
        /// holds DBNull everywhere: reading Priority before assigning it throws
        /// StrongTypingException, and after Priority = 5 it returns 5 unboxed as int. T must be the
        /// column's stored type exactly, because Value&lt;long&gt; on the int Priority column would
        /// throw InvalidCastException on the unbox.
        /// </summary>
        private static T Value<T>(DataRow row, DataColumn column)
        {
            if (row.IsNull(column))
            {
                throw new StrongTypingException("The value for column '" + column.ColumnName + "' in table '" + column.Table.TableName + "' is DBNull.", null);
            }
            return (T)row[column];
        }

        /// <summary>
        /// Getter for string columns: DBNull comes back as null instead of throwing, so string
        /// properties can be read on a fresh row without a prior check.
        /// </summary>
        private static string Text(DataRow row, DataColumn column)
        {
            return row.IsNull(column) ? null : (string)row[column];
        }

        /// <summary>
        /// One row per job; each column is kept in a property so rows index by DataColumn object
        /// rather than looking it up by name.
        /// </summary>
        [Serializable]
        public class JobDataTable : DataTable
        {
            public JobDataTable() : base()
            {
                TableName = "Job";
                GuidColumn = Columns.Add("Guid", typeof(string));
                TypeColumn = Columns.Add("Type", typeof(string));
                NameColumn = Columns.Add("Name", typeof(string));
                DescriptionColumn = Columns.Add("Description", typeof(string));
                OwnerColumn = Columns.Add("Owner", typeof(string));
                PriorityColumn = Columns.Add("Priority", typeof(int));
                HasResultDataColumn = Columns.Add("HasResultData", typeof(bool));
                NotificationColumn = Columns.Add("Notification", typeof(string));
                LocaleColumn = Columns.Add("Locale", typeof(string));
                ClientRefIdColumn = Columns.Add("ClientRefId", typeof(string));
                MaxRuntimeInSecondsColumn = Columns.Add("MaxRuntimeInSeconds", typeof(int));
                PurgeResultAfterMinutesColumn = Columns.Add("PurgeResultAfterMinutes", typeof(int));
                StatusColumn = Columns.Add("Status", typeof(string));
                ProgressColumn = Columns.Add("Progress", typeof(int));
                MessageColumn = Columns.Add("Message", typeof(string));
                ErrorCodeColumn = Columns.Add("ErrorCode", typeof(string));
                ServerColumn = Columns.Add("Server", typeof(string));
                InputDataColumn = Columns.Add("InputData", typeof(string));
                OutputDataColumn = Columns.Add("OutputData", typeof(string));
                LogFileColumn = Columns.Add("LogFile", typeof(string));
                CreateDateColumn = Columns.Add("CreateDate", typeof(DateTime));
                StartDateColumn = Columns.Add("StartDate", typeof(DateTime));
                FinishDateColumn = Columns.Add("FinishDate", typeof(DateTime));
                GuidColumn.AllowDBNull = false;
                // Setting PrimaryKey makes Guid unique as well as non-null: adding a second row
                // with an existing Guid throws ConstraintException, and adding one whose Guid was
                // never set throws NoNullAllowedException.
                PrimaryKey = new[] { GuidColumn };
            }

            public DataColumn GuidColumn { get; private set; }
            public DataColumn TypeColumn { get; private set; }
            public DataColumn NameColumn { get; private set; }
            public DataColumn DescriptionColumn { get; private set; }
            public DataColumn OwnerColumn { get; private set; }
            public DataColumn PriorityColumn { get; private set; }
            public DataColumn HasResultDataColumn { get; private set; }
            public DataColumn NotificationColumn { get; private set; }
            public DataColumn LocaleColumn { get; private set; }
            public DataColumn ClientRefIdColumn { get; private set; }
            public DataColumn MaxRuntimeInSecondsColumn { get; private set; }
            public DataColumn PurgeResultAfterMinutesColumn { get; private set; }
            public DataColumn StatusColumn { get; private set; }
            public DataColumn ProgressColumn { get; private set; }
            public DataColumn MessageColumn { get; private set; }
            public DataColumn ErrorCodeColumn { get; private set; }
            public DataColumn ServerColumn { get; private set; }
            public DataColumn InputDataColumn { get; private set; }
            public DataColumn OutputDataColumn { get; private set; }
            public DataColumn LogFileColumn { get; private set; }
            public DataColumn CreateDateColumn { get; private set; }
            public DataColumn StartDateColumn { get; private set; }
            public DataColumn FinishDateColumn { get; private set; }

            /// <summary>
            /// The cast holds only because NewRowFromBuilder below builds JobRow; the returned row
            /// stays detached until it is added to Rows.
            /// </summary>
            public JobRow NewJobRow() { return (JobRow)NewRow(); }
            /// <summary>
            /// Rows.Find searches the primary key index; an unknown guid yields null, which the
            /// cast passes through, so callers must check for null.
            /// </summary>
            public JobRow FindByGuid(string guid) { return (JobRow)Rows.Find(guid); }

            /// <summary>
            /// CreateInstance lets Clone and Copy produce a JobDataTable with the typed columns,
            /// NewRowFromBuilder is what makes NewRow build JobRow, and GetRowType reports that
            /// class to the data set machinery.
            /// </summary>
            protected override DataTable CreateInstance() { return new JobDataTable(); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new JobRow(builder); }
            protected override Type GetRowType() { return typeof(JobRow); }
        }

        /// <summary>
        /// Typed view of one Job row; each property reads and writes through its own table's column
        /// objects, so it works only for rows built by a JobDataTable.
        /// </summary>
        public class JobRow : DataRow
        {
            private readonly JobDataTable table;

            /// <summary>
            /// Table is the table that built the row and does not change, so it is cast once here
            /// instead of in every property.
            /// </summary>
            internal JobRow(DataRowBuilder rb) : base(rb) { table = (JobDataTable)Table; }

            /// <summary>
            /// Setting a property writes to the row at once; on a row already in the table, a Guid
            /// equal to another row's raises ConstraintException on this assignment.
            /// </summary>
            public string Guid { get { return Text(this, table.GuidColumn); } set { this[table.GuidColumn] = value; } }
            public string Type { get { return Text(this, table.TypeColumn); } set { this[table.TypeColumn] = value; } }
            public string Name { get { return Text(this, table.NameColumn); } set { this[table.NameColumn] = value; } }
            public string Description { get { return Text(this, table.DescriptionColumn); } set { this[table.DescriptionColumn] = value; } }
            public string Owner { get { return Text(this, table.OwnerColumn); } set { this[table.OwnerColumn] = value; } }
            /// <summary>
            /// Priority, HasResultData, MaxRuntimeInSeconds, PurgeResultAfterMinutes, Progress and
            /// the three dates go through Value, so each of them throws StrongTypingException while
            /// unset.
            /// </summary>
            public int Priority { get { return Value<int>(this, table.PriorityColumn); } set { this[table.PriorityColumn] = value; } }
            public bool HasResultData { get { return Value<bool>(this, table.HasResultDataColumn); } set { this[table.HasResultDataColumn] = value; } }
            public string Notification { get { return Text(this, table.NotificationColumn); } set { this[table.NotificationColumn] = value; } }
            public string Locale { get { return Text(this, table.LocaleColumn); } set { this[table.LocaleColumn] = value; } }
            public string ClientRefId { get { return Text(this, table.ClientRefIdColumn); } set { this[table.ClientRefIdColumn] = value; } }
            public int MaxRuntimeInSeconds { get { return Value<int>(this, table.MaxRuntimeInSecondsColumn); } set { this[table.MaxRuntimeInSecondsColumn] = value; } }
            public int PurgeResultAfterMinutes { get { return Value<int>(this, table.PurgeResultAfterMinutesColumn); } set { this[table.PurgeResultAfterMinutesColumn] = value; } }
            public string Status { get { return Text(this, table.StatusColumn); } set { this[table.StatusColumn] = value; } }
            public int Progress { get { return Value<int>(this, table.ProgressColumn); } set { this[table.ProgressColumn] = value; } }
            public string Message { get { return Text(this, table.MessageColumn); } set { this[table.MessageColumn] = value; } }
            public string ErrorCode { get { return Text(this, table.ErrorCodeColumn); } set { this[table.ErrorCodeColumn] = value; } }
            public string Server { get { return Text(this, table.ServerColumn); } set { this[table.ServerColumn] = value; } }
            public string InputData { get { return Text(this, table.InputDataColumn); } set { this[table.InputDataColumn] = value; } }
            public string OutputData { get { return Text(this, table.OutputDataColumn); } set { this[table.OutputDataColumn] = value; } }
            public string LogFile { get { return Text(this, table.LogFileColumn); } set { this[table.LogFileColumn] = value; } }
            public DateTime CreateDate { get { return Value<DateTime>(this, table.CreateDateColumn); } set { this[table.CreateDateColumn] = value; } }
            public DateTime StartDate { get { return Value<DateTime>(this, table.StartDateColumn); } set { this[table.StartDateColumn] = value; } }
            public DateTime FinishDate { get { return Value<DateTime>(this, table.FinishDateColumn); } set { this[table.FinishDateColumn] = value; } }

            /// <summary>
            /// Checks exist for Priority, HasResultData, ErrorCode and the three dates;
            /// MaxRuntimeInSeconds, PurgeResultAfterMinutes and Progress have none here, so code
            /// reading those must know they were assigned or call IsNull with the column itself.
            /// </summary>
            public bool IsPriorityNull() { return IsNull(table.PriorityColumn); }
            public bool IsHasResultDataNull() { return IsNull(table.HasResultDataColumn); }
            public bool IsErrorCodeNull() { return IsNull(table.ErrorCodeColumn); }
            public bool IsCreateDateNull() { return IsNull(table.CreateDateColumn); }
            public bool IsStartDateNull() { return IsNull(table.StartDateColumn); }
            public bool IsFinishDateNull() { return IsNull(table.FinishDateColumn); }
        }

        [Serializable]
        public class JobParameterDataTable : DataTable
        {
            public JobParameterDataTable() : base()
            {
                TableName = "JobParameter";
                JobGuidColumn = Columns.Add("JobGuid", typeof(string));
                NameColumn = Columns.Add("Name", typeof(string));
                ValueColumn = Columns.Add("Value", typeof(string));
                // The composite key allows one value per parameter name within a job while the
                // same name may recur across jobs, and both key columns become non-null; adding a
                // (JobGuid, Name) pair that is already present throws ConstraintException.
                PrimaryKey = new[] { JobGuidColumn, NameColumn };
            }

            public DataColumn JobGuidColumn { get; private set; }
            public DataColumn NameColumn { get; private set; }
            public DataColumn ValueColumn { get; private set; }

            public JobParameterRow NewJobParameterRow() { return (JobParameterRow)NewRow(); }
            /// <summary>
            /// The values must follow key order, job guid first and then name; a pair that is not
            /// present yields null.
            /// </summary>
            public JobParameterRow FindByJobGuidName(string jobGuid, string name) { return (JobParameterRow)Rows.Find(new object[] { jobGuid, name }); }

            protected override DataTable CreateInstance() { return new JobParameterDataTable(); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new JobParameterRow(builder); }
            protected override Type GetRowType() { return typeof(JobParameterRow); }
        }

        public class JobParameterRow : DataRow
        {
            private readonly JobParameterDataTable table;

            internal JobParameterRow(DataRowBuilder rb) : base(rb) { table = (JobParameterDataTable)Table; }

            /// <summary>
            /// All three columns are strings, so each getter returns null for DBNull instead of
            /// throwing.
            /// </summary>
            public string JobGuid { get { return Text(this, table.JobGuidColumn); } set { this[table.JobGuidColumn] = value; } }
            public string Name { get { return Text(this, table.NameColumn); } set { this[table.NameColumn] = value; } }
            public string Value { get { return Text(this, table.ValueColumn); } set { this[table.ValueColumn] = value; } }
        }

        [Serializable]
        public class JobCallbackUriDataTable : DataTable
        {
            public JobCallbackUriDataTable() : base()
            {
                TableName = "JobCallbackUri";
                JobGuidColumn = Columns.Add("JobGuid", typeof(string));
                CallbackUriColumn = Columns.Add("CallbackUri", typeof(string));
                // Keying on JobGuid alone allows at most one callback URI per job, so a second URI
                // for the same job has to replace the existing row's value, since adding another
                // row throws ConstraintException.
                PrimaryKey = new[] { JobGuidColumn };
            }

            public DataColumn JobGuidColumn { get; private set; }
            public DataColumn CallbackUriColumn { get; private set; }

            public JobCallbackUriRow NewJobCallbackUriRow() { return (JobCallbackUriRow)NewRow(); }
            /// <summary>
            /// Returns null when the job has no callback URI row.
            /// </summary>
            public JobCallbackUriRow FindByJobGuid(string jobGuid) { return (JobCallbackUriRow)Rows.Find(jobGuid); }

            protected override DataTable CreateInstance() { return new JobCallbackUriDataTable(); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new JobCallbackUriRow(builder); }
            protected override Type GetRowType() { return typeof(JobCallbackUriRow); }
        }

        public class JobCallbackUriRow : DataRow
        {
            private readonly JobCallbackUriDataTable table;

            internal JobCallbackUriRow(DataRowBuilder rb) : base(rb) { table = (JobCallbackUriDataTable)Table; }

            public string JobGuid { get { return Text(this, table.JobGuidColumn); } set { this[table.JobGuidColumn] = value; } }
            public string CallbackUri { get { return Text(this, table.CallbackUriColumn); } set { this[table.CallbackUriColumn] = value; } }
        }
    }
}
