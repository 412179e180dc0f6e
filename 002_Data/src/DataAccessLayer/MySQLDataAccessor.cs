/*
 * MySQL dialect of DataAccessor. It builds MySql.Data commands, adapters, connections and
 * parameters, quotes names with backticks and prefixes parameters with '?'. Tables, views, columns
 * and foreign keys are read from information_schema for the database named in the connection
 * string. Its adapter handlers let an insert or update carry a trailing select: the text after the
 * first semicolon is commented out while the row is written, then restored and run on its own to
 * refresh the row. Paging uses LIMIT with SQL_CALC_FOUND_ROWS.
 */
namespace RenlaRa.DataAccessLayer
{
    using System;
    using System.Data;

    using RenlaRa.Common;
    using RenlaRa.Utils;
    using RenlaRa.Logging;

    using MySql.Data.MySqlClient;
    using System.Data.Common;

    public class MySQLDataAccessor : DataAccessor
    {
        /// <summary>
        /// Schema filter for each information_schema query, taken from the 'database' key of the
        /// connection string.
        /// </summary>
        private string schemaName = string.Empty;

        public MySQLDataAccessor(string sAccessorName, string sConnectionURL)
            :this(sAccessorName, sConnectionURL, true)
        {
        }

        public MySQLDataAccessor(string sAccessorName, string sConnectionURL, bool validationRequired)
            : base(sAccessorName, sConnectionURL, validationRequired)
        {
            schemaName = StringProcessor.GetValueFromConnetionString(sConnectionURL, "database");
        }

        
        public override string GetParameterName(string paramName)
        {
            return "?"+paramName;
        }

        public override string GetEnclosedDbObject(string dbObjectName)
        {
            return string.Format("`{0}`", dbObjectName);
        }
        #region DataAccessor Members

        public override IDbCommand CreateCommand()
        {
            return new MySqlCommand();
        }

        internal override IDbDataAdapter CreateDataAdapter()
        {
            MySqlDataAdapter adapter = new MySqlDataAdapter();
			
                    
            adapter.RowUpdating += new MySqlRowUpdatingEventHandler(Adapter_RowUpdating);
			adapter.RowUpdated += new MySqlRowUpdatedEventHandler(Adapter_RowUpdated);

			return adapter;
        }

        public override IDataParameter GetParameter(string name, string type)
        {
            // The type name is looked up in FreeHash.MYSQLDBType, parsed as an integer and cast to
            // MySqlDbType; the size is 0.
            return new MySqlParameter(name, (MySqlDbType) int.Parse(FreeHash.MYSQLDBType[type]), 0);
        }

        protected override IDbConnection CreateConnection()
        {
            MySqlConnection connection = new MySqlConnection(m_sConnectionURL);
            // Routes connection state changes to the base class handler.
            connection.StateChange += new StateChangeEventHandler(Connection_StateChange);

            return connection;
        }
        #endregion
        
        internal override string QUERY_Table
        {
            get 
            {
                return string.Format (@"select TABLE_NAME as 'Name' from information_schema.tables
	                                        where Table_Schema = '{0}' and Table_Type = 'BASE TABLE'", schemaName); 
            }
        }

        internal override string QUERY_View
        {
            get 
            {
                return string.Format(@"select TABLE_NAME as 'Name' from information_schema.tables
	                                        where Table_Schema = '{0}' and Table_Type = 'VIEW'", schemaName); 
            }
        }

        internal override string QUERY_TableColumn
        {
            get 
            { 
                // Each column gets TypeCode 1 and its character length, which information_schema
                // leaves null for non-character types.
                return string.Format(@"select Table_Name,Column_Name as ColumnName,
		                                1 as TypeCode, CHARACTER_MAXIMUM_LENGTH as Length				
	                                 from information_schema.columns
                                     where Table_Schema = '{0}'", schemaName); 
            }
        }

        protected override System.Data.DataTable GetRelationInfo()
        {
            // One row per foreign-key column: the join matches each constraint to its key columns,
            // so a two-column key yields two rows.
            string SQLString = string.Format(@"
select rc.CONSTRAINT_SCHEMA as 'DatabaseName', rc.CONSTRAINT_NAME as 'FK_NAME'
	,rc.TABLE_NAME as 'FK_TABLE_NAME', rc.REFERENCED_TABLE_NAME as 'PK_TABLE_NAME'
    ,kcu.COLUMN_NAME as 'FK_COLUMN_NAME', kcu.REFERENCED_COLUMN_NAME as 'PK_COLUMN_NAME'
    
    from information_schema.referential_constraints rc
    inner join information_schema.key_column_usage kcu
    	on rc.CONSTRAINT_SCHEMA = kcu.CONSTRAINT_SCHEMA
        	and rc.CONSTRAINT_NAME = kcu.CONSTRAINT_NAME
            and rc.TABLE_NAME = kcu.TABLE_NAME
            and rc.REFERENCED_TABLE_NAME = kcu.REFERENCED_TABLE_NAME    
     where rc.CONSTRAINT_SCHEMA = '{0}'", schemaName);

            return base.doExecuteFillQuery(SQLString, false);
		}
        
        public override string DBNow
        {
            get
            {
                return "NOW()";
            }
        }

        void Adapter_RowUpdating(object sender, MySqlRowUpdatingEventArgs e)
        {
            base.Adapter_RowUpdating(sender, e);
            if (e.Command.CommandText.Contains(";")) e.Command.CommandText = e.Command.CommandText.Replace(";", "/*;") + "*/";
        }

        void Adapter_RowUpdated(object sender, MySqlRowUpdatedEventArgs e)
        {
            base.Adapter_RowUpdated(sender, e);
            // Undoes the rewrite from Adapter_RowUpdating so the command text is whole again for
            // the next row.
            e.Command.CommandText = StringProcessor.RightTrim(e.Command.CommandText.Replace("/*;", ";"), "*/");

            var mainAdapter = sender as MySqlDataAdapter;

            if (e.Command == mainAdapter.UpdateCommand || e.Command == mainAdapter.InsertCommand)
            {
                if (e.Errors == null)
                {
                    MySqlCommand select = mainAdapter.SelectCommand;

                    string strCommandText = e.Command.CommandText;

                    string[] splitQueries = e.Command.CommandText.Split(';');

                    // Only the text between the first and second semicolons is run, and an empty
                    // or missing part skips the refresh.
                    if (splitQueries.Length > 1 && splitQueries[1].Trim() != string.Empty)
                        try
                        {
                            e.Command.CommandText = splitQueries[1];

                            using (var adapter = new MySqlDataAdapter())
                            {
                                // The same command object is borrowed for the select, so it uses
                                // the parameters just bound for this row.
                                adapter.SelectCommand = e.Command;
                                using (var dt = new DataTable())
                                {
                                    adapter.Fill(dt);

                                    if (dt.Rows.Count > 0)
                                        DBUtil.CopyDataRow(dt.Rows[0], e.Row);
                                }
                            }
                        }
                        finally
                        {
                            // Restores the select command and the full text even when the select
                            // fails.
                            mainAdapter.SelectCommand = select;
                            e.Command.CommandText = strCommandText;
                        }
                }
            }
        }
        
        internal override string GeneratePagingQuery(string selectQuery, string sortedBy, bool isSortingTypeAscending, int pageNumber, int pageSize, long? totalRecords)
        {
            // SQL_CALC_FOUND_ROWS goes after the first 'Select', matched without regard to case,
            // so FOUND_ROWS() can later report the total that ignores LIMIT.
            selectQuery = selectQuery.Insert(selectQuery.IndexOf("Select", System.StringComparison.InvariantCultureIgnoreCase) + "Select".Length, "  SQL_CALC_FOUND_ROWS  ");

            string sortingOrder = isSortingTypeAscending ? " ASC " : " DESC ";

            // For page 3 of size 10, endRow is 30 and startRow 21, giving 'limit 20,10'. Each
            // comma in sortedBy gets the sort order, so 'name,id' ascending becomes 'name ASC ,id
            // ASC '.
            long endRow = (pageNumber * pageSize);
            long startRow = endRow - pageSize + 1;

            return string.Format(@"{0} order by {1} 
                   limit {2},{3}; ", selectQuery, sortedBy.Replace(",", sortingOrder + ",") + sortingOrder, startRow - 1, pageSize);

        }
    }
}
