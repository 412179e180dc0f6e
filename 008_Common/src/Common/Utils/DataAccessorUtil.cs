using System.Data;

namespace Talvavo.Utils
{
	/// <summary>
	/// Summary description for DataAccessorUtil.
	/// </summary>
	public class DataAccessorUtil
	{
		/// <summary>
		/// Copy all the properties of command into another.
		/// </summary>
		/// <param name="source">Source Command</param>
		/// <param name="clonedShell">Destination Command</param>
		public static void MakeCloneOfCommand( IDbCommand source, IDbCommand clonedShell )
		{
			clonedShell.CommandText		= source.CommandText;
			clonedShell.CommandType		= source.CommandType;

			foreach( IDbDataParameter orginalParam in source.Parameters )
			{
				IDbDataParameter clonedParam					= clonedShell.CreateParameter();
				clonedParam.DbType								= orginalParam.DbType;
				clonedParam.Direction							= orginalParam.Direction;
				clonedParam.ParameterName						= orginalParam.ParameterName;
				clonedParam.Precision							= orginalParam.Precision;
				clonedParam.Scale								= orginalParam.Scale;
				clonedParam.Size								= orginalParam.Size;
				clonedParam.SourceColumn						= orginalParam.SourceColumn;
				clonedParam.SourceVersion						= orginalParam.SourceVersion;
				clonedParam.Value								= orginalParam.Value;
				clonedShell.Parameters.Add( clonedParam );
			}
		}
	}
}
