/*
 * Builds and runs SQL for one table or view from a command template whose text is rebuilt before
 * each run according to the command action (select, insert, update or delete). Callers set field
 * values through the indexer, which writes them to a plain command and to a transaction-bound twin
 * and also records them as filters for reading the cached data set. Each execute method fills
 * token fields for inserts, rebuilds the text from the captured template, drops parameters that
 * carry no value, runs every internal command the data accessor yields, then restores the dropped
 * parameters so the same object can run again. Sort order, paging, joins, extra where text and
 * row-count mode are state set between calls and read while the text is rebuilt.
 */
using System;
using System.Data;
using System.Data.OracleClient;
using RenlaRa.Common;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using RenlaRa.Utils;
using RenlaRa.Logging;


namespace RenlaRa.DataAccessLayer
{
    public class DACommand : IPooledObject
    {
        #region Field Definition
        /// <summary>
        /// Accessor that supplies parameter naming, object quoting, paging SQL, connections and the
        /// transaction used by this command.
        /// </summary>
        DataAccessor m_da;
        ObjectPool m_pool;
        /// <summary>
        /// Field metadata for the table; supplies types, key flags, range flags, token fields and
        /// the table and view names used to build the SQL.
        /// </summary>
        FieldInfoCollection m_fields = null;
        /// <summary>
        /// Command for non-transactional runs; a null value here puts the object in offline mode,
        /// where every execute method throws.
        /// </summary>
        IDbCommand m_cmd;
        /// <summary>
        /// Twin of m_cmd that runs inside the accessor's transaction; the indexer and CleanParam
        /// keep its parameter values in step with m_cmd.
        /// </summary>
        IDbCommand m_cmdTransaction;
        /// <summary>
        /// Template captured once at construction, so each rebuild starts from it rather than from
        /// text rewritten by an earlier run.
        /// </summary>
        string m_originalCommandText;
        /// <summary>
        /// Field name to value map written by the indexer, including null values, and read only by
        /// GetDataReaderFromCache to build a DataTable filter.
        /// </summary>
        Hashtable htCacheFilter = new Hashtable();

        /// <summary>
        /// Tracks whether OpenConnection opened m_cmd's connection, so CloseConnection closes only
        /// what it opened.
        /// </summary>
        bool m_isOpen = false;
        CommandAction m_commandAction;


        string xtraWhereClause = string.Empty;
        string strJoins = string.Empty;

        string sortedBy = string.Empty;
        bool isSortingTypeAscending = true;
        /// <summary>
        /// Set by the SortedBy setter so the getter recomputes the key-extended sort list once, on
        /// its next read.
        /// </summary>
        bool needToRemakeSortedBy = true;
        bool returnRowCount;

        /// <summary>
        /// Zero or less means no paging: ArrangeSelectQuery then emits a plain order by instead of
        /// calling the paging generator.
        /// </summary>
        int pageNumber = 0;
        int pageSize = 10;

        long? totalRecords = null;
        /// <summary>
        /// Parameters removed from the command while its text is built; refilled by each rebuild
        /// and added back after execution.
        /// </summary>
        ArrayList m_deletedParamList = new ArrayList();
        #endregion
        #region Constructor

        
        public DACommand(IDbCommand cmd, DataAccessor da, 
                            IDbCommand cmdTransaction,  CommandAction commandAction)
            : this(cmd, da, cmdTransaction, null, commandAction)
        {
        }

        /// <summary>
        /// A null cmd leaves everything except the field metadata unset, so the object can still
        /// build cache filters but cannot reach the database.
        /// </summary>
        public DACommand(IDbCommand cmd, DataAccessor da, 
                            IDbCommand cmdTransaction, FieldInfoCollection fields, 
                            CommandAction commandAction)
        {
            m_fields = fields;
            if (cmd == null) return;
            m_cmd = cmd;
            m_cmdTransaction = cmdTransaction;
            m_da = da;
            m_originalCommandText = m_cmd.CommandText;
            m_commandAction = commandAction;
        }


        #endregion
        #region Public Interface
        /// <summary>
        /// Executes the SQL statement without returning any result. 
        /// The most common type of statement to run using this method is an UPDATE, INSERT or DELETE statement. 
        /// It returns the number of rows affected by the statement. 
        /// If no rows would be affected by the statement, the return value is 0. 
        /// </summary>
        /// <returns></returns>
        public int ExecuteNoneQuery()
        {
            // When the gate is closed the method logs a message and returns 0 without touching the
            // database.
            if (!DataEncryptor.IsAllowed)
            { Logger.Write("Unregistered"); return 0; }
            try
            {
                if (m_cmd == null) throw new Exception("Method is not available in the [offline] mode");
                // Assigns token values before the text is built, because ArrangeInsertQuery drops
                // every parameter that is still null.
                SetValuesFromToken(false);
                // False means nothing to run, such as an update or insert where every value is
                // null, so 0 is returned without opening a connection.
                if (ArrangeQuery(m_cmd) == false) return 0;
                try
                {
                    int rowAffected = 0;
                    OpenConnection();
                    // The accessor may expand one command into several; each runs in turn and only
                    // the last one's affected-row count is returned.
                    foreach (IDbCommand cmd in m_da.GetInternalCommands(m_cmd))
                    {
                        rowAffected = cmd.ExecuteNonQuery();
                    }
                    // Runs only after every internal command succeeded, so the timestamp condition
                    // changes only when the row was written.
                    RearrangeAfterSuccessfullExecution(m_cmd);
                    return rowAffected;                    
                }
                finally
                {
                    CloseConnection();
                    // Restores the parameters removed while building the text even when execution
                    // throws, so the next build sees the full parameter set.
                    AddDeletedParams(m_cmd);
                }
            }
            catch (Exception exp)
            {
                // Rethrows whatever Logger.Write returns for the caught exception.
                throw Logger.Write(exp);
            }
            finally
            {
                Logger.Write();
            }
        
        }

        /// <summary>
        /// Executes the SQL statement without returning any result. 
        /// The most common type of statement to run using this method is an UPDATE, INSERT or DELETE statement. 
        /// It returns the number of rows affected by the statement. 
        /// If no rows would be affected by the statement, the return value is 0. 
        /// </summary>
        /// <returns></returns>
        public int ExecuteNoneQueryForTransaction()
        {
            if (!DataEncryptor.IsAllowed)
            { Logger.Write("Unregistered"); return 0; }
            try
            {

                if (m_cmdTransaction == null) throw new Exception("Method is not available in the [offline] mode");
                // Tokens are fetched in transaction mode here, so they come from the same
                // transaction as the insert.
                SetValuesFromToken(true);

                // The transaction and its connection are taken from the accessor on each call;
                // this path never opens or closes a connection itself.
                m_cmdTransaction.Transaction = m_da.Transaction;
                m_cmdTransaction.Connection =   m_da.TransactionConnection;

                if (ArrangeQuery(m_cmdTransaction) == false)
                    return 0;
                try
                {
                    int rowAffected = 0;

                    foreach (IDbCommand cmd in m_da.GetInternalCommands(m_cmdTransaction))
                    {
                        rowAffected = cmd.ExecuteNonQuery();
                    }
                    RearrangeAfterSuccessfullExecution(m_cmdTransaction);

                    return rowAffected;
                }
                finally
                {
                    AddDeletedParams(m_cmdTransaction);

                }
            }
            catch (Exception er)
            {
                // Any failure, including one in building the text, rolls back the shared
                // transaction through the accessor collection before rethrowing.
                DataAccessorCollection.Instance.Rollback();   
                throw er;
            }
        }







        /// <summary>
        /// Get A Reader For Records get from cache
        /// </summary>
        /// <returns>A Reader For Reading the Result</returns>
        public DADataReader GetDataReaderFromCache()
        {
            if (!DataEncryptor.IsAllowed)
            { Logger.Write("Unregistered"); return null; }
            // Starts from the extra where text and then appends one comparison per non-null cache
            // filter, joined with " and ".
            string selectCond = xtraWhereClause;
            string conditionConcat;

            conditionConcat = (selectCond == string.Empty) ? string.Empty : " and ";

            foreach (string key in htCacheFilter.Keys)
            {
                if (htCacheFilter[key] == null) continue;
                string fieldName = key;

                bool isFromCondition = false;
                bool isToCondition = false;

                string crValue = htCacheFilter[fieldName].ToString();
                string eqCondition = " = ";


                // A key not found as a field is read as a range bound: ending "__toCond" gives a
                // "<=" comparison and ending "__fromCond" gives ">=", each on the trimmed field
                // name.
                if (!m_fields.Contains(fieldName))
                {
                    fieldName = StringProcessor.RightTrim(fieldName, "__toCond", out isFromCondition);
                    if (!isFromCondition)
                    {
                        fieldName = StringProcessor.RightTrim(fieldName, "__fromCond", out isToCondition);
                        if (!isToCondition)
                            Logger.Write(new Exception(string.Format("[UC] field name [{0}] is not defined", fieldName)));
                        else
                            eqCondition = " >= ";
                    }
                    else
                    {
                        eqCondition = " <= ";
                    }

                    if (!m_fields.Contains(fieldName))
                        Logger.Write(new Exception(string.Format("[UC] field name [{0}] is not defined", fieldName)));
                }

                FieldInfo fi = m_fields[fieldName];

                // Plain equality on a text field becomes "like", so a value holding wildcard
                // characters matches as a pattern.
                if (!isToCondition && !isFromCondition)
                {
                    if (fi.Type == "text")
                    {
                        eqCondition = " like ";
                    }
                }

                string valueOpener = string.Empty;
                // Text and datetime values are quoted and embedded quotes doubled; for example
                // O'Neil becomes 'O''Neil'. Other types are inserted unquoted.
                if ((fi.Type == "text") || (fi.Type == "datetime"))
                {
                    valueOpener = "'";
                    crValue = crValue.Replace("'", "''");
                }

                selectCond = selectCond + conditionConcat + fieldName + eqCondition + valueOpener + crValue + valueOpener;
                conditionConcat = " and ";
            }
            CacheRepository cacheRepository = CacheRepository.Instance;

            ICachedDataSet cachedDataSet = cacheRepository.CachedDataSet;

            // Reads the table whose name comes from the field metadata out of the shared cached
            // data set, then filters and sorts it in memory.
            DataTable dataTable = cachedDataSet[m_fields.DataTableName];


            string sortCond;
            sortCond = string.Empty;

            if (SortedBy.Trim() != string.Empty)
            {
                string ascString = isSortingTypeAscending ? " ASC " : " DESC ";
                // Applies one direction to every sort column; for example "Name , Id" with
                // ascending order becomes "Name  ASC , Id ASC ".
                sortCond = SortedBy.Replace(",", ascString + ",") + ascString;
            }
            // The row reader is given the page number and size, so paging of cached rows happens
            // in DataRowReader rather than in SQL.
            return new DADataReader(new DataRowReader(dataTable.Select(selectCond, sortCond), pageNumber, pageSize));
        }



        public DADataReader ExecuteReader()
        {
            if (!DataEncryptor.IsAllowed)
            { Logger.Write("Unregistered"); return null; }

            try
            {
                if (m_cmd == null) throw new Exception("Method is not available in the [offline] mode");
                SetValuesFromToken(false);
                // A false build result yields a reader over null instead of running anything.
                if (ArrangeQuery(m_cmd) == false) return new DADataReader(null);
                {

                    IDataReader resultReader = null;
                    int recordsAffected;

                    try
                    {
                        OpenConnection();
                        recordsAffected = 0;

                        // Only the reader from the last internal command is returned; earlier
                        // readers are closed before the next command runs.
                        foreach (IDbCommand cmd in m_da.GetInternalCommands(m_cmd))
                        {
                            if (resultReader != null)
                            {
                                resultReader.Close();
                            }
                            resultReader = cmd.ExecuteReader();
                            // Keeps the first positive RecordsAffected seen; later commands cannot
                            // overwrite it.
                            if (recordsAffected <= 0)
                            {
                                recordsAffected = resultReader.RecordsAffected;

                            }

                        }
                        RearrangeAfterSuccessfullExecution(m_cmd);

                        // The connection stays open and is passed to the returned reader; m_isOpen
                        // stays true, so the next OpenConnection assigns a new connection to
                        // m_cmd.
                        DADataReader dadr = new DADataReader(resultReader, m_cmd.Connection);
                        dadr.RecordsAffected = recordsAffected;
                        return dadr;
                    }
                    catch
                    {
                        // The connection is closed here only on failure, because on success the
                        // returned reader still needs it.
                        CloseConnection();
                        throw;
                    }
                    finally
                    {
                        AddDeletedParams(m_cmd);
                    }
                }

            }
            catch (Exception exp)
            {
                throw Logger.Write(exp);
            }
            finally
            {
                Logger.Write();
            }
        }

        public DADataReader ExecuteReaderForTransaction()
        {
            if (!DataEncryptor.IsAllowed)
            { Logger.Write("Unregistered"); return null; }

            try
            {
                if (m_cmdTransaction == null) throw new Exception("Method is not available in the [offline] mode");
                SetValuesFromToken(true);
                m_cmdTransaction.Transaction = m_da.Transaction;
                m_cmdTransaction.Connection = m_da.TransactionConnection;

                if (ArrangeQuery(m_cmdTransaction) == false) return new DADataReader(null);
                {
                    IDataReader resultReader = null;
                    int recordsAffected;
                    try
                    {
                        recordsAffected = 0;
                        foreach (IDbCommand cmd in m_da.GetInternalCommands(m_cmdTransaction))
                        {
                            if (resultReader != null)
                            {
                                resultReader.Close();
                            }
                            resultReader = cmd.ExecuteReader();
                            if (recordsAffected <= 0)
                            {
                                recordsAffected = resultReader.RecordsAffected;

                            }
                        }

                        RearrangeAfterSuccessfullExecution(m_cmdTransaction);
                        // Unlike ExecuteReader, no connection is handed to the reader, since the
                        // connection belongs to the accessor's transaction.
                        DADataReader dadr = new DADataReader(resultReader);
                        dadr.RecordsAffected = recordsAffected;
                        return dadr;
                    }
                    finally
                    {
                        AddDeletedParams(m_cmdTransaction);

                    }
                }
            }
            catch (Exception exp)
            {
                // Rolls back the shared transaction before logging and rethrowing, as
                // ExecuteNoneQueryForTransaction does.
                DataAccessorCollection.Instance.Rollback();
                throw Logger.Write(exp);
            }
            finally
            {
                Logger.Write();
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// The template's {0} is filled with a SET list built from current-version parameters that
        /// hold a value; parameters of other versions, such as conditions, are left in place.
        /// </summary>
        private bool ArrangeUpdateQuery(IDbCommand cmd)
        {
            string timestampParamName = m_da.GetParameterName(Configurations.Provider.TimestampColumnName.DBParameter());
            // A timestamp column, when present, is stamped with the local time on every update.
            if (cmd.Parameters.Contains(timestampParamName))
            {
                ((IDataParameter)cmd.Parameters[timestampParamName]).Value = DateTime.Now;
            }
            string setClause = "";

            foreach (IDataParameter param in cmd.Parameters)
            {
                if (param.SourceVersion == DataRowVersion.Current)
                {
                    // A DBNull value is not null here, so it is written and sets the column to
                    // NULL; only a null value leaves the column out.
                    if (param.Value != null)
                        setClause += string.Format("{0} = {1} ,", m_da.GetEnclosedDbObject(param.SourceColumn), param.ParameterName);
                    else
                    {

                        // A null key parameter is kept, since it may also be referenced by the
                        // condition part of the template.
                        if (!m_fields[param.SourceColumn].IsKey)
                            m_deletedParamList.Add(param);
                    }
                }
            }
            DeleteNotUsedParam(cmd);

            // No assignable value means no update; callers then return 0 or an empty reader.
            if (setClause == "") return false;
            cmd.CommandText = string.Format(m_originalCommandText, setClause.Trim(','));

            return true;
        }

        /// <summary>
        /// The template's {0} and {1} receive matching column and parameter lists, in parameter
        /// order, built only from parameters whose value is not null.
        /// </summary>
        private bool ArrangeInsertQuery(IDbCommand cmd)
        {
            string timestampParamName = m_da.GetParameterName(Configurations.Provider.TimestampColumnName.DBParameter());
            if (cmd.Parameters.Contains(timestampParamName))
            {
                ((IDataParameter)cmd.Parameters[timestampParamName]).Value = DateTime.Now;
            }

            string fieldsClause = "";
            string valuesClause = "";
            foreach (IDataParameter param in cmd.Parameters)
            {
                if (param.Value != null)
                {
                    fieldsClause += string.Format("{0},", m_da.GetEnclosedDbObject(param.SourceColumn));
                    valuesClause += param.ParameterName + ",";
                }
                else m_deletedParamList.Add(param);
            }
            DeleteNotUsedParam(cmd);

            if (fieldsClause == "" || valuesClause == "")
                return false;

            // For example columns A and B with parameters pA and pB give "A,B" and "pA,pB" after
            // the trailing comma is trimmed.
            cmd.CommandText = string.Format(m_originalCommandText, fieldsClause.Trim(','), valuesClause.Trim(','));

            return true;
        }
        /// <summary>
        /// After an update, copies the timestamp just written into the "_Cond" parameter of both
        /// commands, so the next update on this object compares against the new value.
        /// </summary>
        private void RearrangeAfterSuccessfullExecution(IDbCommand cmd)
        {

            if (m_commandAction == CommandAction.Update)
            {
                string timestampParamName = m_da.GetParameterName(Configurations.Provider.TimestampColumnName.DBParameter());
                if (cmd.Parameters.Contains(timestampParamName) && cmd.Parameters.Contains(timestampParamName + "_Cond"))
                {
                    ((IDataParameter)m_cmd.Parameters[timestampParamName + "_Cond"]).Value
                        = ((IDataParameter)cmd.Parameters[timestampParamName]).Value;

                    ((IDataParameter)m_cmdTransaction.Parameters[timestampParamName + "_Cond"]).Value
                        = ((IDataParameter)cmd.Parameters[timestampParamName]).Value;

                }
            }
        }

        /// <summary>
        /// Clearing the list first keeps removals from an earlier build from being removed or
        /// restored again.
        /// </summary>
        private bool ArrangeQuery(IDbCommand cmd)
        {
            m_deletedParamList.Clear();
            if (m_commandAction == CommandAction.Delete)
                return ArrangeDeleteQuery(cmd);
            if (m_commandAction == CommandAction.Update)
                return ArrangeUpdateQuery(cmd);
            if (m_commandAction == CommandAction.Insert)
                return ArrangeInsertQuery(cmd);
            if (m_commandAction == CommandAction.Select)
                return ArrangeSelectQuery(cmd);
            // Any other action builds nothing and returns false, which the execute methods treat
            // as nothing to run.
            return false;
        }
       
        /// <summary>
        /// Public builds run without the execute wrappers, so the caller must call AddDeletedParams
        /// afterwards to restore the removed parameters.
        /// </summary>
        public void ArrangeQuery()
        {
            ArrangeQuery(m_cmd);
        }
        public void ArrangeQuery(bool transactionBased)
        {
            if (transactionBased)
                ArrangeQuery(m_cmdTransaction);
            else ArrangeQuery(m_cmd);
        }

        public void RearrangeAfterExecution(bool transactionBased)
        {
            if (transactionBased)
                RearrangeAfterSuccessfullExecution(m_cmdTransaction);
            else RearrangeAfterSuccessfullExecution(m_cmd);
        }
        public void RearrangeAfterExecution()
        {
            RearrangeAfterSuccessfullExecution(m_cmd);
        }

        public void AddDeletedParams(bool transactionBased)
        {
            if (transactionBased)
                AddDeletedParams(m_cmdTransaction);
            else AddDeletedParams(m_cmd);
        }

        public void AddDeletedParams()
        {
            AddDeletedParams(m_cmd);
        }

        public CommandAction CommandAction
        {
            get
            {
                return m_commandAction;
            }
        }

        /// <summary>
        /// The template must already hold a WHERE clause, since conditions are appended with " and
        /// "; with no conditions the template runs unchanged.
        /// </summary>
        private bool ArrangeDeleteQuery(IDbCommand cmd)
        {
            StringBuilder sbQueryWhereClause = new StringBuilder();
            doArrangementCommonForSelectNDeleteQuery(cmd, sbQueryWhereClause, m_fields.TableName);

            if (sbQueryWhereClause.Length == 0) return true;
            cmd.CommandText = m_originalCommandText
                            + " and " + sbQueryWhereClause.ToString();
            return true;
        }


        /// <summary>
        /// Turns each current-version parameter into a condition; a condition written as "or param
        /// is null" lets an empty parameter match every row.
        /// </summary>
        private void doArrangementCommonForSelectNDeleteQuery(IDbCommand cmd, StringBuilder sbQueryWhereClause, string dbObjectName)
        {
            string conditionSeperator = "";
            for (int i = 0; i < cmd.Parameters.Count; i++)
            {
                IDataParameter dataParam = cmd.Parameters[i] as IDataParameter;
                // Metadata is looked up by the parameter's source column, so every current-version
                // parameter must map to a field in m_fields.
                FieldInfo fi = m_fields[dataParam.SourceColumn];

                if (dataParam.SourceVersion == DataRowVersion.Current)
                {
                    if (dataParam.Value != null && dataParam.Value != DBNull.Value)
                    {
                        if (fi.Type == "text")
                        {
                            // Text fields match exactly for deletes but use like with a null
                            // escape for selects.
                            sbQueryWhereClause.Append(conditionSeperator +
                                                        String.Format(m_commandAction == CommandAction.Delete ? "( {0}.{1} = {2} )" : "( {0}.{1} like {2} or {2} is null )",
                                                        m_da.GetEnclosedDbObject(dbObjectName),
                                                        m_da.GetEnclosedDbObject(fi.Name),
                                                        dataParam.ParameterName));
                        }
                        else if (fi.IsRange)
                        {
                            // Range fields can carry three parameters named "_Cond", "__from_Cond"
                            // and "__to_Cond" after the accessor's parameter name; only a name
                            // that matches one of them adds a condition.
                            string dbParameterName = m_da.GetParameterName(dataParam.SourceColumn.DBParameter());

                            string eqCondParam = string.Format("{0}{1}_{2}",
                                                                dbParameterName,
                                                                string.Empty,
                                                                "Cond");

                            string fromCondParam = string.Format("{0}{1}_{2}",
                                                                dbParameterName,
                                                                "__from",
                                                                "Cond");

                            string toCondParam = string.Format("{0}{1}_{2}",
                                                                dbParameterName,
                                                                "__to",
                                                                "Cond");


                            if (dataParam.ParameterName == eqCondParam)
                            {
                                sbQueryWhereClause.Append(conditionSeperator +
                                                            String.Format("( {0}.{1} = {2} or {2} is null )",
                                                            m_da.GetEnclosedDbObject(dbObjectName),
                                                            m_da.GetEnclosedDbObject(fi.Name),
                                                            dataParam.ParameterName));

                                conditionSeperator = " And ";
                            }
                            else if (dataParam.ParameterName == fromCondParam)
                            {
                                sbQueryWhereClause.Append(conditionSeperator +
                                                            String.Format("(  {0}.{1} >= {2} or {2} is null )",
                                                            m_da.GetEnclosedDbObject(dbObjectName),
                                                            m_da.GetEnclosedDbObject(fi.Name),
                                                            dataParam.ParameterName));

                                conditionSeperator = " And ";
                            }
                            else if (dataParam.ParameterName == toCondParam)
                            {
                                sbQueryWhereClause.Append(conditionSeperator +
                                                            String.Format("(  {0}.{1} <= {2} or {2} is null )",
                                                            m_da.GetEnclosedDbObject(dbObjectName),
                                                            m_da.GetEnclosedDbObject(fi.Name),
                                                            dataParam.ParameterName));

                                conditionSeperator = " And ";
                            }


                        }
                        else
                        {
                            sbQueryWhereClause.Append(conditionSeperator +
                                                        String.Format("(  {0}.{1} = {2} or {2} is null )",
                                                                m_da.GetEnclosedDbObject(dbObjectName),
                                                                m_da.GetEnclosedDbObject(fi.Name),
                                                                dataParam.ParameterName));

                        }
                        conditionSeperator = " And ";
                    }
                    else
                    {
                        // DBNull becomes an "is null" test with no parameter; both DBNull and null
                        // parameters are then removed from the command.
                        if (dataParam.Value == DBNull.Value)
                        {
                            sbQueryWhereClause.Append(conditionSeperator +
                                                        String.Format(" {0}.{1} is null ",
                                                                m_da.GetEnclosedDbObject(dbObjectName),
                                                                m_da.GetEnclosedDbObject(fi.Name)));

                            conditionSeperator = " And ";
                        }
                        m_deletedParamList.Add(dataParam);

                    }
                }
            }


            DeleteNotUsedParam(cmd);

            // Extra where text is appended in parentheses after the generated conditions.
            if (xtraWhereClause != null && xtraWhereClause != string.Empty)
            {
                sbQueryWhereClause.Append(conditionSeperator + string.Format("({0})", xtraWhereClause));
            }
        }

        private bool ArrangeSelectQuery(IDbCommand cmd)
        {
            // The template's {0} receives the join text before conditions are appended, so joins
            // sit ahead of the WHERE conditions.
            cmd.CommandText = string.Format(m_originalCommandText, strJoins);
            StringBuilder sbQueryWhereClause = new StringBuilder();

            doArrangementCommonForSelectNDeleteQuery(cmd, sbQueryWhereClause, m_fields.ViewName);
            if (sbQueryWhereClause.Length > 0)
            {
                cmd.CommandText = cmd.CommandText
                                + " and " + sbQueryWhereClause.ToString();
            }



            // Row-count mode replaces everything up to and including "Select <view>.*" with a
            // count; for example "Select V.* from V where 1=1" becomes "Select count(*) as
            // recordsCount from V where 1=1", and sorting and paging are skipped.
            if (returnRowCount)
            {
                string sel = string.Format("Select {0}.*", m_da.GetEnclosedDbObject(m_fields.ViewName));

                string tmp = cmd.CommandText.Substring(cmd.CommandText.IndexOf(sel) + sel.Length);
                cmd.CommandText = "Select count(*) as recordsCount" + tmp;

                return true;
            }
            else
            {
                if (pageNumber > 0)
                {
                    // Sort columns, direction, page and total count are handed to the accessor,
                    // which returns the paged form of the query.
                    cmd.CommandText = m_da.GeneratePagingQuery(cmd.CommandText, SortedBy, isSortingTypeAscending, pageNumber, pageSize, totalRecords);
                }
                else
                {
                    if (this.SortedBy.Trim() != string.Empty)
                    {
                        string ascString = isSortingTypeAscending ? " ASC " : " DESC ";
                        // Without paging the same per-column direction is applied as in the cached
                        // path; SortedBy always includes the key fields, so an order by is added
                        // whenever the table has keys.
                        cmd.CommandText = cmd.CommandText + " order by " + this.SortedBy.Replace(",", ascString + ",") + ascString;
                    }
                }

                return true;
            }
        }
        private void DeleteNotUsedParam(IDbCommand cmd)
        {
            foreach (object param in m_deletedParamList)
                cmd.Parameters.Remove(param);
        }

        /// <summary>
        /// Re-adds removed parameters at the end of the collection, so the parameter order can
        /// change between runs.
        /// </summary>
        private void AddDeletedParams(IDbCommand cmd)
        {
            foreach (object param in m_deletedParamList)
                cmd.Parameters.Add(param);
        }
        #endregion

        #region Public RunTime Interface
        public IDbCommand ClassicCommand
        {
            get { return m_cmd; }
        }

        /// <summary>
        /// Getter reads the value from m_cmd, falling back to the "_KeyParam" parameter; it returns
        /// null offline and DBNull when neither parameter exists.
        /// </summary>
        public object this[string fieldName]
        {
            get
            {
                if (m_cmd == null) return null;
                object retVal = DBNull.Value;
                string paramName = m_da.GetParameterName(fieldName.DBParameter());
                if (m_cmd.Parameters.Contains(paramName))
                {
                    retVal = ((IDataParameter)m_cmd.Parameters[paramName]).Value;
                }
                else
                {
                    if (m_cmd.Parameters.Contains(paramName + "_KeyParam"))
                    {
                        retVal = ((IDataParameter)m_cmd.Parameters[paramName + "_KeyParam"]).Value;
                    }
                }


                return retVal;
            }
            set
            {
                // The raw value, even null, is kept for the cache filter; GetDataReaderFromCache
                // skips null entries.
                if (htCacheFilter.Contains(fieldName))
                {
                    htCacheFilter[fieldName] = value;
                }
                else
                {
                    htCacheFilter.Add(fieldName, value);
                }
                if (m_cmd != null)
                {
                    // Null becomes DBNull for the commands, so setting null asks for an "is null"
                    // condition or a NULL write, unlike CleanParam, which leaves the field out.
                    if (value == null)
                    {
                        value = DBNull.Value;
                    }

                    string paramName = m_da.GetParameterName(fieldName.DBParameter());
                    if (m_cmd.Parameters.Contains(paramName))
                    {
                        ((IDataParameter)m_cmd.Parameters[paramName]).Value = value;
                    }
                    else
                    {
                        if (m_cmd.Parameters.Contains(paramName + "_KeyParam"))
                        {
                            ((IDataParameter)m_cmd.Parameters[paramName + "_KeyParam"]).Value = value;
                        }

                    }

                    if (m_cmdTransaction.Parameters.Contains(paramName))
                    {
                        ((IDataParameter)m_cmdTransaction.Parameters[paramName]).Value = value;
                    }
                    else
                    {
                        if (m_cmdTransaction.Parameters.Contains(paramName + "_KeyParam"))
                        {
                            ((IDataParameter)m_cmdTransaction.Parameters[paramName + "_KeyParam"]).Value = value;
                        }

                    }
                }

            }
        }
        public void CleanParams()
        {
            foreach (string key in m_fields.Keys)
                CleanParam(key);
        }

        /// <summary>
        /// Sets the parameter value to null rather than DBNull, so the query builders drop the
        /// field, and removes its cache filter.
        /// </summary>
        public void CleanParam(string fieldName)
        {
            string paramName = m_da.GetParameterName(fieldName.DBParameter());
            if (m_cmd.Parameters.Contains(paramName))
            {
                ((IDataParameter)m_cmd.Parameters[paramName]).Value = null;
            }

            if (m_cmdTransaction.Parameters.Contains(paramName))
            {
                ((IDataParameter)m_cmdTransaction.Parameters[paramName]).Value = null;
            }

            if (htCacheFilter.ContainsKey(fieldName))
                htCacheFilter.Remove(fieldName);
        }

        private void CloseConnection()
        {
            if (m_cmd == null) return;
            if (m_isOpen)
            {
                m_cmd.Connection.Close();
                m_isOpen = false;
            }
        }

        /// <summary>
        /// If a connection is already marked open, such as one left with a reader, a new connection
        /// is created and opened instead of reusing it.
        /// </summary>
        private void OpenConnection()
        {
            if (m_cmd == null) return;
            if (m_isOpen == false)
            {
                m_cmd.Connection.Open();
                m_isOpen = true;
            }
            else
            {
                m_cmd.Connection = m_da.CreateNewConnection();
                m_cmd.Connection.Open();
            }
        }

        private void SetValuesFromToken(bool transactionBased)
        {
            try
            {
                // Only inserts take token values; each token field is set through the indexer, so
                // both commands and the cache filter receive it.
                if (m_commandAction != CommandAction.Insert) return;
                DataAccessor accessor = DataAccessorCollection.DefaultAccessor;

                foreach (FieldInfo fInfo in m_fields.TokenFields)
                {
                    this[fInfo.Name] = accessor.GetTokenValue(fInfo.TokenId, transactionBased, true);
                }
            }
            catch (Exception e)
            {
                throw Logger.Write(e);
            }
            finally
            {
            }
        }
        #endregion

        #region public Properties
        public IDbTransaction Transaction
        {
            get
            {
                if (m_cmdTransaction == null) return null;
                return m_cmdTransaction.Transaction;
            }
            set
            {
                if (m_cmdTransaction == null) return;
                m_cmdTransaction.Transaction = value;
            }

        }

        public string WhereClause
        {
            get
            {
                return xtraWhereClause;
            }
            set
            {
                xtraWhereClause = value;
            }
        }

        public string Joins
        {
            get
            {
                return strJoins;
            }
            set
            {
                strJoins = value;
            }
        }


        public bool ReturnRowCount
        {
            get
            {
                return returnRowCount;
            }
            set
            {
                returnRowCount = value;
            }
        }


        public int PageSize
        {
            get
            {
                return pageSize;
            }
            set
            {
                pageSize = value;
            }
        }

        public int PageNumber
        {
            get
            {
                return pageNumber;
            }
            set
            {
                pageNumber = value;
            }
        }

        public long? TotalRecords
        {
            get
            {
                return totalRecords;
            }
            set
            {
                totalRecords = value;
            }

        }

        /// <summary>
        /// Getter appends each key field not already named in the sort list; for example "Name,
        /// Code" with keys Code and Id gives "Name, Code , Id", and an empty list gives the keys
        /// alone.
        /// </summary>
        public string SortedBy
        {
            get
            {
                if (needToRemakeSortedBy)
                {
                    string sorted = sortedBy == null ? string.Empty : sortedBy.Trim();
                    string[] strparts = new string[0];
                    if (sorted != string.Empty)
                        strparts = sorted.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);


                    string keyPart = string.Empty;

                    if (m_fields.KeyFields.Count > 0)
                    {
                        string joint = string.Empty;
                        foreach (FieldInfo info in m_fields.KeyFields)
                        {
                            bool nextInfo = false;

                            foreach (string strpart in strparts)
                                if (strpart.Trim().ToUpper() == info.Name.ToUpper())
                                {
                                    nextInfo = true;
                                    break;
                                }

                            if (nextInfo)
                                continue;

                            keyPart = keyPart + joint + info.Name;
                            joint = " , ";
                        }
                    }

                    sortedBy = (sorted == string.Empty)
                                   ? keyPart
                                   : (keyPart == string.Empty) ? sorted : sorted + " , " + keyPart;

                    needToRemakeSortedBy = false;
                }

                return sortedBy;
            }

            set
            {
                sortedBy = value;

                // The list is not recomputed here; the flag defers that to the next read of the
                // getter.
                needToRemakeSortedBy = true;
            }
        }

        public bool IsSortingTypeAscending
        {
            get
            {
                return isSortingTypeAscending;
            }
            set
            {
                isSortingTypeAscending = value;
            }
        }
        public ObjectPool Pool
        {
            get
            {
                return m_pool;
            }
            set
            {
                m_pool = value;
            }
        }

        #endregion
    }








}
