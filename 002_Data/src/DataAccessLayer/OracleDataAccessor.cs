/*
 * Adapts the shared DataAccessor to Oracle, with catalog queries scoped to the connection's user,
 * colon-prefixed parameters, OracleClient objects and ROWNUM-based paging. The constructor reads
 * the user id from the connection string, and the catalog queries and the foreign-key filter reuse
 * it with quotes doubled. Row updates pass through two adapter handlers. RowUpdating masks every
 * semicolon in the command text. RowUpdated unmasks it and, after a successful insert or update,
 * runs the statement after the first semicolon through GetInternalCommands, copying its first
 * returned row back into the updated DataRow.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using RenlaRa.Common;

namespace RenlaRa.DataAccessLayer
{
    /// <summary>
    /// SQL and syntax for connection string
    /// http://msdn.microsoft.com/en-us/library/system.data.oracleclient.oracleconnection.connectionstring(v=vs.110).aspx
    /// </summary>
    public class OracleDataAccessor : DataAccessor
    {
        internal override string QUERY_Table
        {
            // Owner and object type are compared with Upper on both sides, so the case of the user
            // id in the connection string does not matter.
            get { return string.Format(@"select OBJECT_NAME as Name from all_objects 
                    where Upper(owner) = Upper('{0}') and Upper(OBJECT_TYPE) = Upper('TABLE')", userId); }
        }

        internal override string QUERY_View
        {
            get { return string.Format(@"select OBJECT_NAME as Name from all_objects 
                    where Upper(owner) = Upper('{0}') and Upper(OBJECT_TYPE) = Upper('VIEW')", userId); }
        }

        internal override string QUERY_TableColumn
        {
            get
            {
                // Every column reports the constant 1 as its type code rather than a per-column
                // code.
                return string.Format(@"select TABLE_NAME as Table_Name, COLUMN_NAME as ColumnName, 1 as TypeCode, DATA_LENGTH as Length
                        from all_tab_columns where Upper(owner) = Upper('{0}')", userId);
            }
        }

        protected override System.Data.DataTable GetRelationInfo()
        {
            // Foreign keys are read through an OLE DB connection built by prefixing the provider
            // name to the same connection string.
            string connectionString = string.Format("Provider=MSDAORA;{0}", m_sConnectionURL);
            System.Data.DataTable relationTable = null;
            using (System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection(connectionString))
            {
                conn.Open();

                try
                {
                    relationTable = conn.GetOleDbSchemaTable(System.Data.OleDb.OleDbSchemaGuid.Foreign_Keys, new object[] { });
                }
                finally
                {
                    conn.Close();
                }
            }
            // The schema rowset is unfiltered, so rows are kept only when both the primary-key and
            // foreign-key schema equal the user id; ToTable then copies just those rows into a new
            // table.
            relationTable.DefaultView.RowFilter = string.Format(@"PK_TABLE_SCHEMA = '{0}' and 
                    FK_TABLE_SCHEMA = '{0}'", userId);
            relationTable = relationTable.DefaultView.ToTable();
            return relationTable;
        }

        public override string DBNow
        {
            get { return "sysdate"; }
        }

        /// <summary>
        /// Holds the user id with single quotes doubled, so ab'c becomes ab''c inside the quoted
        /// literals above.
        /// </summary>
        private string userId = string.Empty;

        public OracleDataAccessor(string sAccessorName, string sConnectionURL) : this (sAccessorName, sConnectionURL, true)
        {
        }

        public OracleDataAccessor(string sAccessorName, string sConnectionURL, bool validationRequired)
            : base(sAccessorName, sConnectionURL, validationRequired)
        {
            userId = RenlaRa.Utils.StringProcessor.GetValueFromConnetionString(sConnectionURL, "User ID");
            if (userId != null) userId = userId.Replace("'", "''");
        }

        public override string GetParameterName(string paramName)
        {
            // For paramName Id this gives :Id.
            return string.Concat(":", paramName);
        }

        /// <summary>
        /// http://stackoverflow.com/questions/11198470/oledbexception-was-unhandled-error-in-hresult-80004005
        /// </summary>
        /// <param name="dbObjectName"></param>
        /// <returns></returns>
        public override string GetEnclosedDbObject(string dbObjectName)
        {
            return string.Format("{0}", dbObjectName);
        }

        public override IDbCommand CreateCommand()
        {
            return new System.Data.OracleClient.OracleCommand();
        }

        internal override IDbDataAdapter CreateDataAdapter()
        {
            System.Data.OracleClient.OracleDataAdapter Adapter = new System.Data.OracleClient.OracleDataAdapter();
            // These handlers run around every row the adapter writes, masking and then restoring
            // semicolons.
            Adapter.RowUpdating += new System.Data.OracleClient.OracleRowUpdatingEventHandler(Adapter_RowUpdating);
            Adapter.RowUpdated += new System.Data.OracleClient.OracleRowUpdatedEventHandler(Adapter_RowUpdated);
            return Adapter; 
        }

        public override IDataParameter GetParameter(string name, string type)
        {
            // The type name is looked up in FreeHash.OracleDBType, parsed as an integer and cast
            // to OracleType; the size is left at 0.
            return new System.Data.OracleClient.OracleParameter(name, (System.Data.OracleClient.OracleType) int.Parse(FreeHash.OracleDBType[type]), 0);
        }

        protected override IDbConnection CreateConnection()
        {
                System.Data.OracleClient.OracleConnection conn =
                    new System.Data.OracleClient.OracleConnection(m_sConnectionURL);
                conn.StateChange += new StateChangeEventHandler(Connection_StateChange);
                return conn;
        }

        /// <summary>
        /// Separate SQL code into two part as SELECT statement and following commands
        /// </summary>
        /// <param name="mainCommand"></param>
        /// <returns></returns>
        public override IEnumerable<IDbCommand> GetInternalCommands(IDbCommand mainCommand)
        {
            return GetInternalCommands(mainCommand, true);
        }

        /// <summary>
        /// Separate SQL code into two part as SELECT statement and following commands
        /// </summary>
        /// <param name="mainCommand"></param>
        /// <returns></returns>
        private IEnumerable<IDbCommand> GetInternalCommands(IDbCommand mainCommand, bool returnMainCommandItself)
        {
            // The body runs lazily, only as the caller enumerates. When the main command is
            // yielded, its semicolons stay masked while the caller holds it. The finally block
            // restores them once the caller moves on or disposes the enumerator, before the text
            // is split below.
            if (returnMainCommandItself)
            {
                mainCommand.CommandText = mainCommand.CommandText.Replace(";", "--;");
                try
                {
                    yield return mainCommand;
                }
                finally
                {
                    mainCommand.CommandText = mainCommand.CommandText.Replace("--;", ";");
                }
            }

            // Only the segment between the first and second semicolon becomes the follow-up
            // command; a text ending in a lone semicolon leaves a blank segment and yields no
            // extra command.
            string[] temp = mainCommand.CommandText.Split(';');
            if (temp.Length > 1 && temp[1].Trim() != string.Empty)
            {
                // The follow-up command comes from the ServiceCommand's own accessor when there is
                // one, and shares the main command's connection and transaction.
                IDbCommand internalCommand = mainCommand is ServiceCommand ?
                    (mainCommand as ServiceCommand).Accessor.CreateCommand() : this.CreateCommand();
                internalCommand.CommandText = temp[1];
                internalCommand.Connection = mainCommand.Connection;
                internalCommand.Transaction = mainCommand.Transaction;
                IDbDataParameter selectParam;
                // Copies the leading parameters whose names end in _KeyParam and stops at the
                // first that does not, so key parameters must come first in the main command's
                // list to reach the follow-up query.
                foreach (IDbDataParameter parameter in mainCommand.Parameters)
                {
                    if (parameter.ParameterName.EndsWith("_KeyParam"))
                    {
                        selectParam = internalCommand.CreateParameter();
                        RenlaRa.Utils.DataAccessorUtil.MakeCloneOfParameter(parameter, selectParam);
                        internalCommand.Parameters.Add(selectParam);
                    }
                    else
                    {
                        break;
                    }
                }
                yield return internalCommand;
            }
        }

        private void Adapter_RowUpdating(object sender, System.Data.OracleClient.OracleRowUpdatingEventArgs e)
        {
            base.Adapter_RowUpdating(sender, e);
            // Prefixes each semicolon with --, commenting out the rest of that line so the update
            // runs without the trailing statement.
            e.Command.CommandText = e.Command.CommandText.Replace(";", "--;");
        }

        private void Adapter_RowUpdated(object sender, System.Data.OracleClient.OracleRowUpdatedEventArgs e)
        {
            base.Adapter_RowUpdated(sender, e);
            e.Command.CommandText = e.Command.CommandText.Replace("--;", ";");
            System.Data.IDbDataAdapter adapter = sender as System.Data.IDbDataAdapter;
            // The follow-up select runs only for insert and update commands that reported no
            // errors.
            if ((e.Command == adapter.UpdateCommand || 
                e.Command == adapter.InsertCommand) && e.Errors == null)
            {
                // Passing false skips the main command and yields just the follow-up select.
                foreach (IDbCommand selectCommand in GetInternalCommands(e.Command, false))
                {
                    using (System.Data.OracleClient.OracleDataAdapter selectAdapter = new System.Data.OracleClient.OracleDataAdapter())
                    {
                        selectAdapter.SelectCommand = (System.Data.OracleClient.OracleCommand)selectCommand;
                        using (System.Data.DataTable sampleTable = new System.Data.DataTable())
                        {
                            selectAdapter.Fill(sampleTable);
                            if (sampleTable.Rows.Count > 0)
                            {
                                // Only the first returned row is copied, and its values land in
                                // the row being updated.
                                RenlaRa.Utils.DBUtil.CopyDataRow(sampleTable.Rows[0], e.Row);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// http://www.codeproject.com/Articles/48086/SqlServer-T-SQL-Paging-without-Row-Constructor#download
        /// </summary>
        /// <param name="selectQuery"></param>
        /// <param name="sortedBy"></param>
        /// <param name="isSortingTypeAscending"></param>
        /// <param name="pageNumber"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        internal override string GeneratePagingQuery(string selectQuery, string sortedBy,
            bool isSortingTypeAscending, int pageNumber, int pageSize, long? totalRecords)
        {
            // A sort column is required because the ROWNUM window depends on the order.
            if (sortedBy.Trim() == string.Empty)
            {
                throw new Exception("[UC] Sorted Column should be defined");
            }

            string descOrder = (isSortingTypeAscending ? " ASC " : " DESC ");

            // For pageNumber 3 and pageSize 10, startRecordNo is 30 and stopRecordNo 21, so rows
            // 21 through 30 are returned; page numbers start at 1.
            long startRecordNo = (pageNumber) * pageSize;
            long stopRecordNo = startRecordNo - pageSize + 1;
            // The direction is appended after each comma-separated column, so "A,B" ascending
            // becomes "A ASC ,B ASC ".
            string sqlQuery = string.Format("{0} order by {1} ", 
                selectQuery, (sortedBy.Replace(",", descOrder + ",") + descOrder));

            // ROWNUM is taken in a wrapping select after the inner query is sorted, so numbering
            // follows the requested order.
            return string.Format(@"Select * from 
                (
                    select query1.*,rownum as row_num from
                    (
                        {0}
                    ) query1
                ) where row_num >= {1} and row_num <= {2}", sqlQuery, stopRecordNo, startRecordNo);
        }
    }
}
