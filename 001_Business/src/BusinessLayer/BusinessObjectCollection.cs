/*
 * Builds filtered, sorted and paged queries over one table or view and runs them, returning rows
 * as business objects, as their papers, as DataTables, as a row count, or as a delete. Before each
 * run, criteria set through the indexer and the query properties are copied onto a pooled select
 * command, delete command or adapter. Afterwards the condition parameters are removed from it and
 * it is released back to its pool in a finally block. Most query methods then call Refresh(false),
 * which clears the criteria when AutoRefresh is on, so criteria must be set again before each
 * query. The instance is its own enumerator over a single shared reader, so GetBusinessObjects or
 * GetBOPapers must be called just before foreach to choose what Current returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using RenlaRa.Common;
using RenlaRa.DataAccessLayer;
using RenlaRa.Logging;
using RenlaRa.Utils;

namespace RenlaRa.BusinessLayer
{
	public abstract class BusinessObjectCollection : IEnumerator, IEnumerable
	{
		/// <summary>
		/// These pools are static and keyed by m_objectTypeKey, so every collection with the same
		/// connection id and Table_Name shares them. Each dictionary is locked on itself while a
		/// pool is looked up or added.
		/// </summary>
		private static Dictionary<string, ObjectPool> m_daSelectCommandPools =
			new Dictionary<string, ObjectPool>();
		private static Dictionary<string, ObjectPool> m_daDeleteCommandPools =
			new Dictionary<string, ObjectPool>();
		private static Dictionary<string, ObjectPool> m_adapterPools =
			new Dictionary<string, ObjectPool>();

		/// <summary>
		/// Passed to every command as TotalRecords. GetRecordCount sets it, and Refresh sets it
		/// back to null when it clears criteria.
		/// </summary>
		protected long? m_totalRecords;

		/// <summary>
		/// Filter values keyed by field name. Each one becomes the command parameter named field +
		/// "_Cond".
		/// </summary>
		protected Hashtable m_filterCriteriaFields = new Hashtable();

		protected DataAccessor	m_da;
		/// <summary>
		/// The one reader used by enumeration, GetObject, HasRows and GetRecordCount.
		/// PopulateReader closes the previous reader before opening a new one.
		/// </summary>
		private DADataReader		m_rdr;

		/// <summary>
		/// Formed from the connection id and Table_Name in the constructor, and used as the key
		/// into all three static pool dictionaries.
		/// </summary>
		protected string m_objectTypeKey = string.Empty;

		protected bool   m_isSortingTypeAscending = true;
		protected string m_sortedBy = string.Empty;
		protected string m_whereClause = string.Empty;
		protected string m_queryJoins = string.Empty;

		protected int m_pageSize = 10;
		/// <summary>
		/// A value of 0 means paging is off (see UsePaging). Refresh puts any value above 1 back to
		/// 1 but leaves 0 and 1 as they are.
		/// </summary>
		protected int m_pageNumber = 0;
		/// <summary>
		/// Set only by GetRecordCount and cleared by every Refresh, so the row-count form of the
		/// query applies to one call only.
		/// </summary>
		protected bool m_returnRowCount = false;

		private bool autoRefresh = true;
		private bool gettingFromCache = false;

		private bool m_isDataFound = false;
		protected bool enumeratorReturningPapers = false;
		/// <summary>
		/// Set by GetBusinessObjects or GetBOPapers and consumed by the next GetEnumerator. Without
		/// it, GetEnumerator falls back to business objects and no transaction.
		/// </summary>
		private bool enumeratorDecisionFlag = false;
		private bool m_isTransactionBased = false;

		protected CommandCreatorHandler selectCmdCreator;
		protected CommandCreatorHandler updateCmdCreator;
		protected CommandCreatorHandler deleteCmdCreator;
		protected CommandCreatorHandler insertCmdCreator;

		public abstract string View_Name { get; }
		public abstract string Table_Name { get; }
		public abstract string DataTable_Name { get; }


		public abstract BusinessObjectRelationCollection ChildRelations { get; }
		public abstract BusinessObjectRelationCollection ParentRelations { get; }

		protected abstract FieldInfoCollection GetFieldInfoCollection();

		protected abstract object CreateBusinessObject(BusinessObjectPaper boPaper);
		protected abstract object CreateBOPaper(FieldInfoCollection fields);
		protected abstract DataTable	CreateDataTable();

		
		/// <summary>
		/// Called from the base constructor, so an implementation runs before the derived
		/// constructor body and cannot rely on anything that body sets.
		/// </summary>
		protected abstract void PopulateWithCommandCreators(ref CommandCreatorHandler selectCmdCreator, ref CommandCreatorHandler updateCmdCreator, ref CommandCreatorHandler insertCmdCreator, ref CommandCreatorHandler deleteCmdCreator);
		protected abstract void RefreshCache();

		protected BusinessObjectCollection() : this(DataAccessorCollection.DefaultAccessorName)
		{
		}

		protected BusinessObjectCollection(string strConnectionId) {
			// Command creators are filled in first because the pool factories use them. Any
			// failure is passed to Logger.Write and whatever that returns is thrown.
			try {
				PopulateWithCommandCreators(ref selectCmdCreator, ref updateCmdCreator, ref insertCmdCreator, ref deleteCmdCreator);

				m_da = DataAccessorCollection.Instance[strConnectionId];
				m_objectTypeKey = string.Format(BusinessObject.OBJECT_TYPE_KEY_FORMAT_STRING, strConnectionId, Table_Name);
			} catch(Exception ex) {
				throw Logger.Write(ex);
			}
		}
	
		#region Private methods

		private DACommand GetDeleteCommand()
		{
			// The factory delegate captures the instance that first creates the pool, including
			// its m_da and deleteCmdCreator, and the pool uses it for every later command.
			ObjectPool objectPool;
			lock ( m_daDeleteCommandPools ) {
				if (! m_daDeleteCommandPools.ContainsKey(m_objectTypeKey)) {
					m_daDeleteCommandPools.Add(m_objectTypeKey, new ObjectPool(m_objectTypeKey + " (Multi Delete Command)",
						delegate {
							return m_da.Create_DeleteDACommand(Table_Name, GetFieldInfoCollection(), deleteCmdCreator);
						}
					)
					);
				}
				objectPool = m_daDeleteCommandPools[m_objectTypeKey];
			}
			
			// The caller must hand the command back through daCommand.Pool.ReleaseObject, as
			// DeleteRecords does in its finally block.
			return (DACommand) objectPool.GetObject();
		}

		/**
		 * Gets a pooled select command for this object type,
		 * creating the pool on first use.
		 */
		private DACommand GetSelectCommand()
		{
			ObjectPool objectPool;
			lock ( m_daSelectCommandPools ) {
				if ( !m_daSelectCommandPools.ContainsKey(m_objectTypeKey) ) {
					m_daSelectCommandPools.Add(m_objectTypeKey, new ObjectPool(m_objectTypeKey + " (Select Command)",
						delegate {
							return m_da.Create_SelectDACommand(View_Name, GetFieldInfoCollection(), selectCmdCreator);
						}
					)
					);
				}
				objectPool = m_daSelectCommandPools[m_objectTypeKey];
			}

			return (DACommand) objectPool.GetObject();
		}
        
		private DAAdapter GetAdapter() {
			ObjectPool objectPool;
			// An adapter is built from all four command creators. FillDataTable copies the
			// criteria onto its SelectCommand.
			lock ( m_adapterPools ) {
				if ( !m_adapterPools.ContainsKey(m_objectTypeKey) ) {
					m_adapterPools.Add(m_objectTypeKey, new ObjectPool(m_objectTypeKey + " (Adapter)",
						delegate() {
							return m_da.Create_Adapter(
								View_Name,
								Table_Name,
								GetFieldInfoCollection(),
								selectCmdCreator,
								updateCmdCreator,
								insertCmdCreator,
								deleteCmdCreator);

						} ));
				}
				objectPool = m_adapterPools[m_objectTypeKey];
			}

			return (DAAdapter) objectPool.GetObject();
		}

		#endregion

		#region Implementation of IEnumerator ********************************
		
		public IEnumerator GetEnumerator()
		{
			// A foreach without a prior GetBusinessObjects or GetBOPapers call therefore always
			// yields business objects read outside any transaction.
			if ( ! enumeratorDecisionFlag ) {
				enumeratorReturningPapers = false;
				m_isTransactionBased = false;
			}
			else {
				enumeratorDecisionFlag = false;
			}

			// The query runs here and the instance itself is returned as the enumerator. Because
			// Reset does nothing, each new enumeration goes through GetEnumerator and runs the
			// query again.
			PopulateReader();
			return this;
		}

		public BusinessObjectCollection GetBusinessObjects(bool isTransactionBased)
		{
			// For example, foreach over coll.GetBOPapers(true) reads rows through
			// ExecuteReaderForTransaction and yields BusinessObjectPaper items.
			enumeratorDecisionFlag = true;
            m_isTransactionBased = isTransactionBased;
			enumeratorReturningPapers = false;
			return this;
		}

		public BusinessObjectCollection GetBusinessObjects() {
			return GetBusinessObjects(false);
		}

		public BusinessObjectCollection GetBOPapers(bool isTransactionBased) {
			enumeratorDecisionFlag = true;
            m_isTransactionBased = isTransactionBased;
			enumeratorReturningPapers = true;
			return this;
		}

		public BusinessObjectCollection GetBOPapers() {
			return GetBOPapers(false);
		}

		private void PopulateReader() {
			try {
				// Closes any reader still open from an earlier query, because the field is about
				// to be replaced.
				Close();
				m_isDataFound = false;

				DACommand daCommand = GetSelectCommand();

				try {
					// Pass the values positionally
					CriteriaToCommand(daCommand);

					try {
						// The cache flag takes precedence over the transaction flag.
						if (gettingFromCache) {
							m_rdr = daCommand.GetDataReaderFromCache();
						}
						else if (m_isTransactionBased) {
							m_rdr = daCommand.ExecuteReaderForTransaction();
						}
						else {
							m_rdr = daCommand.ExecuteReader();
						}
					}
						// So as to close the datareader object
						// in case of exceptions
					catch {
						if ( m_rdr != null ) {
							m_rdr.Close();
						}

						throw;
					}
					finally {
						// The condition parameters are removed before the command goes back to its
						// shared pool, so its next user does not inherit this query's filters.
						CleanDirtyParams(daCommand);
					}
				}
				finally {
					daCommand.Pool.ReleaseObject(daCommand);
				}
			}
			catch(Exception ex) {
				throw Logger.Write(ex);
			}
			finally {
				// Runs even when the query fails. The criteria are cleared only after the reader
				// has been opened, so the current results are not affected.
				Refresh(false);
			}
		}

		private void CriteriaToCommand(DACommand daCommand) {

			// For example, after this["Status"] = 2 the command receives daCommand["Status_Cond"]
			// = 2. The paging and sorting settings are copied on the lines that follow.
			foreach ( string fldKey in m_filterCriteriaFields.Keys ) {
				daCommand[fldKey + "_Cond"] = m_filterCriteriaFields[fldKey];
			}

			daCommand.WhereClause = m_whereClause;
			daCommand.Joins		  = m_queryJoins;
			daCommand.TotalRecords = m_totalRecords;
			daCommand.IsSortingTypeAscending = m_isSortingTypeAscending; 
			daCommand.SortedBy = m_sortedBy;
			daCommand.PageSize = m_pageSize;
			daCommand.PageNumber = m_pageNumber;
			daCommand.ReturnRowCount = m_returnRowCount;
		}

		private void CleanDirtyParams(DACommand daCommand) {
			foreach ( string fldKey in m_filterCriteriaFields.Keys ) {
				daCommand.CleanParam(fldKey + "_Cond");
			}
		}

		#region IEnumerator Members

		public void Reset() {
		}

		/// <summary>
		/// Checks wether the next enumeration exists or not. 
		/// </summary>
		/// <returns>True if exists, else false</returns>
		public bool MoveNext()
		{
			// Before any query has run there is no reader, so enumeration yields nothing.
			if ( m_rdr == null ) return false;

			this.m_isDataFound = m_rdr.MoveNext();
			if (! m_isDataFound) {
				// The reader is closed as soon as the rows run out, so a foreach that runs to the
				// end needs no explicit Close.
				m_rdr.Close();
			}
			return this.m_isDataFound;
		}

		public void Close() {
			if ( m_rdr != null ) {
				m_rdr.Close();
			}
		}

		/// <summary>
		/// Gets the current business object, or its paper when papers are enumerated.
		/// </summary>
		public object Current {
			get {
				// Each read of Current builds a new paper from the reader's current row. Reading
				// it twice therefore gives two distinct objects, and after the last row it gives
				// null.
				try
				{
					if ( m_isDataFound )
					{
						BusinessObjectPaper boPaper = (BusinessObjectPaper) CreateBOPaper(GetFieldInfoCollection());
						BusinessObject.ReaderToPaper(boPaper, m_rdr);

						if ( enumeratorReturningPapers ) {
							return boPaper;
						}

						return CreateBusinessObject(boPaper);
					}
					
					return null;
				}
				catch (Exception ex)
				{
                    if ( m_rdr != null ) {
                        m_rdr.Close();
                    }

					throw Logger.Write(ex);
				}
			}
		}

		#endregion

		#endregion

		#region Public methods

		#region GetFieldValues
		public string GetFieldValue(string fieldName) {
			// Only the first matching row is read, through GetBOPaper. The result is an empty
			// string when there is no row or the field's value is null.
			string values = string.Empty;
			BusinessObjectPaper boPaper = GetBOPaper();
			if ( boPaper != null && boPaper[fieldName] != null ) { 
				values = boPaper[fieldName].ToString();
			} 
			return values;
		}

		/// <summary>
		/// Returns the values of required field as a string, seperated by a ','.
		/// </summary>
		/// <param name="fieldName">Required field name</param>
		/// <returns></returns>
		public string GetFieldValues(string fieldName) {
			return GetFieldValues(fieldName, string.Empty);
		}

		/// <summary>
		/// Returns the values of required field as a string, 
		/// seperated by a ','. Values can be enclosed with a 
		/// mentioned characters.
		/// eg: GetFieldValues("EmployeeCode", "'") 
		/// returns, '12','121','213'
		/// </summary>
		/// <param name="fieldName">Required field name</param>
		/// <param name="valuesEnclosedWith">Characters to enclose with</param>
		/// <returns></returns>
		public string GetFieldValues(string fieldName, string valuesEnclosedWith) {
			string values = string.Empty;
			string insertHere = string.Empty;

			// For example, values 12 and 121 with "'" give "'12' , '121'". Rows whose value is
			// null are skipped, and the separator is added only after the first value has been
			// appended.
			try {
				foreach ( BusinessObjectPaper boPaper in GetBOPapers() ) {
					if ( boPaper != null && boPaper[fieldName] != null ) { 
						values += insertHere + valuesEnclosedWith 
							+ (boPaper[fieldName]).ToString()
							+ valuesEnclosedWith;
						
						insertHere = " , "; // they eseparated with , 
					} 
				}
			} finally {
				// Close in the finally block releases the reader if enumeration stops early or
				// throws.
				Close();
			}
			return values;
		}
		#endregion

		#region GetBusinessObject
		public BusinessObject GetBusinessObject() {
			return GetBusinessObject(false);
		}


		public BusinessObject GetBusinessObject(bool isTransactionBased) {
			enumeratorReturningPapers = false;
			return GetObject(isTransactionBased) as BusinessObject;
		}
		#endregion

		#region GetBOPaper
		/// <summary>
		/// Runs the query and reads at most one row. The caller sets enumeratorReturningPapers
		/// beforehand to choose between an object and a paper, and null is returned when no row
		/// matches.
		/// </summary>
		private object GetObject(bool isTransactionBased) {
			m_isTransactionBased = isTransactionBased;
			PopulateReader();
			
			try
			{
				object objectToReturn = null;
				if ( MoveNext() )
					objectToReturn = Current;
				return objectToReturn;
			}
			finally
			{
				if ( m_rdr != null )
				{
					m_rdr.Close();
				}
			}
		}

		public BusinessObjectPaper GetBOPaper() {
			return GetBOPaper(false);
		}

		public BusinessObjectPaper GetBOPaper(bool isTransactionBased) {
			enumeratorReturningPapers = true;
			return GetObject(isTransactionBased) as BusinessObjectPaper;
		}

		#endregion

		/// <summary>
		/// Deletes records which match the given criteria
		/// </summary>
		/// <param name="isTransationBased">On/Off transaction support</param>
		/// <returns>Number of records deleted</returns>
		public int DeleteRecords(bool isTransationBased) {
			try {
				// Uses the same criteria-to-parameter steps as a select, but with the pooled
				// delete command. The criteria are still cleared in the outer finally block when
				// the delete throws.
				DACommand daCommand = GetDeleteCommand();

				int noOfAffectedRows = 0;

				try {
					// pass the values positionally
					CriteriaToCommand(daCommand);

					try {
						if ( isTransationBased ) {
							noOfAffectedRows = daCommand.ExecuteNoneQueryForTransaction();
						} else {
							noOfAffectedRows = daCommand.ExecuteNoneQuery();
						}
					} 
					finally {
						CleanDirtyParams(daCommand);
					}
				} 
				finally {
					daCommand.Pool.ReleaseObject(daCommand);
				}

				return noOfAffectedRows;
			} 
			finally {
				Refresh(false);
			}
		}
		
		/// <summary>
		/// Deletes records which match the given criteria
		/// </summary>
		public void DeleteRecords() {

			DeleteRecords(false);
		}

		private void Refresh(bool explicitCall) {
			// An explicit call clears the criteria even when AutoRefresh is off, and
			// m_returnRowCount is reset either way. For example, PageNumber 3 becomes 1, while 0
			// stays 0 so paging stays off.
			if ( explicitCall || autoRefresh ) {
				m_filterCriteriaFields.Clear();

				if ( PageNumber > 1 ) {
					PageNumber = 1;
				}

				m_totalRecords = null;
			}

			m_returnRowCount = false;
		}

		public void Refresh() {
			Refresh(true);
		}


		internal DataAccessor DataAccessor {
			get {
				return m_da;
			}
		}

		internal DADataReader Reader {
			get {
				return m_rdr;
			}
		}

		public bool HasRows() {
			// Runs the full select and advances one row, and it uses up the criteria like any
			// other query.
			PopulateReader();

			try {
				bool hasRows = false;
				if ( m_rdr != null ) {
					hasRows = m_rdr.MoveNext();
				}

				return hasRows;
			}
			finally {
				if ( m_rdr != null ) {
					m_rdr.Close();
				}
			}
		}

		public DataTable GetDataTable() {
			return this.CreateDataTable();
		}


		public DataTable GetCachedTable() {
			// Looks the table up by DataTable_Name in the shared cached data set instead of
			// querying.
			return CacheRepository.Instance.CachedDataSet[DataTable_Name];
		}


		public void FillDataTable(DataTable dt) {
			FillDataTable(dt, false);
		}


		public void FillDataTable(DataTable dt, bool isTransactionBased) {

			// In this case the method returns before the try block, so dt is left unfilled and the
			// criteria are not cleared.
			if ( ! DataEncryptor.IsAllowed ) {
				Logger.Write("Unregistered");
				return;
			}

			try {
				DAAdapter adapter = GetAdapter();

				try {
					// Pass the values positionally
					CriteriaToCommand(adapter.SelectCommand);

					try {
						if ( gettingFromCache ) {
							adapter.FillFromCache(dt);
						}
						else if ( isTransactionBased ) {
							adapter.FillForTransaction(dt);
						} else {
							adapter.Fill(dt);
						}
					} 
					finally {
						CleanDirtyParams(adapter.SelectCommand);
					}
				} 
				finally {
					adapter.Pool.ReleaseObject(adapter);
				}
			} 
			finally {
				Refresh(false);
			}
		}

		public DataTable FillDataTable(DataSet ds, bool isTransactionBased) {

			// The data set must already contain a table named DataTable_Name, which is filled in
			// place and returned.
			FillDataTable(ds.Tables[DataTable_Name], isTransactionBased);
			return ds.Tables[DataTable_Name];
		}


		public DataTable FillDataTable(DataSet ds) {
			return FillDataTable(ds, false);
		}




		public DataTable FillDataTable(bool isTransactionBased) {
			// A new empty table from CreateDataTable is filled and returned.
			DataTable dt = GetDataTable();
			FillDataTable(dt, isTransactionBased);
			return dt;
		}

		public DataTable FillDataTable() {
			return FillDataTable(false);
		}


		public void UpdateDataTable(DataTable dt) {
			UpdateDataTable(dt, false, false);
		}

        /// <summary>
        /// On concurrency exception of one of the records, takes rest of the records.
        /// use with care,only this development side only
        /// </summary>
        /// <param name="bIgnoreConcurrEx">when set to true, ignores concurreny exceptions while saving</param>
        /// <param name="dt">data table to update</param>
        public void UpdateDataTable(bool bIgnoreConcurrEx, DataTable dt) {
            UpdateDataTable(dt, false, bIgnoreConcurrEx);
        }

		/// <param name="dt">Data table to update</param>
		/// <param name="isTransationBased">flag to activate transaction or not</param>
		public void UpdateDataTable(DataTable dt, bool isTransationBased) {
			UpdateDataTable(dt, isTransationBased, false);
		}

		/// <param name="dt">DataTable to update</param>
		/// <param name="isTransationBased">flag to activate transaction or not</param>
        /// <param name="bIgnoreConcurrEx">For development purpose, only ignores concurreny exception</param>
		public void UpdateDataTable(DataTable dt, bool isTransationBased, bool bIgnoreConcurrEx) {

			// No criteria are applied and Refresh is not called. RefreshCache runs only when the
			// update did not throw.
			DAAdapter adapter = GetAdapter();
			try {
                if (isTransationBased) {
                    adapter.UpdateForTransaction(dt, bIgnoreConcurrEx);
                }else {
                    adapter.Update(dt, bIgnoreConcurrEx);
                }
			} 
			finally {
				adapter.Pool.ReleaseObject(adapter);
			}
			
			RefreshCache();
		}

		public long GetRecordCount(bool isTransactionBased) {

			long rcount = 0; 

			// Returns 0 without running any query.
			if ( ! DataEncryptor.IsAllowed ) {
				Logger.Write("Unregistered");
				return 0;
			}

			m_isTransactionBased = isTransactionBased;
			try {
				// Makes the command return a count row instead of data. The Refresh inside
				// PopulateReader clears this flag again once the reader is open.
				m_returnRowCount = true;
				PopulateReader();
				if ( gettingFromCache ) {
					// On the cache path the count is read from the underlying reader's
					// RecordsAffected. Otherwise it is the first column of the first row, or 0 if
					// there is none.
					rcount = m_rdr.ClassicDataReader.RecordsAffected;
				} else {
					try {
						if(m_rdr.MoveNext()) {
							rcount = Convert.ToInt64(m_rdr[0]);
						} else {
							rcount = 0;
						}
					} 
					finally {
						if ( m_rdr != null ) {
							m_rdr.Close();
						}
					}
				}
			} 
			finally {
				// With AutoRefresh on, the Refresh(false) below sets m_totalRecords back to null
				// at once, so the count is kept only while AutoRefresh is off.
				m_totalRecords = rcount;
				Refresh(false);
			}

			return rcount;
		}

		public long GetRecordCount() {
			return GetRecordCount(false);
		}

		#endregion

		#region Public Properties

		#region Records lookup criteria properties

		public virtual object this[string fieldName] {
			get {
				return m_filterCriteriaFields[fieldName];
			}
			set {
				// Only a DateTime value for a field ending in "__to" is adjusted. A value at
				// exactly 00:00:00 on day D becomes 23:59:59 on D, so the upper bound covers the
				// whole day.
				if ( (value != null) && 
					(value.GetType() == typeof(System.DateTime)) && 
					(fieldName.EndsWith("__to")) ) {

					System.DateTime dtVal = Convert.ToDateTime(value);
					if ( dtVal.Hour == 0 && dtVal.Minute == 0 && dtVal.Second == 0 ) {
						value = dtVal.AddDays(1).AddSeconds( - 1);
					}
				}
				m_filterCriteriaFields[fieldName] = value;
			}
		}
		#endregion

		#region Paging & Sorting properties
		

		public string QueryJoins {
			get {
				return m_queryJoins;
			}
			set {
				m_queryJoins = value;
			}
		}

		public string WhereClause {
			get {
				return m_whereClause;
			}
			set {
				m_whereClause = value;
			}
		}

		public int PageSize {
			get {
				return m_pageSize;
			}
			set {
				m_pageSize = value;
			}
		}

		public bool UsePaging {
			get {
				return PageNumber > 0;
			}
			set {
				// True sets PageNumber to 1 and false sets it to 0, which turns paging off.
				if ( value ) {
					PageNumber = 1;
				} else {
					PageNumber = 0;
				}
			}
		}

		public int PageNumber {
			get {
				return m_pageNumber;
			}
			set {
				m_pageNumber = value;
			}
		}

		/// <summary>
		/// When true, PopulateReader, FillDataTable and GetRecordCount read from the cache instead
		/// of executing the command.
		/// </summary>
		public bool GettingFromCache {
			get {
				return gettingFromCache;
			}
			set {
				gettingFromCache = value;
			}
		}

		public string SortedBy {
			get {
				return m_sortedBy;
			}
			set {
				m_sortedBy = value;
			}
		}

		public bool IsSortingTypeAscending {
			get {
				return m_isSortingTypeAscending;
			}
			set {
				m_isSortingTypeAscending = value;
			}
		} 
		#endregion

		/// <summary>
		/// When false, the criteria, page number and total records persist across queries until
		/// Refresh() is called.
		/// </summary>
		public bool AutoRefresh {
			get {
				return autoRefresh;
			}
			set {
				autoRefresh = value;
			}
		}
		#endregion
	}
}
