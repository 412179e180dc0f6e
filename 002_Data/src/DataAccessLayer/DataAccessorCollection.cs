/*
 * Keeps one process-wide registry of named data accessors, loaded from an XML connections file the
 * first time Instance is read. Each row of that file becomes an accessor whose class is found by
 * name from its type, and whose connection string may be decrypted first. The registry also tracks
 * which accessor is the default and passes Commit, Rollback and isolation-level settings to every
 * accessor it holds. Entries can only be added through AddAccessor, because the inherited Add and
 * CopyTo throw.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;

using RenlaRa.Common;
using RenlaRa.Utils;
using RenlaRa.Logging;

using RenlaRa.DataAccessLayer.Configurations;
using System.Collections.Concurrent;

namespace RenlaRa.DataAccessLayer
{
	public class DataAccessorCollection : Hashtable
	{
        /// <summary>
        /// Shared table exposed through Transactions; nothing in this class reads or writes it.
        /// </summary>
        private static Hashtable s_htTransactions = new Hashtable();
        /// <summary>
        /// Set by AddAccessor, so it stays null until the constructor has run.
        /// </summary>
        private static string s_defaultConnectionName = null;
		private DataAccessorCollection()
		{
			try
			{
                string filePath = System.AppDomain.CurrentDomain.BaseDirectory+  Provider.ConnectionsPath;

				DataTable connectionTable = null;
                
				try
				{
                    // Any failure to read the file is swallowed here, leaving connectionTable null
                    // and taking the fallback branch.
                    connectionTable = GetDataTableForXmlFile(filePath);
				}
				catch {}
                if (connectionTable == null)
                    this.AddAccessor("Empty", "", "Empty", true);
                else
				    foreach (DataRow row in connectionTable.Rows)
				    {
                        bool isDefault = false;
                        string name = "";
                        string connectionString = "";
                        string type = "";
                        bool isEncrypted = false;

                        // Each column is read in its own try, so a missing or malformed column
                        // keeps the default set above instead of skipping the row.
                        try { isDefault = Convert.ToBoolean(row["isDefault"]); }
                        catch { }
                        try { name = Convert.ToString(row["name"]); }
                        catch { }
                        try { connectionString = Convert.ToString(row["connectionString"]); }
                        catch { }
                        try { type = Convert.ToString(row["type"]); }
                        catch { }

                        try { isEncrypted = Convert.ToBoolean(row["encrypted"]); }
                        catch { }
                        if (isEncrypted)
                        {
                            connectionString = DataEncryptor.Instance.GetDecryptedString(connectionString);
                        }
                        AddAccessor(name, connectionString, type, isDefault);
				    }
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
		/// Reads the XML into a DataSet and returns only its first table; it throws when there is
		/// no table or the table has no rows.
		/// </summary>
		private static DataTable GetDataTableForXmlFile(string filePath)
		{
			try
			{
				DataSet ds  = new DataSet();
				ds.ReadXml(filePath);
                if (ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                    throw new Exception("[UE] No connection found");
				return ds.Tables[0];
			}
			catch (Exception ex)
			{
				throw Logger.Write(ex);
			}
			finally
			{
			}
		}
        public DataAccessor AddAccessor(string sAccessorName, string sConnectionURL, string accessorType)
        {
            return AddAccessor(sAccessorName, sConnectionURL, accessorType, false);
        }
		/// <summary>
		/// Resolves the class "RenlaRa.DataAccessLayer.{accessorType}DataAccessor" and calls its
		/// (name, connection string) constructor, so type "SQLServer" maps to
		/// SQLServerDataAccessor. If no class matches, nothing is stored and null is returned.
		/// </summary>
		public DataAccessor AddAccessor(string sAccessorName, string sConnectionURL, string accessorType,bool isDefault)
		{
			 try
			{
				DataAccessor da = null;

				if (ValidateInputForAccessorCreation(sAccessorName,sConnectionURL))
				{
					try
					{
						Type accessorClass = Type.GetType(String.Format("RenlaRa.DataAccessLayer.{0}DataAccessor", accessorType));

						if (accessorClass != null)
                            da = Activator.CreateInstance(accessorClass ,sAccessorName, sConnectionURL) as DataAccessor;

                        // The first accessor that passes validation becomes the default, and each
                        // later one flagged isDefault replaces it, so the last flagged row wins.
                        // For example, rows A, B (default), C (default) leave C as the default.
                        // The name is recorded even if no instance was created.
                        if (s_defaultConnectionName == null || isDefault)
                            s_defaultConnectionName = sAccessorName;
					}
					catch(Exception ex)
					{
                        throw new Exception(String.Format("[UE] Accessor of name [{0}], cant be created", sAccessorName),ex);
					}
				}

				if (da != null)
					base.Add(sAccessorName,da);
					
				return da;
			}
			catch(Exception ex)
			{
				throw Logger.Write(ex);
			}
			finally
			{
			}
		}

		public  bool Commit()
		{
			try
			{
				bool blnResult = true;

				foreach (object key in this.Keys)
				{
					// Uses &= rather than &&, so every accessor is still committed after one
					// returns false. An exception stops the loop, and Hashtable key order decides
					// which accessors were already committed.
					blnResult &= this[key.ToString()].Commit();
				}

				return blnResult;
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
        public void SetTransactionType(IsolationLevel isolationLevel)
        {
            try
            {
                foreach (object key in this.Keys)
                {
                    this[key.ToString()].TransactionType = isolationLevel;
                }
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
        public bool Rollback()
        {
            try
            {
                bool blnResult = true;

                foreach (object key in this.Keys)
                {
                    // Same pattern as Commit: every accessor is rolled back, and the result is
                    // true only if all of them return true.
                    blnResult &= this[key.ToString()].Rollback();
                }

                return blnResult;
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
		/// Throws a logged exception for an unknown name instead of returning null.
		/// </summary>
		public DataAccessor this[ string key ]
		{
			get
			{
				if (!this.ContainsKey(key))
				{
					throw Logger.Write(new Exception(string.Format("Connection with the key '{0}' has not been defined", key)));
				}
                return base[key] as DataAccessor;
			}
		}

		#region Singleton Pattern

        public static DataAccessorCollection Instance
        {
            get
            {
                return CreateInstance();
            }
        }

        public static DataAccessor DefaultAccessor
        {
            get { return Instance[s_defaultConnectionName]; }
        }

        public static Hashtable Transactions
        {
            get { return DataAccessorCollection.s_htTransactions; }
        }

        private static DataAccessorCollection s_daCollection;
		/// <summary>
		/// Builds the collection, and loads the connections file, on first use, then keeps
		/// returning that same object.
		/// </summary>
		private static DataAccessorCollection CreateInstance()
		{
            if (s_daCollection == null)
				s_daCollection = new DataAccessorCollection();
			return s_daCollection;
		}

        public static string DefaultAccessorName
        {
            get
            {
                // The default name is only set while the constructor runs, so it forces that
                // construction first.
                if (s_defaultConnectionName == null)
                    CreateInstance();
                return s_defaultConnectionName;
            }
        }
		
		#endregion


		/// <summary>
		/// Never returns false: a null or whitespace-only name, or a name already registered,
		/// throws instead. Names are trimmed only for this check, not when stored.
		/// </summary>
		private bool ValidateInputForAccessorCreation(string sAccessorName, string sConnectionURL)
		{
			try
			{
				if (sAccessorName == null || sAccessorName.Trim().Length == 0)
					throw new Exception("[UE] Invalid Accessor Name");

				if (this.ContainsKey(sAccessorName))
					throw new Exception(string.Format("[UE] Accessor of name '{0}', already exsists",sAccessorName));

				return true;
			}
			catch (Exception ex)
			{
				throw Logger.Write(ex);
			}
			finally
			{
			}
		}

		public override void Add(object key, object value)
		{
			throw new Exception("[UE] method is not allowed");
		}

		public override void CopyTo(Array array, int arrayIndex)
		{
			throw new Exception("[UE] method is not allowed");
		}
	}
}
