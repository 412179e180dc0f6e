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
							RefreshDataTable(dt);
							return dt;
						}
					}
		private	void	RefreshDataTable(DataTable dt)
						{
							// update of parent tables must be executed first, because there is/can be FK relation between DTs
							foreach(DataRelation dr in dt.ParentRelations)
							{
								RefreshDataTable(dr.ParentTable);
							}
							if (dt.ExtendedProperties.ContainsKey(Constants.NEED_TO_REFRESH))
							{
								bool	needToReffrsh = (bool)dt.ExtendedProperties[Constants.NEED_TO_REFRESH];
								if (needToReffrsh)
								{
									string	CONNECTION_ID = dt.ExtendedProperties[Constants.CONNECTION_ID].ToString();
									string	VIEW_NAME = dt.ExtendedProperties[Constants.VIEW_NAME].ToString();
									DataAccessor.FillDataTable(VIEW_NAME, dt, CONNECTION_ID, false);
									dt.ExtendedProperties[Constants.NEED_TO_REFRESH] = false;
								}
							}
						}
		public	void	Refresh(string tableName)
						{
							DataTable dt = Tables[tableName];
							dt.ExtendedProperties[Constants.NEED_TO_REFRESH] = true;
						}
	}
}
