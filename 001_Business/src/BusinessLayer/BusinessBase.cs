/*
 * Static entry point that finds business object collections by entity name and runs Save and Fill
 * over whole DataSets. Entity names map to types through a table that OnBOTypesRequired supplies
 * on first use. Each type's static Collection or NewCollection property is then read by
 * reflection. Save and Fill share one pattern: each table handles its parent tables first, then
 * hands itself to its collection. The whole pass ends in a single DataAccessor commit, and any
 * failure rolls back and rethrows what Logger.Write returns.
 */
using System;
using System.Data;

using RenlaRa.Common;
using RenlaRa.DataAccessLayer;
using RenlaRa.Logging;
using System.Collections;

namespace RenlaRa.BusinessLayer
{	
	/// <summary>
	/// Summary description for BusinessBase.
	/// </summary>
	public	class BusinessBase
	{
        /// <summary>
        /// Must be assigned before the first lookup; it is called once and its result is cached in
        /// s_boTypes.
        /// </summary>
        public static BOTypesRequiredDelegate OnBOTypesRequired;

        private	BusinessBase() {}

        /// <summary>
        /// The first read either throws, when no delegate is set, or loads and caches the type
        /// table.
        /// </summary>
        private static Hashtable BOTypes
        {
            get { 
                if (s_boTypes == null) 
                {
                    if (OnBOTypesRequired == null)
                        throw new Exception("[UE] BOTypes required for getting business object collections");
                    s_boTypes = OnBOTypesRequired();
                }
                return s_boTypes; 
            }
        }

        public static BusinessObjectCollection GetBOCollection (string entityName)
        {
			// An unknown entity name gives null here, so the method returns null rather than
			// throwing.
			Type type = BOTypes[entityName] as Type;

			if (type == null)
				return null;

            // The type must declare a public static property named Collection; GetValue with a
            // null target reads it statically.
            return type.GetProperty("Collection").GetValue(null, null) as BusinessObjectCollection;
		}
        public static BusinessObjectCollection GetNewBOCollection (string entityName)
        {
			Type type = BOTypes[entityName] as Type;

			if (type == null)
				return null;

            return type.GetProperty("NewCollection").GetValue(null, null) as BusinessObjectCollection;
		}

        /// <summary>
        /// Clone copies the schema and relations only, so callers never receive rows from the
        /// shared image.
        /// </summary>
        private static DataSet DatabaseImage
        {
			get { return s_dsDatabaseImage.Clone(); }
		}
		private	static void AddTableAndItsRelations(BusinessObjectCollection col)
		{
			try 
			{
                // Relations are added only when the table itself is new, so calling this again for
                // the same collection does nothing.
                if (!s_dsDatabaseImage.Tables.Contains(col.Table_Name))
                {
                    DataTable 
						dt = col.GetDataTable();
                    s_dsDatabaseImage.Tables.Add(dt);

                    foreach(object o in col.ChildRelations.Keys)
                    {
                        BusinessObjectRelation	dr = col.ChildRelations[o.ToString()];
                        if (s_dsDatabaseImage.Relations.Contains(dr.Name))
                            continue;
                        // Relations to a table not yet in the image are skipped here.
                        if (!s_dsDatabaseImage.Tables.Contains(dr.ReferencedTable))
                            continue;

                        DataTable mdt = s_dsDatabaseImage.Tables[dr.ReferencedTable];
                        DataColumn[] dcParentCols = new DataColumn[dr.ReferencedFields.Length];
                        for (int j=0; j<dt.PrimaryKey.Length; ++j)
                        {
                            // Each primary key column of this table is translated by name into the
                            // matching referenced column; GetReferencedField throws when a key
                            // column is not part of the relation.
                            dcParentCols[j] = mdt.Columns[dr.GetReferencedField(dt.PrimaryKey[j].ColumnName)];
                        }
                        // In a child relation this table is the parent side and the referenced
                        // table holds the child columns.
                        s_dsDatabaseImage.Relations.Add(dr.Name, dt.PrimaryKey, dcParentCols);
                    }
                    foreach(object key in col.ParentRelations.Keys)
                    {
                        BusinessObjectRelation	dr = col.ParentRelations[key.ToString()];
						if (s_dsDatabaseImage.Relations.Contains(dr.Name))
							continue;
                        if (!s_dsDatabaseImage.Tables.Contains(dr.ReferencedTable))
                            continue;
                        DataTable mdt = s_dsDatabaseImage.Tables[dr.ReferencedTable];
                        DataColumn[] dcChildCols = new DataColumn[dr.NativeFields.Length];
                        for (int j=0; j<mdt.PrimaryKey.Length; ++j)
                        {
                            dcChildCols[j] = dt.Columns[dr.GetNativeField(mdt.PrimaryKey[j].ColumnName)];
                        }
                        // Here the roles are reversed: the referenced table's key is the parent
                        // and this table's columns are the children.
                        s_dsDatabaseImage.Relations.Add(dr.Name, mdt.PrimaryKey, dcChildCols);
                    }
                   }
			}
			catch (Exception ex)
			{
				throw Logger.Write(ex);
			}
			finally
			{}
		}

		// Exceptions:
		//		System.Data.DBConcurrencyException
		public	static void Save(DataSet ds)
		{
			Save(ds, false);
		}
        public static void Save(DataSet ds, bool bIgnoreConcurrEx)
        {
			try
			{
                // Shared by the whole recursion, so each table name is updated at most once per
                // Save. For example, if Order has parent Customer, Order first updates Customer;
                // when the loop reaches Customer, it returns at once.
                Hashtable htProcessedTables = new Hashtable();
				foreach(DataTable dt in ds.Tables)
				{
					UpdateTableRecursively(dt, htProcessedTables, bIgnoreConcurrEx);
				}
				// The commit comes only after every table is written, so one failing table rolls
				// back the entire batch.
				DataAccessor.CommitTransaction();
			}
			catch (Exception ex)
			{
				DataAccessor.RollbackTransaction();
				throw Logger.Write(ex);
			}
			finally
			{
				Logger.Write();
			}
		}

        private static void Fill()
        {
            Fill(s_dsDatabaseImage);
        }
		public static void Fill(DataSet ds)
		{
			Fill(ds, false);
		}
		/// <summary>
		/// transactionBased is only passed on to FillDataTable; the commit or rollback below runs
		/// either way.
		/// </summary>
		public static void Fill(DataSet ds, bool transactionBased)
		{
			try
			{
				Hashtable htProcessedTables = new Hashtable();	
				foreach(DataTable dt in ds.Tables)
				{
					FillTableRecursively(dt, htProcessedTables, transactionBased);
				}
				DataAccessor.CommitTransaction();
			}
			catch (Exception ex)
			{
				DataAccessor.RollbackTransaction();
				throw Logger.Write(ex);
			}
			finally
			{
				Logger.Write();
			}
		}

        private static void UpdateTableRecursively(DataTable dt, Hashtable htProcessedTables, bool bIgnoreConcurrEx)
        {
            try
            {
                // The name is recorded before the parents are visited, which ends recursion on
                // cyclic relations.
                if (htProcessedTables.Contains(dt.TableName)) 
                    return;
                htProcessedTables.Add(dt.TableName, dt.TableName);
                foreach (DataRelation rel in dt.ParentRelations)
                {
                    UpdateTableRecursively(rel.ParentTable, htProcessedTables, bIgnoreConcurrEx);
                }

				// A table with no registered entity is not written, but its parent tables still
				// were.
				BusinessObjectCollection col = GetBOCollection(dt.TableName);
				if (col != null)
					col.UpdateDataTable(dt, true, bIgnoreConcurrEx);
			}
            catch (Exception ex)
            {
                throw Logger.Write(ex);
            }
            finally
            {
            }
        }

		private static void FillTableRecursively(DataTable dt, Hashtable htProcessedTables, bool transactionBased)
		{
			try
			{
				if (htProcessedTables.Contains(dt.TableName)) 
					return;
				htProcessedTables.Add(dt.TableName, dt.TableName);
				foreach (DataRelation rel in dt.ParentRelations)
				{
					FillTableRecursively(rel.ParentTable, htProcessedTables, transactionBased);
				}

				BusinessObjectCollection col = GetBOCollection(dt.TableName);
				if (col != null)
					col.FillDataTable(dt, transactionBased);
			}
			catch (Exception ex)
			{
				throw Logger.Write(ex);
			}
			finally
			{
			}
		}

        private static Hashtable s_boTypes = null;
        private static DataSet s_dsDatabaseImage = new DataSet();
	}
}
