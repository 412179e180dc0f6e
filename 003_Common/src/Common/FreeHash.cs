/*
 * Holds lookup tables that translate type names between the program's own type vocabulary (the
 * Constants.UDTypes values), C# keyword names, CLR type names and numeric database type codes,
 * plus two fixed name tables. Each static property builds its table on first read, keeps it in a
 * static field and returns that same instance afterwards. Reads go through the string indexer,
 * which returns the key itself when it is absent, so a lookup never gives null for a missing key.
 * Tables are filled only through Add(string, string), which rejects duplicate keys.
 */
namespace RenlaRa.Common
{
	using System;
	using System.Collections;
	

	public class FreeHash : Hashtable
	{

		private static FreeHash s_CSharpTypeHash;
		private static FreeHash s_SQLDBTypeHash;

		private static FreeHash s_MYSQLDBTypeHash;

		private static FreeHash s_TokenInfoHash;

		private static FreeHash s_UDType;
		private static FreeHash s_CSharpSystemTypeHash;
		private static FreeHash s_ControlPrefix;
		private static FreeHash s_OracleDBTypeHash;

		public FreeHash()
		{

		}

        /// <summary>
        /// Maps a web control type name to a short prefix. "TextBox" and "ASCXTextBox" both give
        /// "txt", and an unlisted type such as "Button" comes back as "Button".
        /// </summary>
        public static FreeHash ControlPrefix
        {
            get
            {
                if (s_ControlPrefix == null)
                {
                    s_ControlPrefix = new FreeHash();

                    s_ControlPrefix.Add("TextBox", "txt");
                    s_ControlPrefix.Add("DropDownList", "cmb");
                    s_ControlPrefix.Add("ASCXDatePicker", "dtp");
                    s_ControlPrefix.Add("Label", "lbl");
                    s_ControlPrefix.Add("ASCXTextBox", "txt");
                    s_ControlPrefix.Add("ASCXCheckBox", "chk");
                    s_ControlPrefix.Add("ASCXNumberBox", "nmb");
                    s_ControlPrefix.Add("ASCXCombo", "cmb");
                    s_ControlPrefix.Add("ASCXCheckBoxList", "chkList");



                }


                return s_ControlPrefix;
            }
        }
		/// <summary>
		/// Maps a UD type name to its C# keyword, for example "bit" to "bool"; "binary" and
		/// "shortbinary" both give "byte[]".
		/// </summary>
		public static FreeHash CSharpType
		{
			get
			{
				if(s_CSharpTypeHash == null)
				{
					s_CSharpTypeHash = new FreeHash();

					s_CSharpTypeHash.Add("text", "string");
					s_CSharpTypeHash.Add("int", "int");
					s_CSharpTypeHash.Add("datetime", "DateTime");
					s_CSharpTypeHash.Add("decimal", "decimal");
					s_CSharpTypeHash.Add("short", "short");
					s_CSharpTypeHash.Add("bit", "bool");
					s_CSharpTypeHash.Add("binary", "byte[]");
					s_CSharpTypeHash.Add("shortbinary", "byte[]");
					s_CSharpTypeHash.Add("long", "long");
					s_CSharpTypeHash.Add("double", "double");
					s_CSharpTypeHash.Add("byte", "byte");
					s_CSharpTypeHash.Add("float", "float");
				}


				return s_CSharpTypeHash;
			}
		}
		
		/// <summary>
		/// Uses the same keys as CSharpType but gives CLR type names, so "float" gives "Single" and
		/// "short" gives "Int16".
		/// </summary>
		public static FreeHash CSharpSystemType
		{
			get
			{
				if(s_CSharpSystemTypeHash == null)
				{
					s_CSharpSystemTypeHash = new FreeHash();

					s_CSharpSystemTypeHash.Add("text", "String");
					s_CSharpSystemTypeHash.Add("int", "Int32");
					s_CSharpSystemTypeHash.Add("datetime", "DateTime");
					s_CSharpSystemTypeHash.Add("decimal", "Decimal");
					s_CSharpSystemTypeHash.Add("short", "Int16");
					s_CSharpSystemTypeHash.Add("bit", "Boolean");
					s_CSharpSystemTypeHash.Add("binary", "Byte[]");
					s_CSharpSystemTypeHash.Add("shortbinary", "Byte[]");
					s_CSharpSystemTypeHash.Add("long", "Int64");
					s_CSharpSystemTypeHash.Add("double", "Double");
					s_CSharpSystemTypeHash.Add("byte", "Byte");
					s_CSharpSystemTypeHash.Add("float", "Single");
				}


				return s_CSharpSystemTypeHash;
			}
		}
		
		/// <summary>
		/// Maps a C# keyword or CLR type name back to a UD type name. Some types are listed only in
		/// their CLR spelling. UDType["double"] is not a key, so the indexer returns "double",
		/// which still matches the UD name. "byte[]" is not a key either and returns itself. Lookup
		/// is case-sensitive, so "DateTime" needs its exact casing.
		/// </summary>
		public static FreeHash UDType
		{
			get
			{
				if(s_UDType == null)
				{
					s_UDType = new FreeHash();
					s_UDType.Add("String", "text");
					s_UDType.Add("string", "text");

					s_UDType.Add("Int32", "int");
					s_UDType.Add("int", "int");

					s_UDType.Add("DateTime", "datetime");

					s_UDType.Add("Decimal", "decimal");
					s_UDType.Add("decimal", "decimal");

					s_UDType.Add("Int16", "short");
					s_UDType.Add("short", "short");

					s_UDType.Add("Byte[]", "binary");

					s_UDType.Add("Int64", "long");
					s_UDType.Add("long", "long");

					s_UDType.Add("Boolean", "bit");
					s_UDType.Add("bool", "bit");

					s_UDType.Add("Byte", "byte");

					s_UDType.Add("Double", "double");
					 
					s_UDType.Add("Single", "float");
					s_UDType.Add("float", "float");
				}


				return s_UDType;
			}
		}
		/// <summary>
		/// Names of the token table and its id and value columns, read by key, for example
		/// TokenInfo["TokenTableName"].
		/// </summary>
		public static FreeHash TokenInfo
		{
			get
			{

				if(s_TokenInfoHash == null)
				{
					s_TokenInfoHash = new FreeHash();

					s_TokenInfoHash.Add("TokenIdField", "TokenId");
					s_TokenInfoHash.Add("TokenValueField","TokenValue");
					s_TokenInfoHash.Add("TokenTableName", "Tokens");
					
				}

				return s_TokenInfoHash;
			}
		}

		/// <summary>
		/// Values are the numeric SqlDbType members written as strings, so a caller must parse the
		/// text and cast it back to SqlDbType.
		/// </summary>
		public static FreeHash SQLDBType
		{
			get
			{
				if(s_SQLDBTypeHash == null)
				{
					s_SQLDBTypeHash = new FreeHash();

					s_SQLDBTypeHash.Add("binary", ((int)System.Data.SqlDbType.Image).ToString());
					s_SQLDBTypeHash.Add("long", ((int)System.Data.SqlDbType.BigInt).ToString());
					s_SQLDBTypeHash.Add("text", ((int)System.Data.SqlDbType.NVarChar).ToString());
					s_SQLDBTypeHash.Add("datetime", ((int)System.Data.SqlDbType.DateTime).ToString());
					s_SQLDBTypeHash.Add("shortbinary", ((int)System.Data.SqlDbType.VarBinary).ToString());
					s_SQLDBTypeHash.Add("bit", ((int)System.Data.SqlDbType.Bit).ToString());
					s_SQLDBTypeHash.Add("int", ((int)System.Data.SqlDbType.Int).ToString());
					s_SQLDBTypeHash.Add("double", ((int)System.Data.SqlDbType.Float).ToString());
					s_SQLDBTypeHash.Add("byte", ((int)System.Data.SqlDbType.TinyInt).ToString());
					s_SQLDBTypeHash.Add("short", ((int)System.Data.SqlDbType.SmallInt).ToString());
					s_SQLDBTypeHash.Add("decimal", ((int)System.Data.SqlDbType.Decimal).ToString());
					s_SQLDBTypeHash.Add("float", ((int)System.Data.SqlDbType.Real).ToString());

				}

				return s_SQLDBTypeHash;
			}
		}

		/// <summary>
		/// Values are numeric type codes stored as strings, as in SQLDBType, which the caller has
		/// to parse.
		/// </summary>
		public static FreeHash MYSQLDBType
		{
			get
			{
				if(s_MYSQLDBTypeHash == null)
				{
					s_MYSQLDBTypeHash = new FreeHash();

					s_MYSQLDBTypeHash.Add("binary", 251.ToString());
					s_MYSQLDBTypeHash.Add("long", 8.ToString());
					s_MYSQLDBTypeHash.Add("text", 751.ToString());
					s_MYSQLDBTypeHash.Add("datetime", 12.ToString());
					s_MYSQLDBTypeHash.Add("shortbinary", 600.ToString());
					s_MYSQLDBTypeHash.Add("bit", 16.ToString());
					s_MYSQLDBTypeHash.Add("int", 3.ToString());
					s_MYSQLDBTypeHash.Add("double", 5.ToString());
					s_MYSQLDBTypeHash.Add("byte", 1.ToString());
					s_MYSQLDBTypeHash.Add("short", 2.ToString());
					s_MYSQLDBTypeHash.Add("decimal", 0.ToString());
					s_MYSQLDBTypeHash.Add("float", 4.ToString());
				}

				return s_MYSQLDBTypeHash;
			}
		}

		/// <summary>
		/// Several keys share a code ("binary" and "shortbinary"; "long", "bit" and "decimal"), so
		/// this table cannot be turned into a unique code-to-name map.
		/// </summary>
		public static FreeHash OracleDBType
		{
			get
			{
				if(s_OracleDBTypeHash == null)
				{
					s_OracleDBTypeHash = new FreeHash();

					s_OracleDBTypeHash.Add("binary", 2.ToString());
					s_OracleDBTypeHash.Add("long", 13.ToString());
					s_OracleDBTypeHash.Add("text", 14.ToString());
					s_OracleDBTypeHash.Add("datetime", 18.ToString());
					s_OracleDBTypeHash.Add("shortbinary", 2.ToString());
					s_OracleDBTypeHash.Add("bit", 13.ToString());
					s_OracleDBTypeHash.Add("int", 28.ToString());
					s_OracleDBTypeHash.Add("double", 30.ToString());
					s_OracleDBTypeHash.Add("byte", 23.ToString());
					s_OracleDBTypeHash.Add("short", 27.ToString());
					s_OracleDBTypeHash.Add("decimal", 13.ToString());
					s_OracleDBTypeHash.Add("float", 29.ToString());
				}

				return s_OracleDBTypeHash;
			}
		}

		/// <summary>
		/// A read-only indexer that hides Hashtable's object indexer for string keys. A present key
		/// returns its value as a string, and an absent one returns the key unchanged:
		/// CSharpType["guid"] gives "guid".
		/// </summary>
		public string this[string key]
		{
			get
			{
				if(this.Contains(key))
				{
					return base[key] as string;
				}
				else
				{
					return key;
				}
			}
		}

		/// <summary>
		/// String arguments resolve to this overload. Its base.Add call goes straight to
		/// Hashtable.Add and so skips the throwing override below. A repeated key throws with the
		/// key in the message.
		/// </summary>
		public void Add(string key, string value)
		{
			if(this.Contains(key))
			{
				throw new Exception(string.Format("[UE] Object with the key '{0}', already exsists", key));
			}
			else
			{
				base.Add(key, value);
			}
		}
		
		#region public methods	

		/// <summary>
		/// Blocks adding through the object signature, including calls made through a Hashtable
		/// reference, so entries can only come in through the string overload.
		/// </summary>
		public override void  Add(object key, object value)
		{
			throw new Exception("[UE] method is not allowed");
		}
		/// <summary>
		/// Copying the entries into an array is refused.
		/// </summary>
		public override void CopyTo(Array array, int arrayIndex)
		{
			throw new Exception("[UE] method is not allowed");
		}

		#endregion
	}
}
