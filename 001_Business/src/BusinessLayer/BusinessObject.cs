using System;
using System.Data;
using System.Data.OleDb;
using System.Collections.Generic;
using System.Collections;
using RenlaRa.Logging;
using RenlaRa.Utils;
using RenlaRa.DataAccessLayer;
using RenlaRa.Common;
using Configurations = RenlaRa.DataAccessLayer.Configurations;

namespace RenlaRa.BusinessLayer
{
    /// <summary>
    /// Wraps a single record. The paper holds original and pending values. Insert, update and
    /// delete commands are pooled per key of accessor name and table name.
    /// </summary>
    public abstract class BusinessObject
    {
        /// <summary>
        /// Holds the DataAccessor that will be used in accessing the database. (m_da)
        /// </summary>
        DataAccessor m_da;

        /// <summary>
        /// Holds the collection of the DAFields
        /// </summary>
        protected BusinessObjectPaper m_paper;

        protected CommandCreatorHandler selectCmdCreator;
        protected CommandCreatorHandler updateCmdCreator;
        protected CommandCreatorHandler deleteCmdCreator;
        protected CommandCreatorHandler insertCmdCreator;

        /// <summary>
        /// When asked to update a row which is deleted before
        /// </summary>
        public static event TakeDecisionDelegate<string, DataRow, bool> OnAskingToUpdateDeletedRow;

        protected BusinessObject() : this(DataAccessorCollection.DefaultAccessorName) { }

        /// <summary>
        /// identifies the insert / update / delete command pools to reInitiate pools on table name changing
        /// concatenation of the DA name and the table name
        /// </summary>
        internal static string OBJECT_TYPE_KEY_FORMAT_STRING = "DA:{0}_TBL:{1}";

        bool isEditMode = false;
        protected string m_objectTypeKey=string.Empty;
        /// <summary>
        /// Starts in insert mode. PopulateWithCommandCreators runs before m_da and m_paper are set,
        /// so overrides must not use them. Table_Name is called from here, before any derived
        /// constructor body runs.
        /// </summary>
        protected BusinessObject(string strConnectionId)
        {
            try
            {
                PopulateWithCommandCreators( ref selectCmdCreator, ref updateCmdCreator, ref insertCmdCreator , ref deleteCmdCreator );
                m_da = DataAccessorCollection.Instance[strConnectionId];
                m_paper = new BusinessObjectPaper(GetFieldInfoCollection());
                m_objectTypeKey = string.Format(OBJECT_TYPE_KEY_FORMAT_STRING, strConnectionId, Table_Name);
            }
            catch (Exception ex)
            {
                throw Logger.Write(ex);
            }
            finally { }
        }

        protected BusinessObject(BusinessObjectPaper boPaper)
            : this(boPaper, DataAccessorCollection.Instance[DataAccessorCollection.DefaultAccessorName]) { }

        protected BusinessObject(BusinessObjectPaper boPaper, string strConnectionId)
            : this(boPaper, DataAccessorCollection.Instance[strConnectionId]) { }

        /// <summary>
        /// Starts in edit mode, because the supplied paper is taken to describe an existing record.
        /// </summary>
        protected BusinessObject(BusinessObjectPaper boPaper, DataAccessor da)
        {
            PopulateWithCommandCreators( ref selectCmdCreator, ref updateCmdCreator, ref insertCmdCreator , ref deleteCmdCreator );
            m_da = da;
            m_paper = boPaper;
            isEditMode = true;
            m_objectTypeKey = string.Format(OBJECT_TYPE_KEY_FORMAT_STRING, da.Name, Table_Name);
        }

        public BusinessObjectPaper Paper
        {
            get
            {
                return m_paper;
            }
        }

        /// <summary>
        /// pointer to an established collection of commands pooled
        /// Use: used in building pool of update commands. 
        /// </summary>
        static Dictionary<string, ObjectPool> m_daUpdateCommandPools = new Dictionary<string, ObjectPool>();

        /// <summary>
        /// Holds the linking commands for the different Business Objects types
        /// </summary>
        static Dictionary<string, ObjectPool> m_daInsertCommandPools = new Dictionary<string, ObjectPool>();

        /// <summary>
        /// Holds the linking commands for the different Business Objects types
        /// </summary>
        static Dictionary<string, ObjectPool> m_daDeleteCommandPools = new Dictionary<string, ObjectPool>();

        /// <summary>
        /// identify how to build the command (i.e. which table, which columns, which parameters)
        /// </summary>
        /// <returns>out reference to the fields info.</returns>

        protected abstract FieldInfoCollection GetFieldInfoCollection();

        /// <summary>
        /// A table name that defines the storage file physical name.
        /// (Required by concrete wrappers)
        /// </summary>
        protected abstract string Table_Name { get; }

        protected abstract string View_Name { get; }

        /// <summary>
        /// A table name that defines the DataTable name.
        /// (Required by concrete wrappers)
        /// </summary>
        protected abstract string DataTable_Name { get; }

        protected abstract BusinessObjectRelationCollection ChildRelations { get; }
        protected abstract BusinessObjectRelationCollection ParentRelations { get; }
        protected abstract void PopulateWithCommandCreators( ref CommandCreatorHandler selectCmdCreator , ref CommandCreatorHandler updateCmdCreator , ref CommandCreatorHandler insertCmdCreator , ref CommandCreatorHandler deleteCmdCreator );
        protected abstract void RefreshCache();

        /// <summary>
        /// Get the insert command
        /// </summary>
        /// <returns>DataAccessLayer.Command to insert a new Record in the Database</returns>
        private DACommand GetInsertCommand()
        {
            ObjectPool objectPool;
            lock(m_daInsertCommandPools)
            {
                if (!m_daInsertCommandPools.ContainsKey(m_objectTypeKey))
                {
                    // The pool is created once per key under the lock. Its factory captures this
                    // instance, so commands for the key are always built from the first object's
                    // accessor, fields and creator.
                    objectPool = new ObjectPool(m_objectTypeKey + " (Insert Command)",
                        delegate()
                                {
                                    return m_da.Create_InsertDACommand(Table_Name, View_Name, m_paper.FieldsDefinitions, insertCmdCreator);
                                });
                    m_daInsertCommandPools.Add(m_objectTypeKey, objectPool);
                }
                objectPool = m_daInsertCommandPools[m_objectTypeKey];
            }
            // Taken outside the lock. The caller must hand the command back through
            // daCommand.Pool.ReleaseObject.
            return (DACommand)objectPool.GetObject();
        }

        /// <summary>
        /// Get the update command (Data Access Layer Command)
        /// </summary>
        /// <returns>DataAccessLayer.Command to update a Record in the Database with new values</returns>
        private DACommand GetUpdateCommand()
        {
            ObjectPool objectPool;
            lock (m_daUpdateCommandPools)
            {
                if (!m_daUpdateCommandPools.ContainsKey(m_objectTypeKey))
                {
                    objectPool = new ObjectPool(m_objectTypeKey + " (Update Command)",
                        delegate()
                                {
                                    return m_da.Create_UpdateDACommand(Table_Name, View_Name, m_paper.FieldsDefinitions, updateCmdCreator);
                                });
                    m_daUpdateCommandPools.Add(m_objectTypeKey, objectPool);
                }
                objectPool = m_daUpdateCommandPools[m_objectTypeKey];
            }
            return (DACommand)objectPool.GetObject();
        }

        /// <summary>
        /// Get the delete command (Data Access Layer Command)
        /// </summary>
        /// <returns>DataAccessLayer.Command to delete a Record in the Database</returns>
        private DACommand GetDeleteCommand()
        {
            ObjectPool objectPool;
            lock (m_daDeleteCommandPools)
            {
                if (!m_daDeleteCommandPools.ContainsKey(m_objectTypeKey))
                {
                    objectPool = new ObjectPool(m_objectTypeKey + " (Delete Command)",
                        delegate()
                                {
                                    return m_da.Create_DeleteDACommand(Table_Name, m_paper.FieldsDefinitions, deleteCmdCreator);
                                });
                    m_daDeleteCommandPools.Add(m_objectTypeKey, objectPool);
                }
                objectPool = m_daDeleteCommandPools[m_objectTypeKey];
            }
            return (DACommand)objectPool.GetObject();
        }

        /// <summary>
        /// resets the dirty fields of the command
        /// </summary>
        /// <param name="daCommand"></param>
        private void CleanDirtyParams(DACommand daCommand)
        {
            // Clears exactly the parameters PaperToCommand set, so a pooled command carries no
            // values to its next user. It must run while ModifiedKeys still matches what was
            // written, that is, before Accept.
            foreach (string fieldUniqueName in m_paper.ModifiedKeys)
            {
                daCommand.CleanParam(fieldUniqueName);
            }

            foreach (FieldInfo field in m_paper.FieldsDefinitions.KeyFields)
            {
                daCommand.CleanParam(field.Name + "_Cond");
            }

            foreach (FieldInfo field in m_paper.FieldsDefinitions.SpecialFields)
            {
                daCommand.CleanParam(field.Name + "_Cond");
            }
        }

        /// <summary>
        /// get back a populated DataRow object and populate this one with it
        /// </summary>
        /// <param name="dr"></param>
        public void PopulateThis(DataRow dr)
        {
            PopulatePaper(dr, m_paper);
        }

        /// <summary>
        /// get back a populated DataRow object and populate the BusinessObjectPaper with it
        /// </summary>
        /// <param name="dr"></param>
        public static void PopulatePaper(DataRow dr, BusinessObjectPaper paper)
        {
            // Every column must have an Original version. DBNull values become null through the
            // paper setter.
            foreach (DataColumn column in dr.Table.Columns)
            {
                //case current and original has different values ....
                if (dr[column.ColumnName, DataRowVersion.Current] != dr[column.ColumnName, DataRowVersion.Original])
                {
                    paper[column.ColumnName] = dr[column.ColumnName, DataRowVersion.Current];
                }
                //set original
                paper[column.ColumnName, true] = dr[column.ColumnName, DataRowVersion.Original];
            }
        }

        /// <summary>
        /// moves the contents of the paper to the command to be ready for execution
        /// </summary>
        /// <param name="daCommand">a synchronized command object restoreSynchronization must be permitted for this command</param>
        private void PaperToCommand(DACommand daCommand)
        {
            // Only modified fields are written as values. Key and special fields also fill their
            // "_Cond" parameters.
            foreach (string fieldUniqueName in m_paper.ModifiedKeys)
            {
                daCommand[fieldUniqueName] = m_paper[fieldUniqueName];
            }
            foreach (FieldInfo field in m_paper.FieldsDefinitions.KeyFields)
            {
                // The condition uses the original value, so the statement matches the record as it
                // was read. A record with no original value falls back to the current one.
                daCommand[field.Name + "_Cond"] = m_paper[field.Name, true] != null ? m_paper[field.Name, true] : m_paper[field.Name];
            }
            foreach (FieldInfo field in m_paper.FieldsDefinitions.SpecialFields)
            {
                daCommand[field.Name + "_Cond"] = m_paper[field.Name, true] != null ? m_paper[field.Name, true] : m_paper[field.Name];
            }
        }

        /// <summary>
        /// Updating is a Combination behaviour of UPDATE sql command plus OPEN command.
        /// </summary>
        public void Update()
        {
            // Forces the update path, whichever constructor was used.
            isEditMode = true;
            Save(false);
        }

        public void Update(bool isTransationBased)
        {
            isEditMode = true;
            Save(isTransationBased);
        }

        /// <summary>
        /// Inserting is a Combination behaviour of INSERT sql command plus OPEN command.
        /// </summary>
        public void Insert()
        {
            // Forces the insert path. The deleted-row check may still turn it into an update.
            isEditMode = false;
            Save(false);
        }

        public void Insert(bool isTransationBased)
        {
            isEditMode = false;
            Save(isTransationBased);
        }

        /// <summary>
        /// Inserts or Updates the actual variable values (CurrentValues) in the Current record
        /// resulted from Insert() or Open() record.
        /// Call this method in the case of a UPDATE command resulted Exception and only 
        /// when resolve the error in the code.
        /// </summary>
        public void Save()
        {
            Save(false);
        }

        public void Save(bool isTransationBased)
        {

            // When not allowed, it only logs and returns; nothing is written and no exception is
            // raised.
            if (!(DataEncryptor.IsAllowed))
            {
                Logger.Write("Unregistered");
                return;
            }
            // With no pending changes nothing is executed, and no concurrency check happens.
            if (!m_paper.IsModified)
            {
                return;
            }
            try
            {
                // False means the handler declined to revive a deleted row. Nothing is saved and
                // the pending values are kept.
                if (!doAppropriateWrokWhenEntityContains_WhenDeleted_Field(isTransationBased))
                {
                    return;
                }
                if (!isEditMode)
                {
                    DACommand daCommand = GetInsertCommand();

                    DADataReader rdr = null;
                    try
                    {
                        //Fill the DataBase Access Laiyer Insert Command
                        PaperToCommand(daCommand);
                        //Execute the command
                        try
                        {
                            if (isTransationBased)
                            {
                                rdr = daCommand.ExecuteReaderForTransaction();
                            }
                            else
                            {
                                rdr = daCommand.ExecuteReader();
                            }
                        }
                        finally
                        {
                            // Runs even when execution throws, so the pooled command is always
                            // left clean.
                            CleanDirtyParams(daCommand);
                        }
                    }
                    finally
                    {
                        //Return Back the Command Object for using by another BusinessLayer.BusinessObject
                        daCommand.Pool.ReleaseObject(daCommand);
                    }

                    // The reader is still used after its command has been returned to the pool.
                    try
                    {
                        RefreshCache();
                        // A returned row, such as database-generated values, becomes the original
                        // state. The object then switches to edit mode, so the next Save updates
                        // instead of inserting again.
                        if (rdr.MoveNext())
                        {
                            ReaderToPaper(m_paper, rdr);
                            isEditMode = true;
                        }
                    }
                    finally
                    {
                        rdr.Close();
                    }
                }
                else
                {
                    DACommand daCommand = GetUpdateCommand();
                    DADataReader rdr = null;
                    try
                    {
                        //Fill the DataBase Access Laiyer Update Command
                        PaperToCommand(daCommand);
                        //Execute the command
                        try
                        {
                            if (isTransationBased)
                            {
                                rdr = daCommand.ExecuteReaderForTransaction();
                            }
                            else
                            {
                                rdr = daCommand.ExecuteReader();
                            }
                        }
                        finally
                        {
                            CleanDirtyParams(daCommand);
                        }
                    }
                    finally
                    {
                        //Return Back the Command Object for using by another BusinessLayer.BusinessObject
                        daCommand.Pool.ReleaseObject(daCommand);
                    }

                    // Zero affected rows means no record still matched the original key and
                    // special values, so the update is reported as a concurrency conflict. Pending
                    // values are not accepted.
                    try
                    {
                        //exception due to change to concurrency exceptions
                        if (rdr.RecordsAffected == 0)
                        {
                            throw new DBConcurrencyException("[UC] Row is not updated due to conflict of data");
                        }
                        RefreshCache();
                        if (rdr.MoveNext())
                        {
                            ReaderToPaper(m_paper, rdr);
                        }
                    }
                    finally
                    {
                        rdr.Close();
                    }
                }
                // Reached only on success. Pending values become originals, and a repeated Save
                // returns early.
                m_paper.Accept();
            }
            catch (Exception ex)
            {
                throw Logger.Write(ex);
            }
            finally
            {
                Logger.Write();
            }
        }

        /// <summary>
        /// if the table that will subject to the operation contains WhenDeleted column
        /// it will check if this row is deleted before added again to the table
        /// on true return, the operation will complete otherwise it will not
        /// </summary>
        /// <returns></returns>
        private bool doAppropriateWrokWhenEntityContains_WhenDeleted_Field(bool transactionBased)
        {
            // Applies only on insert, and only when the provider names a WhenDeleted column that
            // this entity defines. Every other case proceeds normally.
            if ((!isEditMode && (!string.IsNullOrEmpty(Configurations.Provider.WhenDeletedColumnName))) && (m_paper.FieldsDefinitions.Contains(Configurations.Provider.WhenDeletedColumnName)))
            {
                #region build filter
                string condition = string.Empty;
                string separator = string.Empty;
                // Builds a filter such as "Code = 'O''Brien' And Kind = '2'". Every value is
                // compared as a quoted string with single quotes doubled.
                foreach (string field in FiledsForCheckingDuplication)
                {
                    if (this[field] == null)
                    {
                        throw new Exception("[When Deleted] value of fields selected for duplication check, should not be null.");
                    }
                    condition += separator + string.Format("{0} = '{1}'", field, this[field].ToString().Replace("'", "''"));
                    separator = " And ";
                }
                // An empty field list throws rather than querying without a filter.
                if (condition == string.Empty)
                {
                    throw new Exception("[When Deleted] no field is selected for duplication check.");
                }
                #endregion
                #region execute validation method
                // Looks only for matching rows that are marked deleted. When several match, only
                // the first is used.
                DataTable dtbl = m_da.doExecuteFillQuery(string.Format("select * from {0} where {1} and {2} is not null", View_Name, condition, Configurations.Provider.WhenDeletedColumnName), transactionBased);
                if (dtbl.Rows.Count == 0)
                {
                    return true;
                }
                DataRow dr = dtbl.Rows[0];
                #endregion
                #region if there's a handler for when a row is about to be updated after deletion, call this handler
                // With no handler, a deleted row is always revived.
                if (OnAskingToUpdateDeletedRow != null)
                {
                    if (!OnAskingToUpdateDeletedRow(Table_Name, dr))
                    {
                        return false;
                    }
                }
                #endregion
                #region copy values to existing deleted row
                // The pending values go onto the fetched row, so its stored values become
                // originals. Those originals later serve as the "_Cond" values for the update.
                foreach (string columnName in m_paper.ModifiedKeys)
                {
                    dr[columnName] = (m_paper[columnName] == null) ? DBNull.Value : m_paper[columnName];
                }
                #endregion
                #region populate the paper from the deleted row
                PopulateThis(dr);
                #endregion
                #region now this object is in update mode
                this.isEditMode = true;
                #endregion
                #region null the reocrd that will not be updated but deleted!
                // Setting the column to null marks it modified, so the update clears the deletion
                // mark.
                this[Configurations.Provider.WhenDeletedColumnName] = null;
                #endregion

                return true;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Each object might overwrite this property to supply the column names that will be queryied
        /// to check for for deleted row. Meaning that if a previously deleted row is added to the table
        /// with the same values for the below columns, it will not be added as new row but rather, 
        /// override the deleted row with the below values and the when deleted value will be reset throuh
        /// calling Open method. In other words, tell the entity that they can be duplicated if one of them
        /// is deleted
        /// </summary>
        protected virtual IEnumerable<string> FiledsForCheckingDuplication
        {
            // Evaluated lazily on each enumeration. Overrides decide which values identify a
            // duplicate.
            get
            {
                //by default: the key fields are checked for deleted rows
                foreach (FieldInfo field in m_paper.FieldsDefinitions.KeyFields)
                {
                    yield return field.Name;
                }
            }
        }

        /// <summary>
        /// Delete the matching record from DataBase Table.
        /// </summary>
        public void Delete()
        {
            Delete(false);
        }

        /// <summary>
        /// Delete the matching record from DataBase Table.
        /// </summary>
        public void Delete(bool isTransationBased)
        {
            // The affected row count is not checked, so deleting a missing record raises nothing.
            // The paper is left unchanged.
            try
            {
                DACommand daCommand = GetDeleteCommand();

                try
                {
                    //Fill the DataBase Access Laiyer Delete Command
                    PaperToCommand(daCommand);
                    //Execute the command
                    try
                    {
                        if (isTransationBased)
                        {
                            daCommand.ExecuteNoneQueryForTransaction();
                        }
                        else
                        {
                            daCommand.ExecuteNoneQuery();
                        }
                    }
                    finally
                    {
                        CleanDirtyParams(daCommand);
                    }
                }
                finally
                {
                    //Return Back the Command Object for using by another BusinessLayer.BusinessObject
                    daCommand.Pool.ReleaseObject(daCommand);
                }
                RefreshCache();
            }
            catch (Exception ex)
            {
                throw Logger.Write(ex);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Fetch the DataReader and Populate data into paper
        /// </summary>
        /// <param name="paper">Sets to Paper with current reader values</param>
        /// <param name="rdr">DataReader to Read values from It</param>
        internal static void ReaderToPaper(BusinessObjectPaper paper, DADataReader rdr)
        {
            // The reader must supply a column for every defined field. Accept then makes the read
            // values the originals, with nothing pending.
            try
            {
                foreach (string uniqueName in paper.FieldsDefinitions.Keys)
                {
                    paper[uniqueName] = rdr[uniqueName];
                }
                paper.Accept();
            }
            catch (Exception ex)
            {
                throw Logger.Write(ex);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Reads return the pending value if there is one, otherwise the original. A field never
        /// set reads as null.
        /// </summary>
        public virtual object this[string fieldName]
        {
            set
            {
                m_paper[fieldName] = value;
            }
            get
            {
                return m_paper[fieldName];
            }
        }
        public override string ToString()
        {
            return m_paper.ToString();
        }

        public string ObjectData
        {
            get
            {
                return this.ToString();
            }
        }
    }
}
