/*
 * Provides a DataAccessor with no database behind it. Every catalog query text is empty and
 * relation info is null. Commands, adapters, parameters and connections come from the Empty*
 * types, and parameter names and user-defined type names pass through unchanged.
 */
using System.Data;

namespace RenlaRa.DataAccessLayer
{
    public class EmptyDataAccessor : DataAccessor
    {
        internal override string QUERY_Table
        {
            get { return ""; }
        }

        internal override string QUERY_View
        {
            get { return ""; }
        }

        internal override string QUERY_TableColumn
        {
            get { return ""; }
        }

        public override string DBNow
        {
            // Returns the literal word rather than a SQL expression for the current time.
            get { return "Empty"; }
        }

        /// <summary>
        /// Callers get null here, not an empty table.
        /// </summary>
        protected override System.Data.DataTable GetRelationInfo()
        {
            return null;
        }

        /// <summary>
        /// Chains to the three-argument constructor with validationRequired set to true.
        /// </summary>
        public EmptyDataAccessor(string sAccessorName, string sConnectionURL) : this (sAccessorName, sConnectionURL, true)
        {
        }

        public EmptyDataAccessor(string sAccessorName, string sConnectionURL, bool validationRequired):base (sAccessorName, sConnectionURL, validationRequired)
        {
        }

        internal override string AdjustUDType4BinaryField(int intTypeCode, string strUDType)
        {
            return strUDType;
        }

        public override string GetParameterName(string paramName)
        {
            return paramName;
        }

        public override IDbCommand CreateCommand()
        {
            return new EmptyCommand();
        }
        
        internal override IDbDataAdapter CreateDataAdapter()
        {
            return new EmptyDataAdapter();
        }

        public override IDataParameter GetParameter(string name, string type)
        {
            return new EmptyParameter();
        }

        protected override IDbConnection CreateConnection()
        {
            return new EmptyConnection();
        }

        /// <summary>
        /// Ignores every argument and yields an empty query.
        /// </summary>
        internal override string GeneratePagingQuery(string selectQuery, string sortedBy, bool isSortingTypeAscending, int pageNumber, int pageSize, long? totalRecords)
        {
                return string.Empty;
        }
    }
}
