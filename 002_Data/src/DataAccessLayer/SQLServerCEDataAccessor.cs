/*
 * Implements the DataAccessor contract for SQL Server Compact: schema queries over
 * INFORMATION_SCHEMA, SqlCe commands, adapters and connections, "@"-prefixed parameters, and
 * row_number paging. A command text may hold a second statement after a semicolon. While the main
 * statement runs, each semicolon is turned into "--;" so the rest of that line becomes a SQL
 * comment. After an insert or update succeeds, the second statement runs as its own select, and
 * its first row is copied back into the updated DataRow. The RowUpdating and RowUpdated handlers,
 * together with GetInternalCommands, carry out this rewrite-and-restore sequence.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlServerCe;


using RenlaRa.Common;
using RenlaRa.Utils;
using RenlaRa.Logging;
using System.Data.SqlClient;

namespace RenlaRa.DataAccessLayer
{
	public class SQLServerCEDataAccessor : DataAccessor
	{
		#region ctors
		
		public SQLServerCEDataAccessor( string sAccessorName, string sConnectionURL ) :  this(sAccessorName,sConnectionURL,true)
		{
		}

		public SQLServerCEDataAccessor( string sAccessorName, string sConnectionURL, bool validationRequired ) :  base(sAccessorName,sConnectionURL,validationRequired)
		{
			
		}

		#endregion
		#region Query properties
        internal  override string QUERY_Table
        {
            get { return "SELECT TABLE_NAME AS Name "
                    + " FROM  INFORMATION_SCHEMA.TABLES"; 
            }
        }

        internal  override string QUERY_View
        {
            // The condition 1=2 is always false, so this returns an empty result that has only the
            // Name column.
            get { return "SELECT TABLE_NAME AS Name "
                   + " FROM  INFORMATION_SCHEMA.TABLES where 1=2"; 
            }
        }


        internal  override string QUERY_TableColumn
        {

            get
            {
                // TypeCode is the constant 1 for every column rather than being read from the
                // schema.
                return 
                    "SELECT     Table_Name, COLUMN_NAME AS ColumnName,1 as TypeCode, CHARACTER_MAXIMUM_LENGTH AS Length "
                + "FROM INFORMATION_SCHEMA.COLUMNS ";
            }
        }
        protected override DataTable GetRelationInfo()
        {
            // Joins each foreign-key constraint to its referenced key through KEY_COLUMN_USAGE
            // twice, matching ORDINAL_POSITION so that columns of a composite key pair up in
            // order.
            string sql =
            string.Format(@"
SELECT        refcons.CONSTRAINT_NAME AS FK_NAME ,refcons.CONSTRAINT_TABLE_NAME AS FK_TABLE_NAME
				,refcons.UNIQUE_CONSTRAINT_TABLE_NAME AS PK_TABLE_NAME
				, fkconsColunms.COLUMN_NAME AS FK_COLUMN_NAME, pkconsColunms.COLUMN_NAME AS PK_COLUMN_NAME
FROM            INFORMATION_SCHEMA.REFERENTIAL_CONSTRAINTS refcons
inner join INFORMATION_SCHEMA.KEY_COLUMN_USAGE fkconsColunms
on refcons.CONSTRAINT_NAME =  fkconsColunms.CONSTRAINT_NAME

inner join INFORMATION_SCHEMA.KEY_COLUMN_USAGE pkconsColunms
on refcons.UNIQUE_CONSTRAINT_NAME =  pkconsColunms.CONSTRAINT_NAME 
and fkconsColunms.ORDINAL_POSITION = pkconsColunms.ORDINAL_POSITION");

            return doExecuteFillQuery(sql,false);
        }
		#endregion Query properties

        public override string DBNow
        {
            get { return "getDate()"; }
        }
        internal override string AdjustUDType4BinaryField(int intTypeCode, string strUDType)
        {
            // Prefixes "short" to the type name for these two codes and returns every other type
            // name unchanged.
            if (intTypeCode == 173 || intTypeCode == 165)//varbinary,binary
                strUDType = "short" + strUDType;
            return strUDType;
        }

		public override string GetParameterName(string paramName)
		{
			return "@" + paramName;
		}

		#region internal methods 
		
		public override IDbCommand CreateCommand()
		{
			return new SqlCeCommand();
		}
		internal override IDbDataAdapter CreateDataAdapter()
		{
			SqlCeDataAdapter adapter = new SqlCeDataAdapter();
			adapter.RowUpdating += new SqlCeRowUpdatingEventHandler(Adapter_RowUpdating);
			adapter.RowUpdated += new SqlCeRowUpdatedEventHandler(Adapter_RowUpdated);
			return adapter;
		}

		public override IDataParameter GetParameter(string name, string type)
		{
			// Looks up the type name in FreeHash.SQLDBType, parses the result as an integer, casts
			// it to SqlDbType, and uses size 0.
			return new SqlCeParameter(name,(System.Data.SqlDbType)Int32.Parse(FreeHash.SQLDBType[type]),0);
		}

		protected	override IDbConnection CreateConnection()
		{
			// The connection string may contain a {0} placeholder, which is filled with the
			// application base directory.
			SqlCeConnection connection = new SqlCeConnection(string.Format(m_sConnectionURL, System.AppDomain.CurrentDomain.BaseDirectory));
			connection.StateChange += new StateChangeEventHandler(Connection_StateChange);
			return connection;
		}

		private void Adapter_RowUpdating(object sender, SqlCeRowUpdatingEventArgs e)
		{
            base.Adapter_RowUpdating(sender, e); 
			// Runs after the base handler, so only the first statement executes with the update.
			// Text after each semicolon, up to the end of its line, becomes a SQL comment.
			e.Command.CommandText = e.Command.CommandText.Replace(";", "--;");
		}
        private IEnumerable<IDbCommand> GetInternalCommands(IDbCommand mainCommand, bool returnMainCommandItself)
        {
            if (returnMainCommandItself)
            {
                try
                {
                    // The finally block undoes this rewrite once the caller moves past the yielded
                    // command, so the shared command is not left altered.
                    mainCommand.CommandText = mainCommand.CommandText.Replace(";", "--;");
                    yield return mainCommand;
                }
                finally
                {
                    mainCommand.CommandText = mainCommand.CommandText.Replace("--;", ";");
                }
            }
            // Only the segment after the first semicolon is used, and any further segments are
            // ignored. A blank second segment produces no extra command.
            string[] sqls = mainCommand.CommandText.Split(new char[] { ';' });
            if (sqls.Length > 1 && sqls[1].Trim() != string.Empty)
            {
                // The new command uses the same connection and transaction, so it sees the row
                // just written.
                IDbCommand cmd = mainCommand is ServiceCommand ? ((ServiceCommand)mainCommand).Accessor.CreateCommand() : this.CreateCommand();
                cmd.CommandText = sqls[1];
                cmd.Connection = mainCommand.Connection;
                cmd.Transaction = mainCommand.Transaction;
                foreach (IDbDataParameter p in mainCommand.Parameters)
                {
                    // Copies parameters only while their names end with "_KeyParam", and stops at
                    // the first one that does not, so key parameters must come first in the
                    // collection.
                    if (p.ParameterName.EndsWith("_KeyParam"))
                    {
                        IDbDataParameter newP = cmd.CreateParameter();
                        DataAccessorUtil.MakeCloneOfParameter(p, newP);
                        cmd.Parameters.Add(newP);
                    }
                    else
                        break;
                }
                yield return cmd;
            }
        }
        public override IEnumerable<IDbCommand> GetInternalCommands(IDbCommand mainCommand)
        {
            return GetInternalCommands(mainCommand, true);
        }
        private void Adapter_RowUpdated(object sender, SqlCeRowUpdatedEventArgs e)
        {
            base.Adapter_RowUpdated(sender, e);
            // Restores the semicolons before building the follow-up command, because
            // GetInternalCommands splits on ";".
            e.Command.CommandText = e.Command.CommandText.Replace("--;", ";");
            IDbDataAdapter adp = sender as IDbDataAdapter;
            // Follow-up selects run only for the adapter's insert or update command, and only when
            // that row reported no error.
            if ((e.Command == adp.UpdateCommand || e.Command == adp.InsertCommand) && e.Errors == null)
            {
                foreach (IDbCommand cmd in GetInternalCommands(e.Command, false))
                {
                    using (SqlCeDataAdapter innerAdp = new SqlCeDataAdapter())
                    {
                        innerAdp.SelectCommand = (SqlCeCommand)cmd;
                        using (DataTable dt = new DataTable())
                        {
                            innerAdp.Fill(dt);
                            if (dt.Rows.Count > 0)
                            {
                                // Only the first returned row is copied into the DataRow being
                                // updated.
                                DBUtil.CopyDataRow(dt.Rows[0], e.Row);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pages are numbered from 1. For example, pageNumber 3 and pageSize 10 give firstRow 30
        /// and lastRow 21, so rows 21 to 30 are returned. totalRecords is not used.
        /// </summary>
        internal override string GeneratePagingQuery(string selectQuery, string sortedBy, bool isSortingTypeAscending, int pageNumber, int pageSize, long? totalRecords)
        {
            if (sortedBy.Trim() == string.Empty)
            {
                throw new Exception("[UC] Sorted Column should be defined");
            }
            string sortSuffix = isSortingTypeAscending ? " ASC " : " DESC ";

            long firstRow = pageNumber * pageSize;
            long lastRow = firstRow - pageSize + 1;

            string query = @"Select * from 
                (
                    select query1.*,row_number() over(order by {0}) as row_num  from
                    (
                        {1}
                    ) query1
                ) query2 where row_num >= {2} and row_num <= {3}";
            
               // The sort direction is added after each column: "A,B" sorted ascending becomes "A
               // ASC ,B ASC ".
               return string.Format(query, sortedBy.Replace(",", sortSuffix + ",") + sortSuffix, selectQuery, lastRow,  firstRow);
           
        }
        #endregion

    }
}
