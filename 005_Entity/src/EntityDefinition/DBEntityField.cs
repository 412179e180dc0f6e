/*
 * Describes one database column as an entity field. The constructor reads the key and computed
 * flags from the column and its table and keeps the given field type. BuildXml adds these as key,
 * computed and type attributes to the element the base class builds.
 */
using System;
using System.Data;
using System.Xml;
using RenlaRa.Common;

namespace RenlaRa.EntityDefinition
{
	/// <summary>
	/// Field of a DBEntity, made from a column of the database image.
	/// </summary>
	public class DBEntityField : EntityField
	{
		private string m_strFieldType;
		private bool m_bIsKey;
		private bool m_bIsComputed;

		public DBEntityField(DataColumn column, string strFieldType, DBEntity entityOwner)
			: base(column.ColumnName, column.ExtendedProperties[Constants.UD_TYPE] as string, entityOwner)
		{
			m_strFieldType = strFieldType;
			// A column is a key when its table's PrimaryKey array holds it, so each column of a
			// composite key is marked.
			m_bIsKey = Array.IndexOf(column.Table.PrimaryKey, column) >= 0;
			m_bIsComputed = column.AutoIncrement;
		}

		public override XmlElement BuildXml(XmlDocument ownerDocument)
		{
			XmlElement itemElement = base.BuildXml(ownerDocument);

			XmlAttribute attribute = ownerDocument.CreateAttribute("key");
			// Boolean.ToString gives "True" or "False", so it is lowercased to match the XML
			// values that readers compare against.
			attribute.InnerText = m_bIsKey.ToString().ToLower();
			itemElement.Attributes.Append(attribute);

			attribute = ownerDocument.CreateAttribute("computed");
			attribute.InnerText = m_bIsComputed.ToString().ToLower();
			itemElement.Attributes.Append(attribute);

			attribute = ownerDocument.CreateAttribute("type");
			attribute.InnerText = m_strFieldType;
			itemElement.Attributes.Append(attribute);

			return itemElement;
		}
	}
}
