/*
 * Base of every entity field: keeps the field name, the data type text and the owning Entity, all
 * fixed at construction. BuildXml emits a field element with name and datatype attributes that
 * subclasses can extend, and Entity reads the owner's Name to key and label child and parent
 * references.
 */
using System.Xml;
 
namespace RenlaRa.EntityDefinition
{
	public abstract class EntityField
	{ 
		 
		protected string m_strEntityFieldName;
 		protected string m_strDataType;
		protected Entity m_entityOwner;
 
		
		public EntityField(string name, string dataType, Entity entityOwner)
		{ 
			m_strEntityFieldName	= name;
			m_strDataType	= dataType;
			m_entityOwner = entityOwner;
		}

		public virtual System.Xml.XmlElement BuildXml( XmlDocument ownerDocument )
		{
			XmlElement itemElement = ownerDocument.CreateElement(XMLSpecific.PREFIX, "field", XMLSpecific.XMLN);

			XmlAttribute nameAttribute = ownerDocument.CreateAttribute("name");
			nameAttribute.InnerText = m_strEntityFieldName;
			itemElement.Attributes.Append( nameAttribute );

			nameAttribute = ownerDocument.CreateAttribute("datatype");
			nameAttribute.InnerText = m_strDataType;
			itemElement.Attributes.Append( nameAttribute );

			return itemElement;
		}


		public string Name
		{
			get
			{
				return m_strEntityFieldName;
			}
		}

		public Entity Entity
		{
			get
			{
				return m_entityOwner;
			}
		}
	}
}
