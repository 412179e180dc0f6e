/*
 * Runs service-level commands against a named DataAccessor taken from
 * DataAccessorCollection.Instance. Each method asks the accessor for a provider command with
 * GetPopulatedCommand and copies the caller's ServiceCommand onto it through
 * DataAccessorUtil.MakeCloneOfCommand. It then runs the command and disposes the provider objects
 * it created. The transactionBased flag goes to GetPopulatedCommand and also decides two things
 * here: on true these methods neither open nor close the connection, and any exception calls
 * accessor.Rollback() before it is rethrown. Results come back as a DataSet, an affected-row count
 * or a ServiceDataReader whose rows are already in memory.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace RenlaRa.DataAccessLayer.Services
{
    public class DBService: IDBService
    {
        public DataSet ExecuteFillQuery(ServiceCommand cmd, string accessorName, bool transactionBased)
        {
            // accessorName must name an accessor held by the collection, because the result is
            // used directly with no check.
            DataAccessor accessor = DataAccessorCollection.Instance[accessorName];
            IDbCommand command = null;
            IDbDataAdapter dataAdapter = null;
            DataSet ds = null;
            try
            {
                command = accessor.GetPopulatedCommand(transactionBased);
                dataAdapter = accessor.CreateDataAdapter();
                ds = new DataSet();
                // The caller's ServiceCommand is copied onto the provider command, and the
                // provider command is what actually runs.
                Utils.DataAccessorUtil.MakeCloneOfCommand(cmd, command);
                dataAdapter.SelectCommand = command;
                // No connection is opened here: a DbDataAdapter's Fill opens a closed connection
                // itself and closes it afterwards, and leaves an already open one as it is.
                dataAdapter.Fill(ds);
                return ds;
            }
            catch (Exception ex)
            {

                // Inside a transaction, a failure rolls back through the accessor before the
                // exception is rethrown, so earlier work in that transaction is undone too.
                if (transactionBased)
                {
                        accessor.Rollback();
                }

                // The partly filled DataSet is never returned on this path, so it is disposed
                // here.
                if (ds != null)
                {
                        ds.Dispose();
                }


                throw ex;

            }
            finally
            {
                

                // This runs on both success and failure, and the returned DataSet keeps its data
                // without the command or adapter.
                if (command != null)
                {
                        command.Dispose();
                }

                // IDbDataAdapter does not declare Dispose, so the adapter is disposed only when it
                // is a DbDataAdapter.
                if (dataAdapter is System.Data.Common.DbDataAdapter)
                {
                        ((System.Data.Common.DbDataAdapter)dataAdapter).Dispose();
                }
                
            }

        }

        public int ExecuteNonQuery(ServiceCommand cmd, string accessorName, bool transactionBased)
        {
            DataAccessor accessor = DataAccessorCollection.Instance[accessorName];
            IDbCommand command = null;

            try
            {
                command = accessor.GetPopulatedCommand(transactionBased);
                Utils.DataAccessorUtil.MakeCloneOfCommand(cmd, command);
                try
                {
                    // Outside a transaction this method owns the connection: it opens it here, and
                    // the inner finally closes it whether the execute succeeds or throws.
                    if (!transactionBased)
                    {
                        command.Connection.Open();
                    }
                    // Returns the provider's count of affected rows.
                    return command.ExecuteNonQuery();
                }
                finally
                {
                    if (!transactionBased)
                    {
                        command.Connection.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // Same rollback-then-rethrow rule as in ExecuteFillQuery.
                if (transactionBased)
                {
                        accessor.Rollback();
                }

                throw ex;
            }
            finally
            {

                if (command != null)
                {
                        command.Dispose();
                }

            }

        }

        public ServiceDataReader ExecuteReader(ServiceCommand cmd, string accessorName, bool transactionBased)
        {
            DataAccessor accessor = DataAccessorCollection.Instance[accessorName];
            IDbCommand command = null;
            

            try
            {
                command = accessor.GetPopulatedCommand(transactionBased);
                Utils.DataAccessorUtil.MakeCloneOfCommand(cmd, command);
                try
                {
                    if (!transactionBased)
                    {
                        command.Connection.Open();
                    }
                    // The reader is drained completely before returning, so the connection can be
                    // closed in the inner finally while the caller reads from memory.
                    IDataReader reader = command.ExecuteReader();
                    List<object[]> rows = new List<object[]>();
                    // sreader wraps the same rows list, so rows added below become visible through
                    // it.
                    ServiceDataReader sreader = new ServiceDataReader(rows);
                    try
                    {
                        // Each column name is registered with its ordinal for lookup by name. For
                        // example, a query returning Id, Name maps Id to 0 and Name to 1.
                        for (int i=0; i < reader.FieldCount; i++)
                        {
                            sreader.AddFieldIndex(reader.GetName(i), i);
                        }

                        while (reader.Read())
                        {
                            // Each row gets a new array sized to FieldCount, because GetValues
                            // fills the array it is given and a shared array would make every
                            // stored row identical.
                            object[] values = new object[reader.FieldCount];
                            reader.GetValues(values);
                            rows.Add(values);
                        }
                    }
                    finally
                    {
                        // The reader closes here even if reading throws, and always before the
                        // outer code closes the connection.
                        reader.Close();
                    }
                    return sreader;

                }
                finally
                {
                    if (!transactionBased)
                    {
                        command.Connection.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                if (transactionBased)
                {
                        accessor.Rollback();
                }
                throw ex;
            }
            finally
            {

                if (command != null)
                {
                        command.Dispose();
                }

            }

        }

        public DataSet Update(ServiceDataAdapter adapter, DataSet ds, string accessorName, bool transactionBased)
        {
            DataAccessor accessor = DataAccessorCollection.Instance[accessorName];
            IDbDataAdapter dataAdapter = null;
            try
            {
                IDbCommand command = null;
                
                // The local command variable is reused, but the adapter keeps its own reference to
                // each of the three commands, and the finally disposes all of them.
                dataAdapter = accessor.CreateDataAdapter();

                command = accessor.GetPopulatedCommand(transactionBased);
                // The insert, delete and update commands are each copied from the
                // ServiceDataAdapter onto a separate command from GetPopulatedCommand.
                Utils.DataAccessorUtil.MakeCloneOfCommand(adapter.InsertCommand, command);
                dataAdapter.InsertCommand = command;

                command = accessor.GetPopulatedCommand(transactionBased);
                Utils.DataAccessorUtil.MakeCloneOfCommand(adapter.DeleteCommand, command);
                dataAdapter.DeleteCommand = command;

                command = accessor.GetPopulatedCommand(transactionBased);
                Utils.DataAccessorUtil.MakeCloneOfCommand(adapter.UpdateCommand, command);
                dataAdapter.UpdateCommand = command;

                // Sends each changed row in ds through the matching insert, delete or update
                // command; a DbDataAdapter opens a closed connection for this and closes it
                // afterwards.
                dataAdapter.Update(ds);

                // The same DataSet instance the caller passed in is returned, now carrying the
                // results of the update.
                return ds;
            }
            catch (Exception ex)
            {
                if (transactionBased)
                {
                        accessor.Rollback();
                }

                if (ds != null)
                {
                        ds.Dispose();
                }

                throw ex;
            }
            finally
            {
                
                // dataAdapter stays null if CreateDataAdapter threw, so nothing is disposed in
                // that case.
                if (dataAdapter != null)
                {
                    // The SelectCommand is checked as well, in case the accessor set one when it
                    // created the adapter.
                    if (dataAdapter.SelectCommand != null)
                    {
                            dataAdapter.SelectCommand.Dispose();
                    }

                    if (dataAdapter.UpdateCommand != null)
                    {
                            dataAdapter.UpdateCommand.Dispose();
                    }

                    if (dataAdapter.DeleteCommand != null)
                    {
                            dataAdapter.DeleteCommand.Dispose();
                    }

                    if (dataAdapter.InsertCommand != null)
                    {
                            dataAdapter.InsertCommand.Dispose();
                    }

                    if (dataAdapter is System.Data.Common.DbDataAdapter)
                    {
                            ((System.Data.Common.DbDataAdapter)dataAdapter).Dispose();
                    }
                }
            }
        }

        public DataSet Fill(ServiceDataAdapter adapter, DataSet ds, string accessorName, bool transactionBased)
        {
            DataAccessor accessor = DataAccessorCollection.Instance[accessorName];
            IDbDataAdapter dataAdapter = null;
            try
            {
                IDbCommand command = null;
                
                dataAdapter = accessor.CreateDataAdapter();

                command = accessor.GetPopulatedCommand(transactionBased);
                // Only the select command is copied here, and the rows are filled into the
                // caller's ds.
                Utils.DataAccessorUtil.MakeCloneOfCommand(adapter.SelectCommand, command);
                dataAdapter.SelectCommand = command;

                dataAdapter.Fill(ds);

                // Returns the same DataSet instance that was passed in.
                return ds;
            }
            catch (Exception ex)
            {
                if (transactionBased)
                {
                        accessor.Rollback();
                }

                if (ds != null)
                {
                        ds.Dispose();
                }

                throw ex;
            }
            finally
            {
                
                // The null check covers a failure inside CreateDataAdapter. Otherwise the select
                // command and the adapter are disposed on both success and failure.
                if (dataAdapter != null)
                {
                    if (dataAdapter.SelectCommand != null)
                    {
                            dataAdapter.SelectCommand.Dispose();
                    }


                    if (dataAdapter is System.Data.Common.DbDataAdapter)
                    {
                            ((System.Data.Common.DbDataAdapter)dataAdapter).Dispose();
                    }
                }
            }
        }
    }
}
