using System.Data;

namespace RenlaRa.Utils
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
			// Connection, transaction and timeout are not copied; clonedShell keeps its own.
			clonedShell.CommandText		= source.CommandText;
			clonedShell.CommandType		= source.CommandType;

			// Each parameter comes from clonedShell's own CreateParameter, so it is of that
			// provider's type. Parameters already on clonedShell are kept, so reusing a shell adds
			// the same names again.
			foreach( IDbDataParameter orginalParam in source.Parameters )
			{
				IDbDataParameter clonedParam					= clonedShell.CreateParameter();
				MakeCloneOfParameter( orginalParam, clonedParam );
				clonedShell.Parameters.Add( clonedParam );
			}
		}

		/// <summary>
		/// Copy all the properties of parameter into another.
		/// </summary>
		/// <param name="source">Source Parameter</param>
		/// <param name="clonedShell">Destination Parameter</param>
		public static void MakeCloneOfParameter( IDbDataParameter source, IDbDataParameter clonedShell )
		{
			clonedShell.DbType								= source.DbType;
			clonedShell.Direction							= source.Direction;
			clonedShell.ParameterName						= source.ParameterName;
			clonedShell.Precision							= source.Precision;
			clonedShell.Scale								= source.Scale;
			clonedShell.Size								= source.Size;
			clonedShell.SourceColumn						= source.SourceColumn;
			clonedShell.SourceVersion						= source.SourceVersion;
			clonedShell.Value								= source.Value;
		}
	}
}
