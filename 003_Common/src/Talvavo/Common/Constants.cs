/*
 * Collects shared string values: keys under which objects are stored, column names of a
 * connections table, a vocabulary of type names, and suffixes for column names.
 */
namespace Talvavo.Common
{
	public class Constants
	{
		/// <summary>
		/// These are static readonly rather than const, so referencing assemblies read the value at
		/// run time instead of copying it in at compile time.
		/// </summary>
		public static readonly string UD_TYPE = "UDType";
		public static readonly string KEY_IGNORE_CONCURRENCY = "IgnoreConcurrency";
		public static readonly string NOT_PERSISTED = "Not persisted";
		public static readonly string NEED_TO_REFRESH = "NeedToRefresh";
		public static readonly string CONNECTION_ID = "ConnectionId";
		public static readonly string VIEW_NAME = "ViewName";
		/// <summary>
		/// SessionRepository.UserProfile stores the profile under this key.
		/// </summary>
		public static readonly string USER_PROFILE = "UserProfile";

		#region ColumnNames
		public class ColumnNames_Connections
		{
			public const string NAME = "name";
			public const string CONNECTION_STRING = "connectionString";
			public const string TYPE = "type";
			public const string IS_DEFAULT = "isDefault";
			public const string OFFLINE = "offline";
		}
		#endregion
		#region UD_TYPES
		/// <summary>
		/// These strings are the keys of FreeHash.CSharpType, CSharpSystemType and SQLDBType, and
		/// FreeHash.UDType maps type names back into them; SINGLE is "float".
		/// </summary>
		public class UDTypes
		{
			public const string TEXT = "text";
			public const string BINARY = "binary";
			public const string SHORT_BINARY = "shortbinary";
			public const string INT = "int";
			public const string DECIMAL = "decimal";
			public const string SHORT = "short";
			public const string LONG = "long";
			public const string DATE_TIME = "datetime";
			public const string BIT = "bit";
			public const string DOUBLE = "double";
			public const string BYTE = "byte";
			public const string SINGLE = "float";
		}
		#endregion

		#region ColumnSuffix
		public class ColumnSuffix
		{
			public const string TO = "__to";
			public const string FROM = "__from";
		}	
		#endregion
	}
}
