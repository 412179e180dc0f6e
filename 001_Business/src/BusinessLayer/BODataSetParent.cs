/*
 * A DataSet whose string indexer reloads a stale table before returning it. Refresh only marks a
 * table by setting its NEED_TO_REFRESH extended property. The next indexer read walks that table's
 * parent relations depth-first and reloads every flagged table through DataAccessor, using the
 * view name and connection id kept in its extended properties, then clears the flag.
 */
using System.Data;

using RenlaRa.Common;
using RenlaRa.DataAccessLayer;

namespace RenlaRa.BusinessLayer
{
	/// <summary>
	/// Summary description for BusinessObjectDataSet.
	/// </summary>
	public class BODataSetParent : DataSet, ICachedDataSet
	{
		public BODataSetParent(string dataSetName) : base(dataSetName)
		{
		}
		public BODataSetParent() : base("BODataSet")
		{
		}
		public new	DataTable this[string tableName]
					{
						get
						{
							DataTable dt = Tables[tableName];
							RefreshDataTable(dt, new System.Collections.ArrayList());
							return dt;
						}
					}
		/// <summary>
		/// The shared visited list stops the walk from revisiting a table when relations form a
		/// cycle or a diamond.
		/// </summary>
		private	void	RefreshDataTable(DataTable dt, System.Collections.ArrayList visited)
						{
							visited.Add(dt);
							// update of parent tables must be executed first, because there is/can be FK relation between DTs
							foreach(DataRelation dr in dt.ParentRelations)
							{
								if (!visited.Contains(dr.ParentTable))
									RefreshDataTable(dr.ParentTable, visited);
							}
							if (dt.ExtendedProperties.ContainsKey(Constants.NEED_TO_REFRESH))
							{
								if ((bool)dt.ExtendedProperties[Constants.NEED_TO_REFRESH])
								{
									DataAccessor.FillDataTable(dt.ExtendedProperties[Constants.VIEW_NAME].ToString(), dt, dt.ExtendedProperties[Constants.CONNECTION_ID].ToString(), false);
									dt.ExtendedProperties[Constants.NEED_TO_REFRESH] = false;
								}
							}
						}
		/// <summary>
		/// No data is loaded here; the reload happens on the next indexer read of this table or of
		/// any of its child tables.
		/// </summary>
		public	void	Refresh(string tableName)
						{
							Tables[tableName].ExtendedProperties[Constants.NEED_TO_REFRESH] = true;
						}
	}
}
