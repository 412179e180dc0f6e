/*
 * Provides lookup tables that map the Constants.UDTypes vocabulary to C# keyword names, .NET
 * System type names and SqlDbType codes, and back again, plus control-name prefixes and
 * token-table field names. Each table is built on the first read of its static property and then
 * kept in a static field. The string indexer returns the key itself when it is absent. Entries can
 * be added only through the string overload of Add, which rejects duplicates.
 */
using System;
using System.Collections;

namespace Talvavo.Common
{
	public class FreeHash : Hashtable
	{
		/// <summary>
		/// Each field stays null until its property is first read; after that it holds the same
		/// table for the life of the process.
		/// </summary>
		private static FreeHash s_CSharpTypeHash;
		private static FreeHash s_SQLDBTypeHash;
		private static FreeHash s_TokenInfoHash;
		private static FreeHash s_UDType;
		private static FreeHash s_CSharpSystemTypeHash;
		private static FreeHash s_ControlPrefix;

		public FreeHash()
		{
		}

		public static FreeHash ControlPrefix
		{
			get
			{
				// The table is filled in a local variable, and the static field is assigned only
				// after every entry has been added.
				if(s_ControlPrefix == null)
				{
					FreeHash tempHash = new FreeHash();

					// Maps a control type name to a prefix: "ASCXCombo" gives "cmb", while an
					// unlisted name such as "Button" comes back unchanged through the indexer.
					tempHash.Add("TextBox", "txt");
					tempHash.Add("DropDownList", "cmb");
					tempHash.Add("ASCXDatePicker", "dtp");
					tempHash.Add("Label", "lbl");
					tempHash.Add("ASCXTextBox", "txt");
					tempHash.Add("ASCXCheckBox", "chk");
					tempHash.Add("ASCXNumberBox", "nmb");
					tempHash.Add("ASCXCombo", "cmb");					
					tempHash.Add("ASCXCheckBoxList", "chkList");										

					s_ControlPrefix = tempHash;
				}
				return s_ControlPrefix;
			}
		}

		public static FreeHash CSharpType
		{
			get
			{
				if(s_CSharpTypeHash == null)
				{
					FreeHash tempHash = new FreeHash();
					// Gives C# keyword spellings ("text" to "string"), while CSharpSystemType
					// below gives the Framework type names ("text" to "String").
					tempHash.Add("text", "string");
					tempHash.Add("int", "int");
					tempHash.Add("datetime", "DateTime");
					tempHash.Add("decimal", "decimal");
					tempHash.Add("short", "short");
					tempHash.Add("bit", "bool");
					tempHash.Add("binary", "byte[]");
					tempHash.Add("shortbinary", "byte[]");					
					tempHash.Add("long", "long");
					tempHash.Add("double", "double");
					tempHash.Add("byte", "byte");
					tempHash.Add("float", "float");					

					s_CSharpTypeHash = tempHash;
				}
				return s_CSharpTypeHash;
			}
		}

		public static FreeHash CSharpSystemType
		{
			get
			{
				if(s_CSharpSystemTypeHash == null)
				{
					FreeHash tempHash = new FreeHash();
					tempHash.Add("text", "String");
					tempHash.Add("int", "Int32");
					tempHash.Add("datetime", "DateTime");
					tempHash.Add("decimal", "Decimal");
					tempHash.Add("short", "Int16");
					tempHash.Add("bit", "Boolean");
					tempHash.Add("binary", "Byte[]");
					tempHash.Add("shortbinary", "Byte[]");					
					tempHash.Add("long", "Int64");
					tempHash.Add("double", "Double");
					tempHash.Add("byte", "Byte");
					tempHash.Add("float", "Single");
					
					s_CSharpSystemTypeHash = tempHash;
				}
				return s_CSharpSystemTypeHash;
			}
		}

		public static FreeHash UDType
		{
			get
			{
				if(s_UDType == null)
				{
					FreeHash tempHash = new FreeHash();

					// Accepts both keyword and System spellings for most types. "Int64" and "long"
					// both give "long", but unlisted spellings such as "byte[]" are returned as
					// they are by the indexer.
					tempHash.Add("String", "text");
					tempHash.Add("string", "text");					
					tempHash.Add("Int32", "int");
					tempHash.Add("int", "int");
					tempHash.Add("DateTime", "datetime");
					tempHash.Add("Decimal", "decimal");
					tempHash.Add("decimal", "decimal");
					tempHash.Add("Int16", "short");
					tempHash.Add("short", "short");
					tempHash.Add("Byte[]", "binary");
					tempHash.Add("Int64", "long");
					tempHash.Add("long", "long");				
					tempHash.Add("Boolean", "bit");
					tempHash.Add("bool", "bit");
					tempHash.Add("Byte", "byte");
					tempHash.Add("Double", "double");
					tempHash.Add("Single", "float");
					tempHash.Add("float", "float");					

					s_UDType = tempHash;
				}
				return s_UDType;
			}
		}

		public static FreeHash TokenInfo
		{
			get
			{
				if(s_TokenInfoHash == null)
				{
					FreeHash tempHash = new FreeHash();
					tempHash.Add("TokenIdField", "TokenId");
					tempHash.Add("TokenValueField", "TokenValue");
					tempHash.Add("TokenTableName", "Tokens");
					s_TokenInfoHash = tempHash;
				}
				return s_TokenInfoHash;
			}
		}

		public static FreeHash SQLDBType
		{
			get
			{
				if(s_SQLDBTypeHash == null)
				{
					FreeHash tempHash = new FreeHash();
					// Values are the enum's integer code as a decimal string, so getting a
					// SqlDbType back means parsing the string and casting it. "double" maps to
					// Float and "float" maps to Real.
					tempHash.Add("binary", ((int)System.Data.SqlDbType.Image).ToString());
					tempHash.Add("long", ((int)System.Data.SqlDbType.BigInt).ToString());
					tempHash.Add("text", ((int)System.Data.SqlDbType.NVarChar).ToString());
					tempHash.Add("datetime", ((int)System.Data.SqlDbType.DateTime).ToString());
					tempHash.Add("shortbinary", ((int)System.Data.SqlDbType.VarBinary).ToString());
					tempHash.Add("bit", ((int)System.Data.SqlDbType.Bit).ToString());
					tempHash.Add("int", ((int)System.Data.SqlDbType.Int).ToString());
					tempHash.Add("double", ((int)System.Data.SqlDbType.Float).ToString());	
					tempHash.Add("byte", ((int)System.Data.SqlDbType.TinyInt).ToString());
					tempHash.Add("short", ((int)System.Data.SqlDbType.SmallInt).ToString());
					tempHash.Add("decimal", ((int)System.Data.SqlDbType.Decimal).ToString());
					tempHash.Add("float", ((int)System.Data.SqlDbType.Real).ToString());					
					s_SQLDBTypeHash = tempHash;
				}
				return s_SQLDBTypeHash;
			}
		}

		/// <summary>
		/// Hides the base object indexer for string keys. A present key returns its value, so
		/// CSharpType["text"] is "string", and an absent key returns itself, so CSharpType["xml"]
		/// is "xml".
		/// </summary>
		public string this[string key]
		{
			get
			{
				if(this.Contains(key))
					return base[key] as string;
				else
					return key;
			}
		}

		public void Add(string key, string value)
		{
			if(this.Contains(key))
				throw new Exception(string.Format("[UE] Object with the key '{0}', already exsists", key));
			// The base call binds directly to Hashtable.Add, so it does not reach the throwing
			// override below.
			base.Add(key, value);
		}

		
		/// <summary>
		/// Calls whose arguments are typed as object land here and throw, which forces entries
		/// through the string overload.
		/// </summary>
		public override void Add(object key, object value)
		{
			throw new Exception("[UE] method is not allowed");
		}

		public override void CopyTo(Array array, int arrayIndex)
		{
			throw new Exception("[UE] method is not allowed");
		}
	}
}
