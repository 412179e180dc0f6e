/*
 * Adapts the shared DataAccessor to SQL Server, with sysobjects and syscolumns catalog queries,
 * @-prefixed parameters, SqlClient objects and paging built from three nested TOP queries.
 * RowUpdating masks semicolons so that an insert or update runs on its own. RowUpdated restores
 * them and, after a successful insert or update, runs the statement after the first semicolon on
 * the same command, copying its first row back into the updated DataRow.
 */
using System;
using RenlaRa.Common;
using System.Data;

namespace RenlaRa.DataAccessLayer
{
    public class SQLServerDataAccessor : DataAccessor
    {
        internal override string QUERY_Table
        {
            get { return "SELECT Name " + " FROM  sysobjects WHERE (xtype = 'u')"; }
        }

        internal override string QUERY_View
        {
            // Views whose names begin with SYS are left out.
            get { return "SELECT  Name FROM sysobjects " +
                "WHERE (xtype = 'v') AND (SUBSTRING(name, 1, 3) <> 'SYS') "; }
        }

        internal override string QUERY_TableColumn
        {
            get
            {
                // Lists the columns of user tables and views together, with syscolumns.xtype as
                // the type code.
                return
                    @"SELECT " +
                    @"    dbo.sysobjects.name AS Table_Name, " +
                    @"dbo.syscolumns.name AS ColumnName, " +
                    @"dbo.syscolumns.xtype AS TypeCode," +
                    @"dbo.syscolumns.length AS Length " +
                    @"FROM dbo.sysobjects " +
                    @"INNER JOIN dbo.syscolumns ON dbo.sysobjects.id = dbo.syscolumns.id " +
                    @"WHERE      (dbo.sysobjects.xtype = 'u' OR " +
                    @" dbo.sysobjects.xtype = 'v') ";
            }
        }

        protected override System.Data.DataTable GetRelationInfo()
        {
            string connectionString = string.Format("Provider=SQLOLEDB;{0}", m_sConnectionURL);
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
            // Unlike the Oracle accessor, this keeps every foreign-key row the provider returns.
            return relationTable;
        }

        public override string DBNow
        {
            get { return "getDate()"; }
        }

        public SQLServerDataAccessor(string sAccessorName, string sConnectionURL) : this (sAccessorName, sConnectionURL, true)
        {
        }

        public SQLServerDataAccessor(string sAccessorName, string sConnectionURL, bool validationRequired)
            : base(sAccessorName, sConnectionURL, validationRequired)
        {
        }

        /// <summary>
        /// For a type code of 165 or 173 the name gains a "short" prefix, so "blob" becomes
        /// "shortblob"; any other code returns it unchanged.
        /// </summary>
        internal override string AdjustUDType4BinaryField(int intTypeCode, string strUDType)
        {
            if (intTypeCode == 173 || intTypeCode == 165/*type code 173 is user-defined type and 165 is varbinary*/)
                strUDType = "short" + strUDType;
            return strUDType;
        }

        public override string GetParameterName(string paramName)
        {
            // For paramName Id this gives @Id.
            return string.Concat("@", paramName);
        }

        public override IDbCommand CreateCommand()
        {
            return new System.Data.SqlClient.SqlCommand();

        }

        internal override IDbDataAdapter CreateDataAdapter()
        {
            System.Data.SqlClient.SqlDataAdapter Adapter = new System.Data.SqlClient.SqlDataAdapter();
            Adapter.RowUpdating += new System.Data.SqlClient.SqlRowUpdatingEventHandler(Adapter_RowUpdating);
            Adapter.RowUpdated += new System.Data.SqlClient.SqlRowUpdatedEventHandler(Adapter_RowUpdated);
            return Adapter; 
        }

        public override IDataParameter GetParameter(string name, string type)
        {
            // The type name is looked up in FreeHash.SQLDBType, parsed as an integer and cast to
            // SqlDbType, with size 0.
            return new System.Data.SqlClient.SqlParameter(name, (System.Data.SqlDbType)int.Parse(FreeHash.SQLDBType[type]), 0);
        }

        protected override IDbConnection CreateConnection()
        {
            System.Data.SqlClient.SqlConnection conn =
                    new System.Data.SqlClient.SqlConnection(m_sConnectionURL);
            conn.StateChange += new StateChangeEventHandler(Connection_StateChange);
            return conn;
        }

        private void Adapter_RowUpdating(object sender, System.Data.SqlClient.SqlRowUpdatingEventArgs e)
        {
            base.Adapter_RowUpdating(sender, e);
            // Masks each semicolon with a -- prefix, so the text after it on that line is
            // commented out while the adapter runs the update.
            e.Command.CommandText = e.Command.CommandText.Replace(";", "--;");
        }

        private void Adapter_RowUpdated(object sender, System.Data.SqlClient.SqlRowUpdatedEventArgs e)
        {
            base.Adapter_RowUpdated(sender, e);
            e.Command.CommandText = e.Command.CommandText.Replace("--;", ";");
            System.Data.SqlClient.SqlDataAdapter adapter = sender as System.Data.SqlClient.SqlDataAdapter;
            // The follow-up select runs only when the row was inserted or updated without errors.
            if ((e.Command == adapter.UpdateCommand || e.Command == adapter.InsertCommand) && e.Errors == null)
            {
                // Both the adapter's SelectCommand and the full command text are saved so the
                // finally block can put them back even if the select fails.
                System.Data.SqlClient.SqlCommand oldSelectCommand = adapter.SelectCommand;
                string oldCommand = e.Command.CommandText;
                string[] temp = e.Command.CommandText.Split(';');
                if (temp.Length > 1 && temp[1].Trim() != string.Empty)
                {
                    // Reuses the same command, with its parameters, connection and transaction, by
                    // swapping in just the segment between the first and second semicolons.
                    e.Command.CommandText = temp[1];
                    try
                    {
                        using (System.Data.SqlClient.SqlDataAdapter selectAdapter = new System.Data.SqlClient.SqlDataAdapter())
                        {
                            selectAdapter.SelectCommand = e.Command;
                            using (System.Data.DataTable sampleTable = new System.Data.DataTable())
                            {
                                selectAdapter.Fill(sampleTable);
                                if (sampleTable.Rows.Count > 0)
                                {
                                    RenlaRa.Utils.DBUtil.CopyDataRow(sampleTable.Rows[0], e.Row);
                                }
                            }
                        }
                    }
                    finally
                    {
                        adapter.SelectCommand = oldSelectCommand;
                        // Restoring the full text matters because the adapter reuses this command
                        // for the next row.
                        e.Command.CommandText = oldCommand;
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
            // A sort column is required, since TOP-based paging depends on a defined order.
            if (sortedBy.Trim() == string.Empty)
            {
                throw new Exception("[UC] Sorted Column should be defined");
            }

            string descOrder = (isSortingTypeAscending ? " ASC " : " DESC ");
            // ascOrder is the reverse of the requested direction despite its name; it flips the
            // middle query.
            string ascOrder = (!isSortingTypeAscending ? " ASC " : " DESC ");

            // Drops everything up to and including the first Select, ignoring case, so "select a
            // from t" leaves " a from t" for the TOP clause to prefix.
            string selectFromClause = selectQuery.Substring(selectQuery.IndexOf("Select", StringComparison.InvariantCultureIgnoreCase) + "Select".Length);
            // For pageNumber 3, pageSize 10 and totalRecords 25, startRecordNo is 30 and
            // lastPageSize is max(0, 25 - 20) = 5; with no total, or a total of 30 or more,
            // lastPageSize stays 10.
            long startRecordNo = (pageNumber) * pageSize;
            // the last page holds only what is left of the total
            long lastPageSize = (totalRecords.HasValue && totalRecords.Value < startRecordNo) ? Math.Max(0, totalRecords.Value - (startRecordNo - pageSize)) : pageSize;

            // Takes the first startRecordNo rows in the requested order.
            string sqlQuery = string.Format("Select Top {0} {1} order by {2} ", startRecordNo, selectFromClause,
                (sortedBy.Replace(",", descOrder + ",") + descOrder));

            // Reverses the order and keeps lastPageSize rows, the tail of those rows, which is
            // rows 21 to 25 in the example above.
            string query2 = string.Format("Select Top {0} * from ({1}) as firstQuery order by {2} ", lastPageSize, sqlQuery,
                (sortedBy.Replace(",", ascOrder + ",") + ascOrder));

            // Puts that page back into the requested order.
            return string.Format("Select Top {0} * from ({1}) as secondQuery order by {2} ", pageSize, query2,
                (sortedBy.Replace(",", descOrder + ",") + descOrder));
        }
    }
}
