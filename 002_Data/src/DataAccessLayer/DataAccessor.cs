/*
 * Provides an abstract base for database access that builds SQL commands, a schema image and
 * per-thread transactions on top of provider-specific subclasses. Subclasses supply connections,
 * commands, parameters, adapters and catalog queries. From a field collection the base generates
 * update, insert, delete and select commands, caches one template per table or view and action in
 * htCommandsList, and always hands out clones of it. Each adapter or DACommand it builds pairs
 * commands on a fresh connection with twin commands on the per-thread TransactionConnection.
 * Transaction state lives in ThreadUtil.Instance under keys suffixed with the accessor name, so
 * each thread and accessor pair gets its own; Transaction begins it lazily, and Commit or Rollback
 * closes the connection and clears the transaction slot. Schema images read object names from a
 * catalog query, fill each object's schema into a DataSet, rename name clashes to "accessor-name",
 * then add relations and UD type tags.
 */
using System;
using System.Text;
using System.Data;
using System.Data.OracleClient;
using System.Collections;
using System.Collections.Generic;
using RenlaRa.Common;
using RenlaRa.Utils;

namespace RenlaRa.DataAccessLayer
{
    /// <summary>
    /// Subclasses fix the provider through the abstract members. All SQL text in the base goes
    /// through GetEnclosedDbObject and GetParameterName, so a subclass that overrides those two
    /// controls quoting and placeholder syntax everywhere.
    /// </summary>
    public abstract class DataAccessor
    {
        /// <summary>
        /// Cache for DatabaseImage, built by GenerateTablesImage on first read and never rebuilt
        /// afterwards.
        /// </summary>
        protected DataSet m_dataBaseImage = null;
        /// <summary>
        /// Besides naming the accessor, this value suffixes every per-thread transaction slot key,
        /// names the generated DataSets and prefixes renamed duplicate tables as "name-table".
        /// </summary>
        protected string m_sAccessorName;
        protected string m_sConnectionURL;
        
        /// <summary>
        /// Column names read from catalog query results: Name comes from QUERY_Table and
        /// QUERY_View, while Table_Name, ColumnName and TypeCode come from QUERY_TableColumn.
        /// </summary>
        private const string COLUMN_TableName = "Table_Name";
        private const string COLUMN_ColummnName = "ColumnName";
        private const string COLUMN_Name = "Name";
        private const string COLUMN_TypeCode = "TypeCode";

        /// <summary>
        /// Catalog queries a subclass must supply. QUERY_Table and QUERY_View must return a Name
        /// column; QUERY_TableColumn must return Table_Name, ColumnName and a numeric TypeCode.
        /// </summary>
        internal abstract string QUERY_Table { get; }
        internal abstract string QUERY_View { get; }
        internal abstract string QUERY_TableColumn { get; }
        /// <summary>
        /// SQL expression text that is pasted verbatim into the soft-delete update built by
        /// Create_DeleteIDbCommand.
        /// </summary>
        public abstract string DBNow { get; }

        /// <summary>
        /// Command template cache. Keys are the lowercased table or view name plus the action and,
        /// except for select, the forAdapter flag, for example "orders_Update_True". Values are
        /// private templates that are only ever copied out, never returned.
        /// </summary>
        protected Hashtable htCommandsList = new Hashtable();

        /// <summary>
        /// When validationRequired is true, opens and immediately closes one connection, so a bad
        /// connection URL fails here rather than at first use.
        /// </summary>
        protected internal DataAccessor(string sAccessorName, string sConnectionURL, bool validationRequired)
        {
            m_sAccessorName = sAccessorName;
            m_sConnectionURL = sConnectionURL;
            if (validationRequired == true)
            {
                IDbConnection conn = this.CreateConnection();
                try
                {
                    conn.Open();
                    conn.Close();
                }
                catch (Exception ex)
                {
                    // Logger.Write returns the exception to throw, so logging and rethrowing
                    // happen in one statement; the same pattern is used throughout the class.
                    throw Logging.Logger.Write("Accessor Name:"+sAccessorName, ex);
                }
            }            
        }
        /// <summary>
        /// Always validates the connection.
        /// </summary>
        protected internal DataAccessor(string sAccessorName, string sConnectionURL):this(sAccessorName, sConnectionURL,true)
        {

        }
        /// <summary>
        /// With the default bracket quoting, "Orders" becomes "Select tblMain.* from [Orders]
        /// tblMain"; GenerateImage uses this text to read each object's schema.
        /// </summary>
        public string Create_SelectQueryString(string strViewName)
        {
            return String.Format("Select tblMain.* from {0} tblMain", GetEnclosedDbObject(strViewName));
        }

        /// <summary>
        /// Rows must carry the columns PK_TABLE_NAME, FK_TABLE_NAME, FK_NAME, PK_COLUMN_NAME and
        /// FK_COLUMN_NAME, which GetSeletedFKTables and BuildRelations read.
        /// </summary>
        protected abstract DataTable GetRelationInfo();
        /// <summary>
        /// Returns the relation rows for one parent table, keeping for each child table only the
        /// first foreign key name met. If Orders references Customers through FK_A and then FK_B,
        /// only the FK_A rows are kept. A composite key keeps all of its rows because they share
        /// one FK_NAME. No match gives an empty array.
        /// </summary>
        private static DataRow[] GetSeletedFKTables(DataTable dtRelations, string strPKTableName)
        {
            Hashtable htFKTables = new Hashtable();
            ArrayList arrFKLinkRows = new ArrayList();
            foreach(DataRow dr in dtRelations.Select(String.Format("PK_TABLE_NAME='{0}'", strPKTableName)))
            {
                string fkTableName = dr["FK_TABLE_NAME"].ToString();
                string fkName = dr["FK_NAME"].ToString();
                if (htFKTables.Contains(fkTableName) == false)
                {
                    DataRow[] fkTableLinkRows = dtRelations.Select(String.Format("PK_TABLE_NAME='{0}' and FK_NAME='{1}'", strPKTableName,fkName));
                    htFKTables.Add(fkTableName, fkTableLinkRows);
                    arrFKLinkRows.AddRange(fkTableLinkRows);
                }
            }
            DataRow[] drFinalTable = new DataRow[0];
            // The array element type is taken from the first row, which is why the list is only
            // converted when it has at least one row; the result is then cast to DataRow[].
            if (arrFKLinkRows.Count > 0) drFinalTable = (DataRow[])arrFKLinkRows.ToArray(arrFKLinkRows[0].GetType());
            return drFinalTable;
        }
        /// <summary>
        /// Treats every table in ds as a parent and adds one DataRelation per child table found in
        /// dtRelationsInfo, pairing the parent and child columns row by row. Relation names come
        /// from StringProcessor.RelationName, and a name already present is skipped, so running it
        /// again adds nothing new. Any failure is logged with the last parent and child names and
        /// rethrown; the finally block logs the same text on success too.
        /// </summary>
        protected void BuildRelations(DataSet ds, DataTable dtRelationsInfo, string accessorName)
        {
            string strPKTableName = "";
            string strFKTableName = "";

            string strPKRelTableName = "";
            string strFKRelTableName = "";

            try
            {
                foreach(DataTable dt in ds.Tables)
                {
                    strPKTableName = dt.TableName;
                    strPKRelTableName = dt.TableName;
                    // Tables renamed by GenerateImage look like "Sales-Orders": the part after the
                    // dash ("Orders") is used to look up the metadata, and the part before it
                    // ("Sales") must equal accessorName, otherwise the table belongs to another
                    // accessor and is skipped.
                    if (dt.ExtendedProperties.Contains("DuplicateName") == true)
                    {
                        strPKRelTableName = dt.TableName.Substring(dt.TableName.IndexOf('-') + 1);
                        string tableAccessorName = dt.TableName.Substring(0, dt.TableName.IndexOf('-'));
                        if (tableAccessorName != accessorName) continue;
                    }

                    DataRow[] drTables = GetSeletedFKTables(dtRelationsInfo, strPKRelTableName);
                    foreach(DataRow drTable in drTables)
                    {
                        string fkTableName = drTable["FK_TABLE_NAME"].ToString();
                        string fkName = drTable["FK_NAME"].ToString();
                        strFKTableName = fkTableName;
                        //Check wheather table name is changed inorder to avoid duplicate table-name.
                        strFKRelTableName = String.Format("{0}-{1}", accessorName, fkTableName);
                        // Falls back to the plain child name when no "accessor-child" table exists
                        // for this accessor.
                        if (ds.Tables.Contains(strFKRelTableName) == false) strFKRelTableName = fkTableName;

                        string strRelationName = StringProcessor.RelationName(dt.TableName, strFKRelTableName);
                        if (ds.Relations.Contains(strRelationName)) continue;

                        // Fetches every column row of this one constraint; the rows' order pairs
                        // PKColumn[i] with FKColumn[i] for composite keys.
                        DataRow[] drRelationPKAndFK = dtRelationsInfo.Select(
                            String.Format("PK_TABLE_NAME='{0}' and FK_TABLE_NAME='{1}' and FK_NAME='{2}'", strPKRelTableName, fkTableName, fkName));

                        DataColumn[] PKColumn = new DataColumn[drRelationPKAndFK.Length];
                        DataColumn[] FKColumn = new DataColumn[drRelationPKAndFK.Length];

                        for(int Index = 0 ; Index < drRelationPKAndFK.Length ; Index++)
                        {
                            string pkColumnName = drRelationPKAndFK[Index]["PK_COLUMN_NAME"].ToString();
                            string fkColumnName = drRelationPKAndFK[Index]["FK_COLUMN_NAME"].ToString();
                            PKColumn[Index] = dt.Columns[pkColumnName];
                            // If the child table is not in ds, the Tables lookup yields null and
                            // the whole build ends in the catch block below, leaving the relations
                            // added so far in place.
                            FKColumn[Index] = ds.Tables[strFKRelTableName].Columns[fkColumnName];
                        }
                        ds.Relations.Add(strRelationName, PKColumn, FKColumn);
                    }
                }
            }
            catch(Exception ex)
            {
                throw Logging.Logger.Write(String.Format("AccessorName=[{2}] ParentTable=[{0}],ChildTable=[{1}]", strPKTableName, strFKTableName,accessorName), ex);
            }
            finally
            {
                Logging.Logger.Write(String.Format("AccessorName=[{2}] ParentTable=[{0}],ChildTable=[{1}]", strPKTableName, strFKTableName, accessorName));
            }
        }

        /// <summary>
        /// Default quoting wraps the name in square brackets, so "Orders" becomes "[Orders]"; a
        /// subclass overrides it for other quoting styles.
        /// </summary>
        public virtual string GetEnclosedDbObject(string dbObjectName)
        {
            return String.Format("[{0}]",dbObjectName);
        }


        /// <summary>
        /// Default yields only the main command; a subclass can override it to expand one command
        /// into several.
        /// </summary>
        public virtual IEnumerable<IDbCommand> GetInternalCommands(IDbCommand mainCommand)
        {
            yield return mainCommand;
        }

        /// <summary>
        /// Hook called by SetUDType only for columns whose mapped UD type is "binary"; it lets a
        /// subclass refine the type by the provider's type code. The default keeps "binary".
        /// </summary>
        internal virtual string AdjustUDType4BinaryField(int intTypeCode, string strUDType)
        {
            return strUDType;
        }
        /// <summary>
        /// Reads the column catalog and, for each column that exists in ds and has no UD type yet,
        /// stores FreeHash.UDType of its .NET type name under Constants.UD_TYPE. Because existing
        /// tags are kept, repeated calls keep the first value. A non-numeric TypeCode makes
        /// int.Parse throw, which is logged and rethrown; the connection is closed in finally
        /// either way.
        /// </summary>
        public void SetUDType(DataSet ds)
        {
            IDbCommand myCommand = CreateCommand();
            myCommand.CommandText = QUERY_TableColumn;
            myCommand.Connection = CreateConnection();
            myCommand.Connection.Open();
            IDataReader dr = null;
            try
            {
                dr = myCommand.ExecuteReader();
                while (dr.Read())
                {
                    string tableName = dr[COLUMN_TableName].ToString();
                    string columnName = dr[COLUMN_ColummnName].ToString();
                    int intTypeCode = int.Parse(dr[COLUMN_TypeCode].ToString());
                    // Maps catalog names to tables that GenerateImage renamed: with accessor
                    // "Sales", a row for "Orders" falls back to "Sales-Orders" when only that name
                    // exists.
                    if (!ds.Tables.Contains(tableName)&& ds.Tables.Contains(String.Format("{0}-{1}", Name, tableName))) {
                        tableName = String.Format("{0}-{1}", Name, tableName);
                    }

                    if (ds.Tables[tableName] != null && ds.Tables[tableName].Columns[columnName] != null)
                    {
                        DataColumn dc = ds.Tables[tableName].Columns[columnName];
                        if (dc.ExtendedProperties.Contains(Constants.UD_TYPE) == false)
                        {
                            string strUDType = FreeHash.UDType[dc.DataType.Name];
                            if (strUDType == "binary")
                            {
                                strUDType = AdjustUDType4BinaryField(intTypeCode, strUDType);
                            }
                            dc.ExtendedProperties.Add(Constants.UD_TYPE, strUDType);
                        }
                    }
                }
                dr.Close();
            }
            catch (Exception ex)
            {
                throw Logging.Logger.Write(ex);
            }
            finally
            {
                myCommand.Connection.Close();
            }
        }
        internal IDbConnection CreateNewConnection()
        {
            return this.CreateConnection();
        }
        /// <summary>
        /// Returns the stored counter for strTokenId from the configured token table. When
        /// updateTokenValue is set, it writes the value plus one back. With a stored value of 41 it
        /// returns 41 and stores 42; with no row it returns 1 and inserts a row holding 2. With
        /// transactionBased set, the read and write run on the thread's transaction connection and
        /// transaction, so they join the ongoing unit of work; otherwise the method opens and
        /// closes its own connection.
        /// </summary>
        public long GetTokenValue(string strTokenId, bool transactionBased, bool updateTokenValue)
        {
            long lastId = 1;
            string tokenTableName = Configurations.Provider.TokenTableName;
            string tokenIdField = Configurations.Provider.TokenIdField;
            string tokenValueField = Configurations.Provider.TokenValueField;
            // Single quotes are doubled because the id is embedded in a quoted SQL literal, for
            // example O'Brien becomes O''Brien.
            string escapedTokenId = strTokenId == null ? null : strTokenId.Replace("'", "''");

            string query = String.Format("Select * from {0} where {1}='{2}'",GetEnclosedDbObject(tokenTableName), GetEnclosedDbObject(tokenIdField),escapedTokenId);

            bool connectionOwner = false;
            IDbCommand myCommand = this.CreateCommand();
            
            myCommand.CommandText = query;
            if (transactionBased == true)
            {
                myCommand.Connection = TransactionConnection;
                myCommand.Transaction = Transaction;
            }
            else
            {
                myCommand.Connection = CreateConnection();
                myCommand.Connection.Open();
                connectionOwner = true;
            }
            try
            {
                IDataReader drLastIdInfo = myCommand.ExecuteReader();
                if (drLastIdInfo.Read() == true)
                {
                    lastId = Int64.Parse(drLastIdInfo[tokenValueField].ToString());
                    // The reader is closed before ExecuteNonQuery runs on the same command and
                    // connection, because an open reader keeps the connection busy.
                    drLastIdInfo.Close();
                    if (updateTokenValue == true)
                    {
                        myCommand.CommandText = String.Format("Update {0} set {1}={2} where {3}='{4}'",
                            GetEnclosedDbObject(tokenTableName),GetEnclosedDbObject(tokenValueField), (lastId + 1), GetEnclosedDbObject(tokenIdField), escapedTokenId);
                        myCommand.ExecuteNonQuery();
                    }
                }
                else
                {
                    drLastIdInfo.Close();
                    if (updateTokenValue == true)
                    {
                        myCommand.CommandText = String.Format("Insert into {0} ({1},{2}) values ('{3}',{4})",
                            GetEnclosedDbObject(tokenTableName),GetEnclosedDbObject(tokenIdField),GetEnclosedDbObject(tokenValueField), escapedTokenId, (lastId + 1));
                        myCommand.ExecuteNonQuery();
                    }
                }
                return lastId;
            }
            catch (Exception ex)
            {
                //Currently for normal DataAccessor Operation which requires GetToken (Not group operation), Get-Token event will be captured 
                //using same transaction from object field info and all the frameworks simply try to
                //bubble the exception, so Rollback() will be enough.
                DataAccessorCollection.Instance.Rollback();

                throw Logging.Logger.Write(ex);
            }
            finally
            {
                // Closes only a connection this method opened itself; the transaction connection
                // stays open until Commit or Rollback.
                if (transactionBased == false && connectionOwner==true) myCommand.Connection.Close();
            }
        }
        /// <summary>
        /// Binds a parameter to a DataRow column and row version, so the adapter fills its value
        /// from each row: Current for new values, Original for concurrency and key conditions.
        /// </summary>
        private void SetParameterSource(IDataParameter param, string sourceColumn, DataRowVersion sourceVersion)
        {
            param.SourceVersion = sourceVersion;
            param.SourceColumn = sourceColumn;
        }
        /// <summary>
        /// Turns a logical name into the provider's placeholder text; every generated SQL string
        /// and parameter lookup goes through it.
        /// </summary>
        public abstract string GetParameterName(string paramName);
        /// <summary>
        /// Creates a provider parameter from a name and the FieldInfo.Type string, for example
        /// "binary".
        /// </summary>
        public abstract IDataParameter GetParameter(string name, string type);
        /// <summary>
        /// Must return a new, unopened connection for m_sConnectionURL on each call; callers here
        /// open and close it themselves.
        /// </summary>
        protected abstract IDbConnection CreateConnection();
        public abstract IDbCommand CreateCommand();
        internal abstract IDbDataAdapter CreateDataAdapter();
        internal abstract string GeneratePagingQuery(string selectQuery, string sortedBy, bool isSortingTypeAscending, int pageNumber, int pageSize, long? totalRecords);
        /// <summary>
        /// Builds two adapters with the same four commands and wraps them in a DAAdapter. The first
        /// adapter's commands share one new, unopened connection; the second adapter's commands use
        /// the per-thread TransactionConnection. Each command comes from the matching creator when
        /// one is given, otherwise it is generated from fields with forAdapter true. Every creator
        /// is invoked twice and must return a distinct command each time, because the two copies
        /// receive different connections.
        /// </summary>
        public DAAdapter Create_Adapter(string strViewName, string strTableName, FieldInfoCollection fields
            , CommandCreatorHandler selectCmdCreator
            , CommandCreatorHandler updateCmdCreator
            , CommandCreatorHandler insertCmdCreator
            , CommandCreatorHandler deleteCmdCreator)
        {
            //Create adapter.
            IDbDataAdapter adapter = CreateDataAdapter();
            IDbConnection transactionLessConnection = CreateConnection();

            //Create all the child/internal commands.
            adapter.SelectCommand = selectCmdCreator ==null? Create_SelectIDbCommand(strViewName, fields):
                selectCmdCreator(strTableName, strViewName, this, true);
            adapter.UpdateCommand = updateCmdCreator == null ? Create_UpdateIDbCommand(strTableName, strViewName, fields, true) :
                updateCmdCreator(strTableName, strViewName, this, true);
            adapter.InsertCommand = insertCmdCreator == null ? Create_InsertIDbCommand(strTableName, strViewName, fields, true) :
                insertCmdCreator(strTableName, strViewName, this, true);
            adapter.DeleteCommand = deleteCmdCreator == null ? Create_DeleteIDbCommand(strTableName, fields, true) :
                deleteCmdCreator(strTableName, strViewName, this, true);

            //make full use of connection and not allow transaction system to create new connection by its own,
            //and close whenever required.
            adapter.SelectCommand.Connection = transactionLessConnection;
            adapter.UpdateCommand.Connection = transactionLessConnection;
            adapter.InsertCommand.Connection = transactionLessConnection;
            adapter.DeleteCommand.Connection = transactionLessConnection;

            //Begin: Create a clone copy of adapter as above for purpose of proper transaction handling.            
            IDbDataAdapter transactionAdapter = CreateDataAdapter();
            transactionAdapter.SelectCommand = selectCmdCreator == null ? Create_SelectIDbCommand(strViewName, fields) :
                selectCmdCreator(strTableName, strViewName, this, true);
            transactionAdapter.UpdateCommand = updateCmdCreator == null ? Create_UpdateIDbCommand(strTableName, strViewName, fields, true) : 
                updateCmdCreator(strTableName, strViewName, this, true);
            transactionAdapter.InsertCommand = insertCmdCreator == null ? Create_InsertIDbCommand(strTableName, strViewName, fields, true) : 
                insertCmdCreator(strTableName, strViewName, this, true);
            transactionAdapter.DeleteCommand = deleteCmdCreator == null ? Create_DeleteIDbCommand(strTableName, fields, true) :
                deleteCmdCreator(strTableName, strViewName, this, true);

            // Reading TransactionConnection creates the per-thread connection if needed, but no
            // transaction is begun or attached to these commands here.
            transactionAdapter.SelectCommand.Connection = TransactionConnection;
            transactionAdapter.UpdateCommand.Connection = TransactionConnection;
            transactionAdapter.InsertCommand.Connection = TransactionConnection;
            transactionAdapter.DeleteCommand.Connection = TransactionConnection;
            //End
            return new DAAdapter(adapter, this, transactionAdapter, fields);
        }
        /// <summary>
        /// Returns a DACommand holding the command twice: once on a new connection and once on the
        /// thread's TransactionConnection. The generated text has forAdapter false, so it carries a
        /// "{0}" placeholder where the SET list goes. A custom creator receives an empty view name.
        /// </summary>
        public DACommand Create_UpdateDACommand(string strTableName,string strViewName, FieldInfoCollection fields ,CommandCreatorHandler creator)
        {
            IDbCommand cmd = creator == null ? Create_UpdateIDbCommand(strTableName, strViewName, fields, false) : creator(strTableName,"", this, false);
            IDbCommand childCmd = creator == null ? Create_UpdateIDbCommand(strTableName, strViewName, fields, false) : creator(strTableName, "", this, false);
            childCmd.Connection = TransactionConnection;
            cmd.Connection = CreateConnection();
            return new DACommand(cmd, this, childCmd, fields, CommandAction.Update);
        }
        /// <summary>
        /// Same pairing as the update variant, for the select template of strViewName; a custom
        /// creator receives an empty table name.
        /// </summary>
        public DACommand Create_SelectDACommand(string strViewName, FieldInfoCollection fieldsWhereClause, CommandCreatorHandler creator)
        {
            IDbCommand cmd = creator == null ? Create_SelectIDbCommand(strViewName, fieldsWhereClause) : creator("", strViewName, this, false);
            IDbCommand childCmd = creator == null ? Create_SelectIDbCommand(strViewName, fieldsWhereClause) : creator("", strViewName, this, false);
            childCmd.Connection = TransactionConnection;
            cmd.Connection = CreateConnection();
            return new DACommand(cmd, this, childCmd, fieldsWhereClause, CommandAction.Select);
        }
        /// <summary>
        /// Same pairing for delete; with forAdapter false the generated where clause is only "1=1"
        /// and the condition parameters are bound to Current row values.
        /// </summary>
        public DACommand Create_DeleteDACommand(string strTableName, FieldInfoCollection fieldsWhereClause, CommandCreatorHandler creator)
        {
            IDbCommand cmd = creator == null ? Create_DeleteIDbCommand(strTableName, fieldsWhereClause, false) : 
                creator(strTableName,"", this, false);
            IDbCommand childCmd = creator == null ? Create_DeleteIDbCommand(strTableName, fieldsWhereClause, false) : 
                creator(strTableName, "", this, false);
            childCmd.Connection = TransactionConnection;
            cmd.Connection = CreateConnection();
            return new DACommand(cmd, this, childCmd, fieldsWhereClause, CommandAction.Delete);
        }
        /// <summary>
        /// Same pairing for insert; with forAdapter false the generated text holds "{0}" for the
        /// column list and "{1}" for the value list.
        /// </summary>
        public DACommand Create_InsertDACommand(string strTableName, string strViewName, FieldInfoCollection fields, CommandCreatorHandler creator)
        {
            IDbCommand cmd = creator == null ? Create_InsertIDbCommand(strTableName, strViewName, fields, false) : 
                creator(strTableName, strViewName, this, false);
            IDbCommand childCmd = creator == null ? Create_InsertIDbCommand(strTableName, strViewName, fields, false) : 
                creator(strTableName, strViewName, this, false);
            childCmd.Connection = TransactionConnection;
            cmd.Connection = CreateConnection();
            return new DACommand(cmd, this, childCmd, fields, CommandAction.Insert);
        }

        #region Create IDbCommand Area
        /// <summary>
        /// Builds or clones the update template for a table. Each native, non-computed field gets a
        /// Current-version parameter named P (the provider form of its name) and, for adapters
        /// only, a "[col] = P" entry in the SET list. Key fields add an Original-version
        /// "P_Cond_KeyParam" parameter and a key term. A non-key timestamp field adds "P_Cond" and
        /// "( [col] = P_Cond or P_Cond is null )". The template cached by the first call for a
        /// table and flag is reused whatever fields later calls pass.
        /// </summary>
        private IDbCommand Create_UpdateIDbCommand(string strTableName, string strViewName, FieldInfoCollection fields, bool forAdapter)
        {
            try
            {
                IDbCommand cmd = this.CreateCommand();
                string key = String.Format("{0}_Update_{1}", strTableName.ToLower(), forAdapter);
                if (htCommandsList.Contains(key) == true)
                {
                    DataAccessorUtil.MakeCloneOfCommand(htCommandsList[key] as IDbCommand, cmd);
                    return cmd;
                }

                StringBuilder commandUpdate = new StringBuilder(string.Format("Update {0} Set ", GetEnclosedDbObject(strTableName)));
                // The non-adapter flavor leaves a literal "{0}" right after Set; the SET entries
                // below are only written for adapters.
                if (forAdapter == false) commandUpdate.Append(" {0} ");
                StringBuilder refreshWhereClause = new StringBuilder();
                StringBuilder updateWhereClause = new StringBuilder();
                string commaStr = "";
                string andStr = "";
                string andStrForWhereClause = "";
                string paramPrefixForWhereClause = "";
                foreach (object tableField in fields.Keys)
                {
                    FieldInfo fieldInfo = ((Hashtable)fields)[tableField] as FieldInfo;
                    string dbParameterName = GetParameterName(StringProcessor.DBParameter(fieldInfo.Name));
                    if (fieldInfo.IsNative == false) continue;

                    IDataParameter dataParam = null;
                    if (fieldInfo.IsComputed == false)
                    {
                        if (forAdapter == true)
                        {
                            commandUpdate.Append(commaStr + String.Format(" {0} = {1} ", GetEnclosedDbObject(fieldInfo.Name), dbParameterName));
                            commaStr = " , ";
                        }
                        
                        dataParam = GetParameter(dbParameterName, fieldInfo.Type);
                        
                        SetParameterSource(dataParam, fieldInfo.Name, DataRowVersion.Current);
                        
                        cmd.Parameters.Add(dataParam);
                    }

                    // The timestamp name is compared case-insensitively; a key field that matches
                    // it is handled as a key only.
                    if (fieldInfo.IsKey == true || fieldInfo.Name.ToLower() == Configurations.Provider.TimestampColumnName.ToLower())
                    {
                        DataRowVersion rowVersion = DataRowVersion.Original;
                        dbParameterName = String.Format("{0}_{1}", dbParameterName, "Cond");
                        if (fieldInfo.IsKey == false)
                        {
                            dataParam = GetParameter(dbParameterName, fieldInfo.Type);
                            SetParameterSource(dataParam, fieldInfo.Name, rowVersion);
                            cmd.Parameters.Add(dataParam);

                            //when timestamp is null, update it (this special type of return value(null) is been expected from many update component logic)).
                            updateWhereClause.Append(andStr + String.Format(" ( {0} = {1} or {1} is null ) ", GetEnclosedDbObject(fieldInfo.Name), dbParameterName));
                            andStr = " And ";
                        }
                        else
                        {
                            dbParameterName += "_KeyParam";
                            dataParam = GetParameter(dbParameterName, fieldInfo.Type);
                            SetParameterSource(dataParam, fieldInfo.Name, rowVersion);
                            // Key parameters go to index 0, so they precede all others; with two
                            // key fields, the second one processed ends up first.
                            cmd.Parameters.Insert(0, dataParam);

                            //at first time when there is no Id value, when record no saved then id is null
                            //so (key = key or key is null), also for native id (auto generated by server) here is using value type instead of class
                            //so no provison for null comparison.
                            refreshWhereClause.Append(andStrForWhereClause +
                                String.Format("({0} = {1} or ({2} is not null and {2} = {0})) "
                                    , GetEnclosedDbObject(fieldInfo.Name), dbParameterName, GetParameterName(StringProcessor.DBParameter(fieldInfo.Name))));
                            andStrForWhereClause = " And ";
                        }
                    }
                }

                cmd.CommandText = commandUpdate.ToString();

                // Key terms and the timestamp term are joined with "and" for the update's where
                // clause; the refresh select after ";" uses the key terms only and is added only
                // when a key exists. With key Id and timestamp Stamp the text ends "where (key
                // term) and ( [Stamp] = ... ) ;select * from View where (key term)".
                string strComb = refreshWhereClause.ToString();
                string strTest = strComb;
                string strWhereKey = updateWhereClause.ToString();
                if (strWhereKey != string.Empty)
                {
                    if (strComb == string.Empty)
                    {
                        strTest = strWhereKey;
                    }
                    else
                    {
                        strTest = String.Format(" {0} and {1} ", strComb, strWhereKey);
                    }
                }

                if (string.IsNullOrEmpty(strTest) == false)
                {
                    cmd.CommandText += String.Format(" where {0} ", strTest);
                }
                if (string.IsNullOrEmpty(strComb) == false)
                {
                    // The view name is inserted without GetEnclosedDbObject, and the provider must
                    // accept two statements separated by ";".
                    cmd.CommandText += String.Format(" ;select * from {0} where {1}", strViewName, strComb);
                }

                //Add the cloned command to the command list.
                IDbCommand commandTosave = CreateCommand();
                DataAccessorUtil.MakeCloneOfCommand(cmd, commandTosave);
                htCommandsList[key] = commandTosave;
                return cmd;
            }
            catch (Exception ex)
            {
                throw Logging.Logger.Write(ex);
            }
            finally
            {
            }
        }
        /// <summary>
        /// Builds or clones the select template for a view. The text is "Select [V].* from [V] {0}
        /// where 1=1", or it ends with "where Col is null" when the configured WhenDeleted column
        /// is among the fields. For each non-binary field it adds a "P_Cond" parameter, and for
        /// range fields also "P__from_Cond" and "P__to_Cond". None of these appear in the text
        /// built here. The cache key holds only the view name, so adapters and DACommands share one
        /// template.
        /// </summary>
        private IDbCommand Create_SelectIDbCommand(string strViewName, FieldInfoCollection fieldsWhereClause)
        {
            try
            {                
                IDbCommand cmd = this.CreateCommand();
                string key = String.Format("{0}_Select", strViewName.ToLower());
                if (htCommandsList.Contains(key) == true)
                {
                    DataAccessorUtil.MakeCloneOfCommand(htCommandsList[key] as IDbCommand, cmd);
                    return cmd;
                }
                string strSelectTemplate = @"Select {0}.* from {0}  
                            {1} 
                            where 1=1 ";
                if (string.IsNullOrEmpty(Configurations.Provider.WhenDeletedColumnName) == false && 
                    fieldsWhereClause.Contains(Configurations.Provider.WhenDeletedColumnName))
                {
                    strSelectTemplate = @"Select {0}.* from {0}  
                                {1}
                                where " + Configurations.Provider.WhenDeletedColumnName + " is null";
                }
                    
                // Passing "{0}" as the second format argument keeps a literal "{0}" placeholder
                // after the FROM clause for later formatting.
                StringBuilder commandQueryBuilder = new StringBuilder(String.Format(strSelectTemplate, GetEnclosedDbObject(strViewName), "{0}"));
                foreach (object field in fieldsWhereClause.Keys)
                {
                    IDataParameter dataParam = null;

                    FieldInfo fieldInfo = ((Hashtable)fieldsWhereClause)[field] as FieldInfo;

                    //if there is an binary filter do not pass it parameters, it may cause SqlError 0x800, if the filter 
                    //is not needed it's meaning less and if it needed code must delegate it to later stage 
                    //(may be by dynamically modifing select query using DataAccessor->Native - C# Level Modification)
                    if (fieldInfo.Type == "binary") continue;

                    string dbParameterName = GetParameterName(StringProcessor.DBParameter(fieldInfo.Name));

                    // For a range field Amount this adds three parameters, P_Cond, P__from_Cond
                    // and P__to_Cond, where P is
                    // GetParameterName(StringProcessor.DBParameter("Amount")).
                    dataParam = GetParameter(String.Format("{0}_{1}", dbParameterName, "Cond"), fieldInfo.Type);
                    cmd.Parameters.Add(dataParam);
                    SetParameterSource(dataParam, fieldInfo.Name, DataRowVersion.Current);

                    if (fieldInfo.IsRange == true)
                    {
                        dataParam = GetParameter(String.Format("{0}{1}_{2}", dbParameterName,"__from", "Cond"), fieldInfo.Type);
                        cmd.Parameters.Add(dataParam);
                        SetParameterSource(dataParam, fieldInfo.Name, DataRowVersion.Current);

                        dataParam = GetParameter(String.Format("{0}{1}_{2}", dbParameterName,"__to", "Cond"), fieldInfo.Type);
                        cmd.Parameters.Add(dataParam);
                        SetParameterSource(dataParam, fieldInfo.Name, DataRowVersion.Current);
                    }
                }
                
                cmd.CommandText = commandQueryBuilder.ToString();

                //Add the cloned command to the command list.
                IDbCommand commandTosave = CreateCommand();
                DataAccessorUtil.MakeCloneOfCommand(cmd, commandTosave);
                htCommandsList[key] = commandTosave;
                return cmd; 
            }
            catch (Exception ex)
            {
                throw Logging.Logger.Write(ex);
            }
            finally
            {
            }
        }
        /// <summary>
        /// Builds or clones the delete template. It is a hard "Delete from [T]" unless the
        /// WhenDeleted column is among the fields, in which case it becomes "Update [T] set Col =
        /// DBNow", a soft delete. The non-adapter flavor only collects Current-version condition
        /// parameters, named as in the select template, and leaves the where clause at "1=1". The
        /// adapter flavor turns each native key or timestamp field into "( [col] = P_Cond or P_Cond
        /// is null )" bound to the row's Original value.
        /// </summary>
        private IDbCommand Create_DeleteIDbCommand(string strTableName, FieldInfoCollection fieldsWhereClause, bool forAdapter)
        {
            try
            {
                IDbCommand cmd = CreateCommand();
                string key = String.Format("{0}_Delete_{1}", strTableName.ToLower(), forAdapter);
                if (htCommandsList.Contains(key) == true)
                {
                    DataAccessorUtil.MakeCloneOfCommand(htCommandsList[key] as IDbCommand, cmd);
                    return cmd;
                }

                string strDeleteStatement = "Delete from {0} ";
                if (string.IsNullOrEmpty(Configurations.Provider.WhenDeletedColumnName) == false && 
                    fieldsWhereClause.Contains(Configurations.Provider.WhenDeletedColumnName))
                {
                    //when deleted field update is being handled internally, so no need to expect from front client.
                    strDeleteStatement = "Update {0} set " + Configurations.Provider.WhenDeletedColumnName + " = " + this.DBNow;
                }

                StringBuilder cmdDelete = new StringBuilder(string.Format(strDeleteStatement, GetEnclosedDbObject(strTableName)));
                StringBuilder whereClause = new StringBuilder();

                string whereStr = "";//WHERE
                foreach (object tableField in fieldsWhereClause.Keys)
                {
                    IDataParameter dataParam = null;

                    FieldInfo fieldInfo = ((Hashtable)fieldsWhereClause)[tableField] as FieldInfo;
                    string dbParameterName = GetParameterName(StringProcessor.DBParameter(fieldInfo.Name));
                    // Non-native fields are skipped before the binary check, so they never produce
                    // parameters.
                    if (fieldInfo.IsNative == false) continue;

                    //if there is an binary filter do not pass it parameters, it may cause SqlError 0x800, if the filter 
                    //is not needed it's meaning less and if it needed code must delegate it to later stage 
                    //(may be by dynamically modifing select query using DataAccessor->Native - C# Level Modification)
                    if (fieldInfo.Type == "binary") continue;

                    if (forAdapter == false)
                    {
                        dataParam = GetParameter(String.Format("{0}_{1}", dbParameterName, "Cond"), fieldInfo.Type);
                        cmd.Parameters.Add(dataParam);
                        SetParameterSource(dataParam, fieldInfo.Name, DataRowVersion.Current);

                        if (fieldInfo.IsRange == true)
                        {
                            //FromDateParam
                            dataParam = GetParameter(String.Format("{0}{1}_{2}", dbParameterName,"__from", "Cond"), fieldInfo.Type);
                            cmd.Parameters.Add(dataParam);
                            SetParameterSource(dataParam, fieldInfo.Name, DataRowVersion.Current);

                            dataParam = GetParameter(String.Format("{0}{1}_{2}", dbParameterName, "__to", "Cond"), fieldInfo.Type);
                            cmd.Parameters.Add(dataParam);
                            SetParameterSource(dataParam, fieldInfo.Name, DataRowVersion.Current);
                        }
                        continue;
                    }

                    //even on delete search also, use key and timestamp to ensure concurrency.
                    if (fieldInfo.IsKey == false && fieldInfo.Name.ToLower() != Configurations.Provider.TimestampColumnName.ToLower()) continue;
                    {
                        DataRowVersion rowVersion = DataRowVersion.Original;
                        whereClause.Append(whereStr + String.Format("( {0} = {1}_{2} or {1}_{2} is null )", GetEnclosedDbObject(fieldInfo.Name), dbParameterName, "Cond"));

                        dataParam = GetParameter(String.Format("{0}_{1}", dbParameterName, "Cond"), fieldInfo.Type);
                        // The DBNull preset only lasts until the adapter copies the row's Original
                        // value into the parameter.
                        dataParam.Value = DBNull.Value;
                        SetParameterSource(dataParam, fieldInfo.Name, rowVersion);
                        cmd.Parameters.Add(dataParam);

                        whereStr = " and ";
                    }

                }
                string strWhereClause = whereClause.ToString();

                //when there is no key condition, "1=1" is passed as the condition.
                if (strWhereClause == "")
                {
                    // The non-adapter flavor always reaches this, because its branch ends in
                    // continue before anything is appended to whereClause.
                    strWhereClause = " 1=1 ";
                }

                cmd.CommandText = cmdDelete.ToString() + " Where " + strWhereClause;

                //Add the cloned command to the command list.
                IDbCommand commandTosave = CreateCommand();
                DataAccessorUtil.MakeCloneOfCommand(cmd, commandTosave);
                htCommandsList[key] = commandTosave;
                return cmd;
            }
            catch (Exception ex)
            {
                throw Logging.Logger.Write(ex);
            }
            finally
            {
            }
        }
        private IDbCommand Create_InsertIDbCommand(string strTableName, string strViewName, FieldInfoCollection fields, bool forAdapter)
        {
            try
            {
                IDbCommand cmd = CreateCommand();
                string key = String.Format("{0}_Insert_{1}", strTableName.ToLower(), forAdapter);
                if (htCommandsList.Contains(key) == true)
                {
                    DataAccessorUtil.MakeCloneOfCommand(htCommandsList[key] as IDbCommand, cmd);
                    return cmd;
                }

                StringBuilder cmdBuilderNames = new StringBuilder();
                StringBuilder cmdBuilderValues = new StringBuilder();
                StringBuilder cmdBuilderQuery = new StringBuilder();
                string commaStr = "";
                string andStr = "";

                foreach (object tableField in fields.Keys)
                {
                    FieldInfo fieldInfo = ((Hashtable)fields)[tableField] as FieldInfo;
                    string dbParameterName = GetParameterName(StringProcessor.DBParameter(fieldInfo.Name));
                    if (fieldInfo.IsNative == false) continue;

                    if (fieldInfo.IsKey == true)
                    {
                        dbParameterName = String.Format("{0}_KeyParam", dbParameterName);
                        string strValue;
                        if(fieldInfo.IsComputed==true)
                        {
                            strValue = "@@Identity";
                        }
                        else
                        {
                            strValue = dbParameterName;
                        }
                        cmdBuilderQuery.Append(andStr + String.Format("{0} = {1}", GetEnclosedDbObject(fieldInfo.Name), strValue));
                        andStr = " And ";
                    }

                    if (fieldInfo.IsComputed == false)
                    {
                        if (forAdapter == true)
                        {
                            cmdBuilderNames.Append(commaStr + String.Format("{0}", GetEnclosedDbObject(fieldInfo.Name)));
                            cmdBuilderValues.Append(commaStr + dbParameterName);
                            commaStr = " , ";
                        }
                        
                        IDataParameter dataParam = GetParameter(dbParameterName, fieldInfo.Type);
                        SetParameterSource(dataParam, fieldInfo.Name, DataRowVersion.Current);
                        if (fieldInfo.IsKey) {
                            cmd.Parameters.Insert(0, dataParam);
                        }
                        else
                        {
                            cmd.Parameters.Add(dataParam);
                        }
                    }
                }

                if (forAdapter == false)
                {
                    // The non-adapter flavor leaves "{0}" and "{1}" placeholders for the column
                    // and value lists, although the parameters above were still added.
                    cmdBuilderNames.Append("{0}");
                    cmdBuilderValues.Append("{1}");
                }

                cmd.CommandText = String.Format("Insert into {0} ({1}) values ({2})"
                    , GetEnclosedDbObject(strTableName), cmdBuilderNames, cmdBuilderValues);

                // The refresh select is appended only when at least one native key field exists;
                // the view name is not enclosed.
                if (cmdBuilderQuery.ToString().Trim() != "")
                    cmd.CommandText += String.Format(" ;Select * from {0} where {1}", strViewName, cmdBuilderQuery);

                //Add the cloned command to the command list.
                IDbCommand commandTosave = this.CreateCommand();
                DataAccessorUtil.MakeCloneOfCommand(cmd, commandTosave);
                htCommandsList[key] = commandTosave;
                return cmd;
            }
            catch (Exception ex)
            {
                throw Logging.Logger.Write(ex);
            }
            finally
            {
            }
        }
        #endregion Create IDbCommand Area

        #region DataBase Image Generator
        /// <summary>
        /// Runs a catalog query and, for each object name, reads its schema with FillSchema, which
        /// adds a table named "Table" to dsCopyTo. The new table is then tagged with Type and
        /// AccessorName and renamed. A name that already exists causes both tables to be renamed
        /// "accessor-name" and flagged DuplicateName. An object whose schema read fails is logged
        /// and skipped. Finally SetUDType tags the column types.
        /// </summary>
        private void GenerateImage(DataSet dsCopyTo, string query, string type)
        {
            IDbConnection conn = this.CreateConnection();
            string strTableName = string.Empty;
            conn.Open();
            try
            {
                IDbDataAdapter adapter = CreateDataAdapter();
                // The adapter's command gets its own connection, separate from conn, which stays
                // busy with the open reader during the loop.
                adapter.SelectCommand = this.CreateConnection().CreateCommand();
                IDbCommand cmd = CreateCommand();
                cmd.Connection = conn;
                cmd.CommandText = query;

                IDataReader dataReader = cmd.ExecuteReader();
                while (dataReader.Read())
                {
                    strTableName = dataReader[COLUMN_Name].ToString();
                    adapter.SelectCommand.CommandText = Create_SelectQueryString(strTableName);
                    try
                    {
                        adapter.FillSchema(dsCopyTo, SchemaType.Source);
                    }
                    catch (Exception ex)
                    {
                        Logging.Logger.Write(ex, adapter.SelectCommand.CommandText);
                        continue;
                    }

                    if (dsCopyTo.Tables["Table"] != null)
                    {
                        dsCopyTo.Tables["Table"].ExtendedProperties.Add("Type", type);
                        // With accessors A and then B both holding Orders: A's table is named
                        // "Orders". When B's arrives, A's becomes "A-Orders" using its stored
                        // AccessorName, B's becomes "B-Orders", and both are flagged
                        // DuplicateName.
                        if (dsCopyTo.Tables[strTableName] == null)
                        {
                            dsCopyTo.Tables["Table"].ExtendedProperties.Add("AccessorName", this.Name);
                            dsCopyTo.Tables["Table"].TableName = strTableName;
                        }
                        else
                        {
                            dsCopyTo.Tables["Table"].ExtendedProperties.Add("DuplicateName", true);
                            dsCopyTo.Tables["Table"].ExtendedProperties.Add("AccessorName", this.Name);
                            dsCopyTo.Tables["Table"].TableName = String.Format("{0}-{1}", this.Name, strTableName);
                            dsCopyTo.Tables[strTableName].ExtendedProperties.Add("DuplicateName", true);
                            dsCopyTo.Tables[strTableName].TableName = String.Format("{0}-{1}", dsCopyTo.Tables[strTableName].ExtendedProperties["AccessorName"].ToString(), strTableName);
                            // Points strTableName at the renamed table so the column loop below
                            // finds it.
                            strTableName = String.Format("{0}-{1}", this.Name, strTableName);
                        }

                        //Set autoincrement seed and auto increment step becoz client depends more on per client temp key id for parent-child relational 
                        //with out which the performance & maintainability is too complex and hard,
                        //here minus is taken inorder avoid subsequent issues with missed temp key id when appending with already present records in client so
                        //that while sending to server there will be no other collusion in parent-child relation during server operations.
                        foreach (DataColumn dc in dsCopyTo.Tables[strTableName].Columns)
                        {
                            // Seed 0 and step -1 only take effect on columns with AutoIncrement
                            // set, and give client-side temporary keys 0, -1, -2 and so on.
                            dc.AutoIncrementSeed = 0;
                            dc.AutoIncrementStep = -1;
                        }
                    }
                }
                dataReader.Close();

                // Runs after the reader is closed and uses its own connection.
                SetUDType(dsCopyTo);
            }
            catch (Exception ex)
            {
                throw Logging.Logger.Write(String.Format("Table Name:{0}",strTableName), ex);
            }
            finally
            {
                conn.Close();
            }
        }
        /// <summary>
        /// The returned DataSet is named after the accessor; the overload it calls also builds the
        /// relations.
        /// </summary>
        public DataSet GenerateTablesImage()
        {
            DataSet ds = new DataSet(m_sAccessorName);
            GenerateTablesImage(ds);
            return ds;
        }
        public DataSet GenerateViewsImage()
        {
            DataSet ds = new DataSet(m_sAccessorName);
            GenerateViewsImage(ds);
            return ds;
        }
        /// <summary>
        /// Relations are built only for table images, after every table's schema is loaded, since
        /// relations need both ends present.
        /// </summary>
        public void GenerateTablesImage(DataSet dsCopyTo)
        {
            GenerateImage(dsCopyTo, QUERY_Table, "Table");
            BuildRelations(dsCopyTo, GetRelationInfo() ,Name);
        }
        /// <summary>
        /// View images get schemas and UD types but no relations.
        /// </summary>
        public void GenerateViewsImage(DataSet dsCopyTo)
        {
            GenerateImage(dsCopyTo, QUERY_View, "View");
        }
        #endregion DataBase Image Generator

        #region Transaction Handling
        /// <summary>
        /// Returns this thread's transaction for this accessor and begins one on first use, with
        /// the TransactionType isolation level. Later reads on the same thread return the same
        /// object until Commit or Rollback clears the slot.
        /// </summary>
        public IDbTransaction Transaction
        {
            get 
            {
                IDbTransaction trans = ThreadUtil.Instance["Talvavo_Transaction" + m_sAccessorName] as IDbTransaction;
                if (trans == null)
                {
                    //open connection
                    try
                    {
                        this.TransactionConnection.Open();
                    }
                    catch{
                        //supress if connection is already open this case happens in unit test for tranaction test.
                    }

                    //create and assign transaction to local thread.
                    trans = this.TransactionConnection.BeginTransaction(this.TransactionType);
                    ThreadUtil.Instance["Talvavo_Transaction" + m_sAccessorName] = trans;
                }

                return trans;
            }
        }
        /// <summary>
        /// Defaults to ReadCommitted and stores that on first read; a new value only affects
        /// transactions begun afterwards on this thread.
        /// </summary>
        public IsolationLevel TransactionType
        {
            get
            {
                object type = ThreadUtil.Instance["Talvavo_TransactionType" + m_sAccessorName];
                if (type == null)
                {
                    type = IsolationLevel.ReadCommitted;
                    ThreadUtil.Instance["Talvavo_TransactionType" + m_sAccessorName] = type;
                }

                return (IsolationLevel)type;
            }
            set
            {
                ThreadUtil.Instance["Talvavo_TransactionType" + m_sAccessorName] = value;
            }
        }
        /// <summary>
        /// Per-thread, per-accessor connection, created on first read but opened only by the
        /// Transaction getter. Commit and Rollback close it but do not clear this slot, so later
        /// transactions reuse the same object.
        /// </summary>
        public IDbConnection TransactionConnection
        {
            get 
            {
                IDbConnection conn = ThreadUtil.Instance["Talvavo_TransactionConn" + m_sAccessorName] as IDbConnection;
                if (conn == null)
                {
                    conn = this.CreateConnection();
                    ThreadUtil.Instance["Talvavo_TransactionConn" + m_sAccessorName] = conn;
                }
                return conn;
            }
        }
        /// <summary>
        /// Clear resources and do cleanup on commit.
        /// </summary>
        /// <returns></returns>
        public bool Commit()
        {
            // Returns true when there is no transaction or the commit succeeds. When the commit
            // throws, it calls Rollback and returns false instead of throwing. The finally block
            // always closes the transaction connection and clears the transaction slot, even when
            // nothing was pending.
            try
            {
                IDbTransaction trans = ThreadUtil.Instance["Talvavo_Transaction" + m_sAccessorName] as IDbTransaction;
                if (trans == null) return true;
                trans.Commit();
                return true;
            }
            catch
            {
                this.Rollback();
                return false;
            }
            finally
            {
                try
                {
                    if (this.TransactionConnection != null) this.TransactionConnection.Close();
                }
                catch { }

                ThreadUtil.Instance["Talvavo_Transaction" + m_sAccessorName] = null;
            }
        }
        /// <summary>
        /// Clear resources and do cleanup on rollback
        /// </summary>
        /// <returns></returns>
        public bool Rollback()
        {
            // Returns true when there is no transaction or the rollback succeeds, and false when
            // the rollback throws. Cleanup in finally matches Commit.
            try
            {
                IDbTransaction trans = ThreadUtil.Instance["Talvavo_Transaction" + m_sAccessorName] as IDbTransaction;
                if (trans == null) return true;
                trans.Rollback();
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                try
                {
                    if (this.TransactionConnection != null) this.TransactionConnection.Close();
                }
                catch { }

                ThreadUtil.Instance["Talvavo_Transaction" + m_sAccessorName] = null;
            }
        }
        /// <summary>
        /// These static helpers act through DataAccessorCollection.Instance rather than a single
        /// accessor.
        /// </summary>
        public static void SetTransactionType(IsolationLevel isolationLevel)
        {
            DataAccessorCollection.Instance.SetTransactionType(isolationLevel);
        }
        public static void CommitTransaction() { DataAccessorCollection.Instance.Commit(); }
        public static void RollbackTransaction() { DataAccessorCollection.Instance.Rollback(); }
        #endregion Transaction Handling
        /// <summary>
        /// Name of the accessor; it is also the prefix for renamed duplicate tables and the value
        /// compared in BuildRelations.
        /// </summary>
        public string Name
        {
            get { return m_sAccessorName;  }
        }
        #region (Utilities for) Work-on-lan:Administration,Testing & Debugging
        /// <summary>
        /// Looks up the accessor registered under connectionId and runs the statement on it. An
        /// unknown id raises "[id] key is not defined", which is logged and rethrown like any other
        /// failure. The overloads below default to DataAccessorCollection.DefaultAccessorName and
        /// to running outside the transaction.
        /// </summary>
        public static int ExecuteNonQuery(string query,string connectionId, bool transactionBased)
        {
            try
            {
                DataAccessor da = DataAccessorCollection.Instance[connectionId];
                if (da == null)
                {
                    throw new Exception(String.Format("[{0}] key is not defined", connectionId));
                }

                return da.doExecuteNonQuery(query, transactionBased);
            }
            catch (Exception ex)
            {
                throw Logging.Logger.Write(ex);
            }
            finally
            {
                Logging.Logger.Write();
            }
        }
        public static int ExecuteNonQuery(string query, string connectionId)
        {
            return ExecuteNonQuery(query, connectionId, false);
        }
        public static int ExecuteNonQuery(string query, bool transactionBased)
        {
            return ExecuteNonQuery(query, DataAccessorCollection.DefaultAccessorName, transactionBased);
        }     
        public static int ExecuteNonQuery(string query)
        {
            return ExecuteNonQuery(query, DataAccessorCollection.DefaultAccessorName, false);
        }     
        public static DataTable ExecuteFillQuery(string query)
        {
            return ExecuteFillQuery(query, DataAccessorCollection.DefaultAccessorName,false);
        }
        /// <summary>
        /// Same lookup as ExecuteNonQuery; returns the first result table, or null when the query
        /// yields no result set.
        /// </summary>
        public static DataTable ExecuteFillQuery(string query, string connectionId, bool transactionBased)
        {
            try
            {
                DataAccessor da = DataAccessorCollection.Instance[connectionId];
                if (da == null)
                {
                    throw new Exception(String.Format("[{0}] key is not defined", connectionId));
                }

                return da.doExecuteFillQuery(query, transactionBased);
            }
            catch (Exception ex)
            {
                throw Logging.Logger.Write(ex);
            }
            finally
            {
                Logging.Logger.Write();
            }
        }
        /// <summary>
        /// Loads every row of tableName, quoted by the chosen accessor, into the caller's
        /// DataTable.
        /// </summary>
        public static void FillDataTable(string tableName,DataTable dt, string connectionId, bool transactionBased)
        {
            try
            {
                DataAccessor da = DataAccessorCollection.Instance[connectionId];
                if (da == null)
                {
                    throw new Exception(String.Format("[{0}] key is not defined", connectionId));
                }
                da.doFillDataTable(String.Format("select * from {0}", da.GetEnclosedDbObject(tableName)), dt, transactionBased);
            }
            catch (Exception ex)
            {
                throw Logging.Logger.Write(ex);
            }
            finally
            {
                Logging.Logger.Write();
            }
        }
        public static DataTable ExecuteFillQuery(string query, string connectionId)
        {
            return ExecuteFillQuery(query, connectionId,false);
        }
        public static DataTable ExecuteFillQuery(string query, bool transactionBased)
        {
            return ExecuteFillQuery(query, DataAccessorCollection.DefaultAccessorName, transactionBased);
        }
        /// <summary>
        /// Returns a command with empty text, to be set by the caller.
        /// </summary>
        internal IDbCommand GetPopulatedCommand(bool transactionBased)
        {
            return GetPopulatedCommand(string.Empty, transactionBased);
        }
        /// <summary>
        /// For transactional commands, Transaction is read first; that getter opens
        /// TransactionConnection and begins the transaction if needed. Non-transactional commands
        /// get a new, unopened connection that the caller must open and close.
        /// </summary>
        internal IDbCommand GetPopulatedCommand(string query, bool transactionBased)
        {            
            IDbCommand myCommand = CreateCommand();
            myCommand.CommandText = query;
            if (transactionBased == true)
            {
                myCommand.Transaction = Transaction;
                myCommand.Connection = TransactionConnection;
            }
            else
            {
                myCommand.Connection = CreateConnection();
            }
            return myCommand;
        }
        /// <summary>
        /// Opens and closes its own connection when not transactional.
        /// </summary>
        public int doExecuteNonQuery(string query,bool transactionBased)
        {
            try
            {
                IDbCommand myCommand = GetPopulatedCommand(query, transactionBased);
                if(!transactionBased)myCommand.Connection.Open();
                try
                {
                    return myCommand.ExecuteNonQuery();
                }
                catch
                {
                    // A failure inside a transaction rolls back this accessor's transaction and
                    // returns 0 instead of throwing; a non-transactional failure is rethrown and
                    // logged by the outer catch.
                    if (transactionBased) this.Rollback();
                    else throw;
                    return 0;
                }
                finally
                {
                    if (!transactionBased) myCommand.Connection.Close();
                }
            }
            catch (Exception ex)
            {
                throw Logging.Logger.Write(ex);
            }
            finally
            {
                Logging.Logger.Write();
            }
        }
        /// <summary>
        /// Fills a temporary DataSet and returns its first table. It returns null when the query
        /// yields no result set.
        /// </summary>
        public DataTable doExecuteFillQuery(string query,bool transactionBased)
        {
            try
            {
                IDbCommand myCommand = GetPopulatedCommand(query, transactionBased);
                IDbDataAdapter da = CreateDataAdapter();
                da.SelectCommand = myCommand;
                try
                {
                    DataSet ds = new DataSet();
                    da.Fill(ds);
                    DataTable result = null ;
                    if (ds.Tables.Count > 0)
                    {
                        result= ds.Tables[0];
                        // Clearing the temporary DataSet detaches the table, so the caller can add
                        // it to another DataSet.
                        ds.Tables.Clear();
                        return result;
                    }
                    return result;
                }
                catch(Exception ex)
                {
                    throw Logging.Logger.Write(ex);
                }
            }
            catch (Exception ex)
            {
                throw Logging.Logger.Write(ex);
            }
            finally
            {
                Logging.Logger.Write();
            }
        }
        /// <summary>
        /// Loads rows into the caller's table by renaming it "Table" for the duration of Fill,
        /// because that is the table name Fill targets. A table without a DataSet is wrapped in a
        /// temporary one, which is removed afterwards.
        /// </summary>
        public void doFillDataTable(string query, DataTable dt, bool transactionBased)
        {
            try
            {
                IDbCommand myCommand = GetPopulatedCommand(query, transactionBased);
                IDbDataAdapter da = CreateDataAdapter();
                da.SelectCommand = myCommand;
                string tableName = dt.TableName;
                dt.TableName = "Table";
                DataSet originalDataSet = dt.DataSet;
                DataSet ds = originalDataSet;
                if (ds == null)
                {
                    ds = new DataSet();
                    ds.Tables.Add(dt);
                }
                try
                {
                    da.Fill(ds);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally 
                {
                    // Removes the table from the temporary DataSet only, so it is free again, and
                    // restores the caller's table name even when Fill throws.
                    if (originalDataSet == null) ds.Tables.Clear();
                    dt.TableName = tableName;
                }
            }
            catch (Exception ex)
            {
                throw Logging.Logger.Write(ex);
            }
            finally
            {
                Logging.Logger.Write();
            }
        }
        /// <summary>
        /// Row-updating handler for adapters. When a timestamp column is configured and the command
        /// has its parameter, it writes DateTime.Now into both the parameter and the row, so the
        /// in-memory row matches what is stored. For tables flagged KEY_IGNORE_CONCURRENCY, the
        /// "_Cond" parameter is set to DBNull, so the "( col = p or p is null )" condition matches
        /// whatever timestamp is stored.
        /// </summary>
        protected void Adapter_RowUpdating(object sender, System.Data.Common.RowUpdatingEventArgs e)
        {
            //RUNTIME-SYSTEM-UPDATE-FIXES
            if (Configurations.Provider.TimestampColumnName!="")
            {
                string timestampParamName = GetParameterName(StringProcessor.DBParameter(Configurations.Provider.TimestampColumnName));
                if (e.Command.Parameters.Contains(timestampParamName))
                {
                    if (e.Row.Table.ExtendedProperties.Contains(Constants.KEY_IGNORE_CONCURRENCY)==true && 
                        (bool)e.Row.Table.ExtendedProperties[Constants.KEY_IGNORE_CONCURRENCY] == true &&
                        e.Command.Parameters.Contains(timestampParamName + "_Cond"))
                    {
                        ((IDataParameter)e.Command.Parameters[timestampParamName + "_Cond"]).Value = DBNull.Value;
                    }
                    e.Row[Configurations.Provider.TimestampColumnName] = ((IDataParameter)e.Command.Parameters[timestampParamName]).Value = DateTime.Now;
                }
            }
        }
        /// <summary>
        /// For tables flagged KEY_IGNORE_CONCURRENCY, a failed row is skipped and marked with
        /// Constants.NOT_PERSISTED, so the remaining rows are still sent. Errors on other tables
        /// keep their ErrorsOccurred status.
        /// </summary>
        protected void Adapter_RowUpdated(object sender, System.Data.Common.RowUpdatedEventArgs e)
        {
            if (e.Status == UpdateStatus.ErrorsOccurred)
            {
                if (e.Row.Table.ExtendedProperties.Contains(Constants.KEY_IGNORE_CONCURRENCY) == true && (bool)e.Row.Table.ExtendedProperties[Constants.KEY_IGNORE_CONCURRENCY] == true)
                {
                    e.Status = UpdateStatus.SkipCurrentRow;
                    e.Row.RowError = Constants.NOT_PERSISTED;
                }
            }
        }
        #endregion

        #region Utility for profiiling: Testing & Debugging
        /// <summary>
        /// Count of connections currently open, kept as a decimal string that is parsed and
        /// rewritten on each change.
        /// </summary>
        private string m_numOfOpendConnections = "0";
        public string NumOfOpendConnections
        {
            get { return m_numOfOpendConnections; }
            set { m_numOfOpendConnections = value; }
        }
        /// <summary>
        /// Adds one when a connection reports Open and subtracts one on Closed; other states leave
        /// the count unchanged. Each event is also written to the console with the database name
        /// and the current count.
        /// </summary>
        protected void Connection_StateChange(object sender, StateChangeEventArgs e)
        {
            lock(m_numOfOpendConnections)
            {
                if (e.CurrentState == ConnectionState.Open)
                {
                    m_numOfOpendConnections = (Int32.Parse(m_numOfOpendConnections) + 1).ToString();
                }
                else if (e.CurrentState == ConnectionState.Closed)
                {
                    m_numOfOpendConnections = (Int32.Parse(m_numOfOpendConnections) - 1).ToString();
                }
            }
            IDbConnection conn = sender as IDbConnection;
            Console.WriteLine("connection[{0}]={1}  (Opened Connections [{2}])",conn.Database,e.CurrentState,m_numOfOpendConnections);
        }
        /// <summary>
        /// Builds the table image once per accessor instance. Each read returns DataSet.Clone,
        /// which copies tables, columns, relations and extended properties but no rows, so callers
        /// can change their copy without touching the cache.
        /// </summary>
        public DataSet DatabaseImage
        {
            get
            {
                if (m_dataBaseImage == null) m_dataBaseImage = GenerateTablesImage();
                return m_dataBaseImage.Clone();
            }
        }
        public static DataSet GetDatabaseImage()
        {
            return GetDatabaseImage(DataAccessorCollection.DefaultAccessorName);
        }
        /// <summary>
        /// Looks up the accessor by id as ExecuteNonQuery does and returns a fresh copy of its
        /// cached table image.
        /// </summary>
        public static DataSet GetDatabaseImage(string connectionId)
        {
            try
            {
                DataAccessor da = DataAccessorCollection.Instance[connectionId];
                if (da == null)
                {
                    throw new Exception(String.Format("[{0}] key is not defined", connectionId));
                }

                return da.DatabaseImage;
            }
            catch (Exception ex)
            {
                throw Logging.Logger.Write(ex);
            }
            finally
            {
                Logging.Logger.Write();
            }
        }
        #endregion Utility for profiiling: Testing & Debugging
    }
}
