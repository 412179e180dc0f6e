using System.Data;

namespace RenlaRa.Utils
{
	/// <summary>
	/// Summary description for DBUtil.
	/// </summary>
	public class DBUtil
	{
		/// <summary>
		/// Copy the values of the source row into the columns of the same name in the destination row
		/// (read-only columns, such as auto increment keys, included).
		/// </summary>
		/// <param name="source">Source Row</param>
		/// <param name="destination">Destination Row</param>
		public static void CopyDataRow( DataRow source, DataRow destination )
		{
			// Columns are matched by name. Destination columns the source lacks keep their values.
			foreach( DataColumn column in destination.Table.Columns )
			{
				if( ! source.Table.Columns.Contains( column.ColumnName ) )
					continue;

				bool readOnly		= column.ReadOnly;
				// ReadOnly is lifted only for this write and then restored, so the column's flag
				// ends as it started.
				column.ReadOnly		= false;
				destination[ column ]	= source[ column.ColumnName ];
				column.ReadOnly		= readOnly;
			}
		}
	}
}
