/*
 * Builds SQL Server paging queries on top of SQLServerDataAccessor. The select query is wrapped in
 * a ROW_NUMBER window and filtered to one page. The two-argument constructor passes true for
 * validation.
 */
using System;
using System.Data.SqlClient;

namespace RenlaRa.DataAccessLayer
{
	/// <summary>
	/// Summary description for SQLServerProvider.
	/// </summary>
	public class SQLServer05DataAccessor :
		SQLServerDataAccessor
	{

		public SQLServer05DataAccessor(string sAccessorName,string sConnectionURL) :
			this(sAccessorName,sConnectionURL,true)
		{
		}
        public SQLServer05DataAccessor(string sAccessorName, string sConnectionURL, bool validationRequired)
            : base(sAccessorName,sConnectionURL,  validationRequired)
        {
        }

        internal override string GeneratePagingQuery(string selectQuery, string sortedBy, bool isSortingTypeAscending, int pageNumber, int pageSize, long? totalRecords)
        {
            // ROW_NUMBER needs an ORDER BY, so an empty or blank sort column is rejected here, and
            // a null one fails at Trim.
            if (sortedBy.Trim() == string.Empty)
            {
                throw new Exception("[UC] Sorted Column should be defined");
            }
            string sortingType = isSortingTypeAscending ? " ASC " : " DESC ";
            // Row numbers start at 1, so pageNumber 3 with pageSize 10 gives indexEnd 30 and
            // indexStart 21, which selects rows 21 to 30 inclusive.
            long indexEnd = pageNumber * pageSize;
            long indexStart = (indexEnd - pageSize) + 1;

            // We use ROW_NUMBER to find our pages.
            string pagingQuery =
                @"Select * from 
                (
                    select query1.*,row_number() over(order by {0}) as row_num  from
                    (
                        {1}
                    ) query1
                )query1 where row_num >= {2} and row_num <= {3}";

            // The direction is added after every column, so "Name,Id" sorted ascending becomes
            // "Name ASC ,Id ASC ".
            return string.Format(pagingQuery,sortedBy.Replace(",", sortingType + ",") + sortingType,selectQuery,indexStart,indexEnd);
        }

		
	}
}
