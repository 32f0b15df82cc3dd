/*
 * Defines a typed ADO.NET data set holding one table of job server endpoints, each row giving
 * protocol, host name, IP address, port and an enabled flag. The table builds its columns in its
 * constructor and overrides the row factory, so NewRow, Clone and Find return JobServerRow. Each
 * getter reads its column directly instead of going through shared helpers, so a DBNull value
 * fails differently from column to column.
 */
using System;
using System.Data;

namespace GalbeRel.JobServer.ServerManager.Persistence
{
    /// <summary>
    /// Typed data set of the server manager's job server list (schema version 15.50), keyed by IP
    /// address and port. Stored as XML by DataSetFileStorage.
    /// </summary>
    [Serializable]
    public class JobServerList_15_50 : DataSet
    {
        private JobServerDataTable tableJobServer;

        public JobServerList_15_50()
        {
            DataSetName = "JobServerList_15_50";
            tableJobServer = new JobServerDataTable();
            Tables.Add(tableJobServer);
        }

        public JobServerDataTable JobServer { get { return tableJobServer; } }

        [Serializable]
        public class JobServerDataTable : DataTable
        {
            public JobServerDataTable() : base()
            {
                TableName = "JobServer";
                ProtocolColumn = Columns.Add("Protocol", typeof(string));
                HostnameColumn = Columns.Add("Hostname", typeof(string));
                IPAddressColumn = Columns.Add("IPAddress", typeof(string));
                PortColumn = Columns.Add("Port", typeof(int));
                EnabledColumn = Columns.Add("Enabled", typeof(bool));
                // The key makes each IP address and port pair unique and both columns non-null, so
                // one address may appear once per port; adding a duplicate pair throws
                // ConstraintException.
                PrimaryKey = new[] { IPAddressColumn, PortColumn };
            }

            public DataColumn ProtocolColumn { get; private set; }
            public DataColumn HostnameColumn { get; private set; }
            public DataColumn IPAddressColumn { get; private set; }
            public DataColumn PortColumn { get; private set; }
            public DataColumn EnabledColumn { get; private set; }

            public JobServerRow NewJobServerRow() { return (JobServerRow)NewRow(); }
            /// <summary>
            /// Port must be passed as int to match the column type, after the address in key order;
            /// an unknown endpoint yields null.
            /// </summary>
            public JobServerRow FindByIPAddressPort(string ipAddress, int port) { return (JobServerRow)Rows.Find(new object[] { ipAddress, port }); }

            protected override DataTable CreateInstance() { return new JobServerDataTable(); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new JobServerRow(builder); }
            protected override Type GetRowType() { return typeof(JobServerRow); }
        }

        public class JobServerRow : DataRow
        {
            private readonly JobServerDataTable table;

            internal JobServerRow(DataRowBuilder rb) : base(rb) { table = (JobServerDataTable)Table; }

            /// <summary>
            /// A direct cast: DBNull in Protocol, or in IPAddress or Port on a detached row not yet
            /// given them, throws InvalidCastException rather than StrongTypingException.
            /// </summary>
            public string Protocol { get { return (string)this[table.ProtocolColumn]; } set { this[table.ProtocolColumn] = value; } }
            /// <summary>
            /// Among the string columns, only Hostname maps DBNull to null.
            /// </summary>
            public string Hostname { get { return IsNull(table.HostnameColumn) ? null : (string)this[table.HostnameColumn]; } set { this[table.HostnameColumn] = value; } }
            public string IPAddress { get { return (string)this[table.IPAddressColumn]; } set { this[table.IPAddressColumn] = value; } }
            public int Port { get { return (int)this[table.PortColumn]; } set { this[table.PortColumn] = value; } }
            public bool Enabled
            {
                get
                {
                    // An Enabled flag that was never set, or was cleared by SetEnabledNull, throws
                    // StrongTypingException, so call IsEnabledNull first when the flag may be
                    // missing.
                    if (IsEnabledNull())
                    {
                        throw new StrongTypingException("The value for column 'Enabled' in table 'JobServer' is DBNull.", null);
                    }
                    return (bool)this[table.EnabledColumn];
                }
                set { this[table.EnabledColumn] = value; }
            }

            public bool IsEnabledNull() { return IsNull(table.EnabledColumn); }
            /// <summary>
            /// Convert.DBNull is DBNull.Value; storing it marks the flag unset, after which the
            /// getter throws.
            /// </summary>
            public void SetEnabledNull() { this[table.EnabledColumn] = Convert.DBNull; }
        }
    }
}
