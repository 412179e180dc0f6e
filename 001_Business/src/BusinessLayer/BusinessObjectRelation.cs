/*
 * Describes a link between a native table and a referenced table through index-paired field
 * arrays. The constructor builds name lookups in both directions, and the Get methods translate
 * one side's field name into the other's.
 */
using System;

namespace RenlaRa.BusinessLayer
{
	/// <summary>
	/// Summary description for BusinessObjectRelation.
	/// </summary>
	public class BusinessObjectRelation
	{
		private string	m_strName;
		private string[] m_strsReferencedField;
		private string	m_strReferencedTable;
		private string[] m_strsNativeField;
		private string	m_strNativeTable;

		private System.Collections.Hashtable htNativeRefKeysValues = new System.Collections.Hashtable();
		private System.Collections.Hashtable htRefNativeKeysValues = new System.Collections.Hashtable();

		public BusinessObjectRelation(string name, string strNativeTable, string[] strsNativeField, string strReferencedTable,	string[] strsReferencedField)
		{
			m_strName=name;
			m_strsReferencedField=strsReferencedField;
			m_strReferencedTable=strReferencedTable;

			m_strNativeTable=strNativeTable;
			m_strsNativeField=strsNativeField;

			// The arrays are paired by index and the loop follows the native array's length; a
			// repeated field name makes Hashtable.Add throw.
			for (int i=0; i<strsNativeField.Length; ++i)
			{
				htNativeRefKeysValues.Add(strsNativeField[i], strsReferencedField[i]);
				htRefNativeKeysValues.Add(strsReferencedField[i], strsNativeField[i]);
			}
		}

		public string Name
		{
			get { return m_strName; }
		}
		/// <summary>
		/// The stored array itself is returned, so changes made by a caller alter this relation.
		/// </summary>
		public string[] ReferencedFields
		{
			get { return m_strsReferencedField; }
		}
		public string ReferencedTable
		{
			get { return m_strReferencedTable; }
		}
		public string NativeTable
		{
			get { return m_strNativeTable; }
		}
		public string[] NativeFields
		{
			get { return m_strsNativeField; }
		}
		/// <summary>
		/// An unknown name throws instead of returning null.
		/// </summary>
		public string GetReferencedField(string nativeField)
		{
			if (!htNativeRefKeysValues.Contains(nativeField)) 
                throw new Exception(string.Format("Invalid native field '{0}'", nativeField));
			return htNativeRefKeysValues[nativeField] as string;
		}
		public string GetNativeField(string referencedField)
		{
			if (!htRefNativeKeysValues.Contains(referencedField)) 
                throw new Exception(string.Format("Invalid referenced field '{0}'", referencedField));
			return htRefNativeKeysValues[referencedField] as string;
		}
		
	}
}
