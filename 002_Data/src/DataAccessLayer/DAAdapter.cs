/*
 * Wraps a provider data adapter, plus a second adapter used inside transactions, and offers fill,
 * schema-fill and update operations on a single DataTable. Each operation renames the table to
 * "Table" and puts it in its own DataSet or a temporary one. It then runs the provider adapter,
 * and a finally block restores the name and empties any temporary DataSet. The four DACommand
 * wrappers are built once in the constructor, and the transactional paths first copy the
 * accessor's current transaction onto them. Errors are logged and rethrown through Logger.Write.
 */
namespace RenlaRa.DataAccessLayer
{
	using System;
	using System.Data;

	using RenlaRa.Common;
	using RenlaRa.Logging;
	using RenlaRa.DataAccessLayer;


	public class DAAdapter : IPooledObject
	{
        #region Fields ...
		
		private ObjectPool m_pool;
		
		/// <summary>
		/// Adapter for ordinary calls; when null the instance is offline and the methods that check
		/// it throw.
		/// </summary>
		private IDbDataAdapter m_adapter;
		/// <summary>
		/// Adapter whose commands get the accessor's transaction from SetTransaction before
		/// FillForTransaction and UpdateForTransaction run it.
		/// </summary>
		private IDbDataAdapter m_adapterTransaction;
		
		
		DataAccessor m_da;
		
		DACommand m_cmdSelect;
		DACommand m_cmdUpdate;
		DACommand m_cmdInsert;
		DACommand m_cmdDelete;
		
		/// <summary>
		/// Field metadata handed to each DACommand when an adapter is present; the offline branch
		/// does not pass it on.
		/// </summary>
		FieldInfoCollection m_fields;
		
		
		#endregion

		/// <summary>
		/// Pairs each provider command with the matching command of the transactional adapter in
		/// one DACommand per action. The parameterless Logger.Write in finally runs on success and
		/// failure alike.
		/// </summary>
		public DAAdapter(IDbDataAdapter adapter, DataAccessor da, IDbDataAdapter adapterTransaction, FieldInfoCollection fields)
		{
			try
			{
				m_adapter = adapter;
				m_adapterTransaction = adapterTransaction;
				
				m_da = da;
                m_fields = fields;

                if (m_adapter != null)
                {
                    m_cmdSelect = new DACommand(adapter.SelectCommand, da, adapterTransaction.SelectCommand, m_fields, CommandAction.Select);
                    m_cmdDelete = new DACommand(adapter.DeleteCommand, da, adapterTransaction.DeleteCommand, m_fields, CommandAction.Delete);
                    m_cmdInsert = new DACommand(adapter.InsertCommand, da, adapterTransaction.InsertCommand, m_fields, CommandAction.Insert);
                    m_cmdUpdate = new DACommand(adapter.UpdateCommand, da, adapterTransaction.UpdateCommand, m_fields, CommandAction.Update);
                }
                else
                {
                    // Offline: the commands wrap no provider command and get no field collection.
                    m_cmdSelect = new DACommand(null, da, null, CommandAction.Select);
                    m_cmdDelete = new DACommand(null, da, null, CommandAction.Delete);
                    m_cmdInsert = new DACommand(null, da, null, CommandAction.Insert);
                    m_cmdUpdate = new DACommand(null, da, null, CommandAction.Update);
                }

			}
			catch(Exception ex)
			{
				throw Logger.Write(ex);
			}
			finally
			{
				Logger.Write();
			}
		}

        #region Fill ...
        /// <summary>
        /// Loads the select command's cached rows into dt, reading each row's ItemArray through the
        /// DataRowReader held by the cached reader. LoadDataRow with acceptChanges true leaves
        /// loaded rows Unchanged, and where dt has a primary key a matching row is updated instead
        /// of a new one being added.
        /// </summary>
        public void FillFromCache(DataTable dt)
        {
            DADataReader drdr = m_cmdSelect.GetDataReaderFromCache();

            DataRowReader rdrClassic = drdr.ClassicDataReader as DataRowReader;

            try
            {
                // BeginLoadData suspends notifications, index upkeep and constraint checks for the
                // loop. EndLoadData in finally restores them even if a read fails, and constraint
                // violations surface there.
                dt.BeginLoadData();

                while (rdrClassic.Read())
                {
                    dt.LoadDataRow(rdrClassic.CurrentDataRow.ItemArray, true);
                }
            }
            finally
            {
                dt.EndLoadData();
            }
        }

		/// <summary>
		/// Fills dt through the ordinary adapter, calling the select command's ArrangeQuery before
		/// the fill and RearrangeAfterExecution after it.
		/// </summary>
		public void Fill(DataTable dt)
		{
			try 
			{
				if(m_adapter == null) throw new Exception("Method is not available in the [offline] mode");

				// DataAdapter.Fill(DataSet) writes into the table named "Table" by default, so dt
				// takes that name for the call and gets its own name back in finally.
				String sTableName = dt.TableName;
				dt.TableName = "Table";
				
				DataSet dsOriginal = dt.DataSet;
				DataSet ds;
				// A DataTable can belong to only one DataSet, so a table with none goes into a
				// temporary one, which is emptied afterwards to release dt.
				if(dsOriginal == null) 
				{
					ds = new DataSet();
					ds.Tables.Add(dt);
				}
				else 
				{
					ds = dsOriginal;
				}

			    try
			    {
                    SelectCommand.ArrangeQuery();
				    m_adapter.Fill(ds);
                    // Runs only when the fill succeeds, while AddDeletedParams in finally runs
                    // either way.
                    SelectCommand.RearrangeAfterExecution();
			    }
			    catch(Exception ex)
			    {
				    throw ex;
			    }
			    finally
			    {
				    SelectCommand.AddDeletedParams();

				    if(dsOriginal == null) ds.Tables.Clear();

				    dt.TableName = sTableName;
			    }
			}
			catch(Exception ex)
			{
				// The inner finally has already restored the name, so the log shows the caller's
				// table name.
				throw Logger.Write(String.Format("Table Name = '{0}'", dt.TableName), ex);
			}
			finally
			{
				Logger.Write();
			}
		}

		/// <summary>
		/// Same steps as Fill, but through the transactional adapter. SetTransaction binds every
		/// command to the accessor's transaction before the query is arranged, and the select
		/// command's three steps receive true.
		/// </summary>
		public void FillForTransaction(DataTable dt)
		{
			try 
			{
				if(m_adapterTransaction == null) throw new Exception("Method is not available in the [offline] mode");


				String sTableName = dt.TableName;
				dt.TableName = "Table";
				
				DataSet dsOriginal = dt.DataSet;
				DataSet ds;
				if(dsOriginal == null) 
				{
					ds = new DataSet();
					ds.Tables.Add(dt);
				}
				else 
				{
					ds = dsOriginal;
				}

				try
				{

					SetTransaction();

                    SelectCommand.ArrangeQuery(true);
					m_adapterTransaction.Fill(ds);
                    SelectCommand.RearrangeAfterExecution(true);
				}

				catch(Exception ex)
				{
					throw ex;
				}
				finally
				{
                    SelectCommand.AddDeletedParams(true);

					if(dsOriginal == null) ds.Tables.Clear();

					dt.TableName = sTableName;
				}
			}
			catch(Exception ex)
			{

				throw Logger.Write(String.Format("Table Name = '{0}'", dt.TableName), ex);
			}
			finally
			{
				Logger.Write();
			}
		}

		/// <summary>
		/// Adds the schema as the source reports it, ignoring table mappings, to dt. Returns
		/// without work when ValidateQuery fails, and unlike Fill it never calls AddDeletedParams.
		/// </summary>
		public void FillSchema(DataTable dt)
		{
			try 
			{
				if(m_adapter == null) throw new Exception("Method is not available in the [offline] mode");

				if(!ValidateQuery()) return;
				
				String sTableName = dt.TableName;
				dt.TableName = "Table";
				
				DataSet dsOriginal = dt.DataSet;
				DataSet ds;
				if(dsOriginal == null) 
				{
					ds = new DataSet();
					ds.Tables.Add(dt);
				}
				else 
				{
					ds = dsOriginal;
				}

				try
				{
                    SelectCommand.ArrangeQuery();
                    m_adapter.FillSchema(ds, SchemaType.Source);
                    SelectCommand.RearrangeAfterExecution();
				}
				finally
				{
					if(dsOriginal == null) ds.Tables.Clear();

					dt.TableName = sTableName;
				}
			}
			catch(Exception ex)
			{
                throw Logger.Write(ex);
			}
			finally
			{
				Logger.Write();
			}
		}
		
		#endregion
		
		/// <summary>
		/// Sends dt's pending changes through the ordinary adapter. The ignore-concurrency flag is
		/// written first, so it is set even when the offline check then throws.
		/// </summary>
		public void Update(DataTable dt, bool bIgnoreConcurrEx)
		{
			try 
			{
                Set_IgnoreConcurr_Property(dt, bIgnoreConcurrEx);

				if(m_adapter == null) throw new Exception("Method is not available in the [offline] mode");

				String sTableName = dt.TableName;
				dt.TableName = "Table";
				
				DataSet dsOriginal = dt.DataSet;
				DataSet ds;
				if(dsOriginal == null) 
				{
					ds = new DataSet();
					ds.Tables.Add(dt);
				}
				else 
				{
					ds = dsOriginal;
				}

				try
				{
					m_adapter.Update(ds);
				}
				finally
				{
					if(dsOriginal == null) ds.Tables.Clear();

					dt.TableName = sTableName;
				}
			}
			catch(Exception ex)
			{
                throw Logger.Write(ex);
			}
			finally
			{
				Logger.Write();
			}
		}

        /// <summary>
        /// Calls Update with bIgnoreConcurrEx false.
        /// </summary>
        public void Update(DataTable dt)
        {
            Update(dt, false);
        }
		
		/// <summary>
		/// Must run before the transactional adapter executes, so that each command carries the
		/// accessor's current transaction.
		/// </summary>
		private void SetTransaction()
		{
            m_cmdDelete.Transaction = m_cmdInsert.Transaction = m_cmdUpdate.Transaction = m_cmdSelect.Transaction = m_da.Transaction;
		}

		/// <summary>
		/// Transactional counterpart of Update. It also returns silently when ValidateQuery fails.
		/// If the update throws, it rolls back through DataAccessorCollection.Instance before
		/// rethrowing.
		/// </summary>
		public void UpdateForTransaction(DataTable dt, bool bIgnoreConcurrEx)
		{
			try 
			{
                Set_IgnoreConcurr_Property(dt, bIgnoreConcurrEx);

                if (m_adapterTransaction == null)
                    throw new Exception("Method is not available in the [offline] mode");

                if (!ValidateQuery())
                    return;

                String sTableName = dt.TableName;
                dt.TableName = "Table";
                
                DataSet dsOriginal = dt.DataSet;
                DataSet ds;
                if(dsOriginal == null) 
                {
                    ds = new DataSet();
                    ds.Tables.Add(dt);
                }
                else 
                {
                    ds = dsOriginal;
                }

                try
                {
					SetTransaction();
					m_adapterTransaction.Update(ds);
                }
                catch(Exception ex)
                {
					DataAccessorCollection.Instance.Rollback();
                    throw ex;
                }
                finally
                {
                    if(dsOriginal == null) ds.Tables.Clear();

                    dt.TableName = sTableName;
                }
			}
			catch(Exception ex)
			{
                throw Logger.Write(ex);
			}
			finally
			{
				Logger.Write();
			}
		}

        public void UpdateForTransaction(DataTable dt)
        {
            UpdateForTransaction(dt, false);
        }
		
		
		#region Properties ...
        public DACommand SelectCommand
        {
            get
            {
                return m_cmdSelect;
            }
        }

        public DACommand UpdateCommand
        {
            get
            {
                return m_cmdUpdate;
            }
        }

        public DACommand InsertCommand
        {
            get
            {
                return m_cmdInsert;
            }
        }

        public DACommand DeleteCommand
        {
            get
            {
                return m_cmdDelete;
            }
        }
		
		/// <summary>
		/// Pool that owns this instance, as IPooledObject requires; the class only stores it.
		/// </summary>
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
		
		#region Helper ...

		/// <summary>
		/// True when the ordinary adapter's update command has parameters; FillSchema and
		/// UpdateForTransaction skip their work otherwise.
		/// </summary>
		private bool ValidateQuery()
		{
			return m_adapter.UpdateCommand.Parameters.Count > 0;
	
		}
		
		/// <summary>
		/// Stores the flag under Constants.KEY_IGNORE_CONCURRENCY. The key is added only when
		/// absent, because PropertyCollection.Add throws on a duplicate key; otherwise the value is
		/// overwritten.
		/// </summary>
		private void Set_IgnoreConcurr_Property(DataTable dt, bool bIgnoreConcurrEx)
		{
			if(!dt.ExtendedProperties.Contains(Constants.KEY_IGNORE_CONCURRENCY))
				dt.ExtendedProperties.Add(Constants.KEY_IGNORE_CONCURRENCY, bIgnoreConcurrEx);
			else
				dt.ExtendedProperties[Constants.KEY_IGNORE_CONCURRENCY] = bIgnoreConcurrEx;
		}

		#endregion
		
	}
}
