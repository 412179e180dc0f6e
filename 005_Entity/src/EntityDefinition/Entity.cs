/*
 * Keeps the abstract entity model, a static registry that holds the created entities by name, and
 * the code that turns that registry into XML. Each entity owns three field collections: its own
 * fields, fields of child entities that reference it, and fields of parent entities it references.
 * GenerateXml builds or refreshes an entities root by calling each entity's BuildXml, which nests
 * fields, children and parents elements; ExtendXml then adds naming attributes derived through
 * StringProcessor, while ConvertToCustomXml strips the tree down to names and captions.
 * GetListOfSelectedTables goes the other way, matching entity elements to DataSet tables and
 * setting the Selected flag that IsTableSelectedForEntity reads.
 */
namespace RenlaRa.EntityDefinition
{
	using System;
	using System.Data;
	using System.Collections;
	using System.Xml;

	public abstract class Entity
	{
		/// <summary>
		/// Orders key parameter strings of the form 'type name' by the text after the first space,
		/// ignoring case, so the type plays no part: 'string code' sorts before 'int orderId'
		/// because 'code' precedes 'orderId'.
		/// </summary>
		private class ParamComparer : IComparer 
		{
			int  System.Collections.IComparer.Compare( Object x, Object y) 
			{
				string s1 = x.ToString().Trim();
				string s2 = y.ToString().Trim();
				s1 = s1.Substring(s1.IndexOf(' ')).Trim();
				s2 = s2.Substring(s2.IndexOf(' ')).Trim();
				return ( (new CaseInsensitiveComparer()).Compare( s1, s2 ) );
			}
		}

		/// <summary>
		/// One registry for the whole process, keyed by entity name; constructors refuse a name
		/// already present and DBEntity.CreateEntities adds to it, so Reset must run before
		/// building a new set with the same names.
		/// </summary>
		protected static EntityCollection s_entityCollectionCreated = new EntityCollection();

		private const string COLLECTION = "Collection";
		
		protected string m_strEntityName;
		protected string m_strEntityType;

		/// <summary>
		/// Child and parent entries are keyed by the referenced entity's name followed by the
		/// native column name; GetChildrenElement and GetParentsElement rely on that layout to cut
		/// the native column back out of the key.
		/// </summary>
		protected EntityFieldCollection m_entityFieldCollectionChild = new EntityFieldCollection();
		protected EntityFieldCollection m_entityFieldCollectionParent = new EntityFieldCollection();
		protected EntityFieldCollection m_entityFieldCollection = new EntityFieldCollection();
		protected string m_accessorName = "";

		/// <summary>
		/// Only checks the registry; adding the new entity to it is left to the caller after
		/// construction.
		/// </summary>
		public Entity(string name, string type)
		{ 
			if ( s_entityCollectionCreated.Contains( name ) )
			{
				throw new Exception( string.Format( "[UE] Entity is already in the public Collection with the name '{0}'", name ) );
			}
			m_strEntityName = name;
			m_strEntityType = type;
		}

		/// <summary>
		/// Reuses the first entities element in the namespace anywhere in the document, or creates
		/// one that is not attached and must be placed in the document by the caller. Entities are
		/// matched to existing entity elements by their name attribute.
		/// </summary>
		public static XmlElement GenerateXml( XmlDocument ownerDocument, bool bRefresh )
		{
			
			XmlNamespaceManager ns = new XmlNamespaceManager( ownerDocument.NameTable );
			ns.AddNamespace("xyz", XMLSpecific.XMLN);

			XmlElement rootElement;
			XmlNodeList nl = ownerDocument.GetElementsByTagName( "entities", XMLSpecific.XMLN );

			if ( nl.Count > 0 )
			{
				rootElement = (XmlElement)nl[0];
			}
			else
			{
				rootElement = ownerDocument.CreateElement(XMLSpecific.PREFIX, "entities", XMLSpecific.XMLN);
			}
			 
			Entity entity;
			XmlNode xmlNodeExisting;
			foreach ( object key in s_entityCollectionCreated.Keys ) 
			{
				entity = s_entityCollectionCreated[ key.ToString() ];
				xmlNodeExisting = rootElement.SelectSingleNode( string.Format( "xyz:entity[@name='{0}']", entity.Name ), ns );
				
				// With bRefresh an existing element is removed and a fresh one appended at the
				// end; without it, entities that already have an element are skipped so any edits
				// to that element survive.
				if ( bRefresh && xmlNodeExisting != null )
				{
					rootElement.RemoveChild( xmlNodeExisting );
				}
				if ( xmlNodeExisting == null || bRefresh )
				{
					rootElement.AppendChild( entity.BuildXml( ownerDocument ) );
				}
				
			}

			return rootElement;
		}

		/// <summary>
		/// Reduces each named entity element to its name, a caption and its first fields child,
		/// dropping attributes such as accessorName and type as well as children and parents
		/// elements; each field then keeps only name and caption attributes. A null root is
		/// ignored.
		/// </summary>
		public static void ConvertToCustomXml( XmlElement rootElement )
		{
			if ( rootElement == null )
			{
				return ;
			}
			XmlNamespaceManager ns = new XmlNamespaceManager( rootElement.OwnerDocument.NameTable );
			ns.AddNamespace("xyz", XMLSpecific.XMLN);

			XmlNodeList xmlnl;
			XmlDocument doc = rootElement.OwnerDocument;
 
			//Convert entities
			xmlnl = rootElement.SelectNodes( "xyz:entity[@name]", ns );
			string strNameNode;
			XmlElement xmlEntity;
			XmlElement xmlEntityFields;
			XmlAttribute xmlAttribute;
			foreach (XmlNode xmlNode in xmlnl)
			{
				strNameNode = xmlNode.Attributes[ "name" ].InnerText;
				xmlEntity = xmlNode as XmlElement;
				xmlEntityFields = xmlEntity.SelectSingleNode( "xyz:fields", ns ) as XmlElement;

				// RemoveAll clears attributes and child nodes alike, which is why the name and
				// fields element are captured first and put back.
				xmlEntity.RemoveAll();
				xmlEntity.AppendChild( xmlEntityFields );

				xmlAttribute = doc.CreateAttribute("name");
				xmlAttribute.InnerText = strNameNode;
				xmlEntity.Attributes.Append( xmlAttribute );
 
				//caption
				xmlAttribute = doc.CreateAttribute( "caption" );
                xmlAttribute.InnerText = Utils.StringProcessor.Caption( strNameNode );
				xmlEntity.Attributes.Append( xmlAttribute );
			}

			//Convert fields
			xmlnl = rootElement.SelectNodes( "xyz:entity/xyz:fields/xyz:field[@name]", ns );
			string strFieldNameNode;
			XmlElement xmlField;
			XmlAttribute xmlAttribute1;
			foreach (XmlNode xmlNode in xmlnl)
			{
				strFieldNameNode = xmlNode.Attributes[ "name" ].InnerText; 
				xmlField = (XmlElement)xmlNode;

				// Only attributes are removed here; any child nodes of a field stay.
				xmlField.RemoveAllAttributes();

				xmlAttribute1 = doc.CreateAttribute("name");
				xmlAttribute1.InnerText = strFieldNameNode;
				xmlField.Attributes.Append( xmlAttribute1 );
 
				//caption
				xmlAttribute1 = doc.CreateAttribute( "caption" );
				xmlAttribute1.InnerText = Utils.StringProcessor.Caption( strFieldNameNode );
				xmlField.Attributes.Append( xmlAttribute1 );
			}
		}

		/// <summary>
		/// Adds code-generation attributes in separate passes, each running its own XPath query
		/// over the root: naming attributes on entities, a keySignature from key fields, naming and
		/// type attributes on fields, relation names on references, and property names on
		/// relational fields. Attributes.Append replaces an attribute of the same name, so a second
		/// run overwrites rather than duplicates. A null root is ignored.
		/// </summary>
		public static void ExtendXml( XmlElement rootElement )
		{
			if ( rootElement == null )
			{
				return ;
			}
			XmlNamespaceManager ns = new XmlNamespaceManager( rootElement.OwnerDocument.NameTable );
			ns.AddNamespace("xyz", XMLSpecific.XMLN);

			XmlNodeList xmlnl;
			XmlDocument doc = rootElement.OwnerDocument; 

			//Extend entities
			xmlnl = rootElement.SelectNodes( "xyz:entity[@name]", ns );
			string strNameNode;
			XmlElement xmlEntity;
			XmlAttribute xmlAttribute;
			foreach (XmlNode xmlNode in xmlnl)
			{
				strNameNode = xmlNode.Attributes[ "name" ].InnerText;
				xmlEntity = xmlNode as XmlElement;

				//className
				xmlAttribute = doc.CreateAttribute("className");
                xmlAttribute.InnerText = Utils.StringProcessor.Class(strNameNode);
				xmlEntity.Attributes.Append( xmlAttribute );

				//variable
				xmlAttribute = doc.CreateAttribute("variable");
                xmlAttribute.InnerText = Utils.StringProcessor.Variable(strNameNode);
				xmlEntity.Attributes.Append( xmlAttribute );
 
				//caption
				xmlAttribute = doc.CreateAttribute( "caption" );
                xmlAttribute.InnerText = Utils.StringProcessor.Caption(strNameNode);
				xmlEntity.Attributes.Append( xmlAttribute );

				//collection
				xmlAttribute = doc.CreateAttribute( "collection" );
                xmlAttribute.InnerText = Utils.StringProcessor.Class(strNameNode) + COLLECTION;
				xmlEntity.Attributes.Append( xmlAttribute );

				//tableName
				xmlAttribute = doc.CreateAttribute( "tableName" );
				xmlAttribute.InnerText = strNameNode ;
				// Same rule as DBEntity.BuildXml: the text after the first hyphen, only when the
				// hyphen is not the first character.
				if ( strNameNode.IndexOf('-') > 0 )
				{
					xmlAttribute.InnerText = strNameNode.Substring( strNameNode.IndexOf('-') + 1 );
				}
				xmlEntity.Attributes.Append( xmlAttribute );

				//view
				if ( xmlEntity.Attributes[ "view" ] == null )
				{
					xmlAttribute = doc.CreateAttribute( "view" );
					xmlAttribute.InnerText = strNameNode;
					xmlEntity.Attributes.Append( xmlAttribute );
				}
				if ( strNameNode.IndexOf('-') > 0 )
				{
					xmlAttribute.InnerText = xmlAttribute.InnerText.Substring( xmlAttribute.InnerText.IndexOf('-') +1 );
				}
			}

			//entityKey
			xmlnl = rootElement.SelectNodes( "xyz:entity[@name]", ns );
			XmlElement xmlEntitySourceNode;
			XmlNodeList xmlEntityKeys;
			string[] strParams;
			int intIndex;
			XmlNode xmlEntityKeyNode;
			string strFieldName;
			string strTypeNameNode;
			foreach (XmlNode xmlNode in xmlnl)
			{
				strNameNode = xmlNode.Attributes[ "name" ].InnerText;
				xmlEntitySourceNode = xmlNode as XmlElement;
				xmlEntityKeys = xmlEntitySourceNode.SelectNodes( "xyz:fields/xyz:field[@key='true']", ns );
				
				// Each key field becomes 'type variable', with the type looked up in CSharpType by
				// the field's datatype, so key fields need name and datatype attributes. After
				// sorting with ParamComparer and joining with commas, fields typed int and string
				// with variables orderId and code give 'string code,int orderId'; with no key
				// fields the signature is empty.
				strParams = new string[ xmlEntityKeys.Count ];
				for ( intIndex = 0; intIndex < xmlEntityKeys.Count; intIndex++)
				{
					xmlEntityKeyNode = xmlEntityKeys[ intIndex ];
                    strFieldName = Utils.StringProcessor.Variable(xmlEntityKeyNode.Attributes["name"].InnerText);
                    strTypeNameNode = Common.FreeHash.CSharpType[xmlEntityKeyNode.Attributes["datatype"].InnerText];
					strParams[ intIndex ] = string.Format( "{0} {1}", strTypeNameNode, strFieldName );
				}

				//keySignature
				xmlAttribute = doc.CreateAttribute( "keySignature" );
				System.Array.Sort( strParams, new ParamComparer());
				xmlAttribute.InnerText = string.Join( ",", strParams ).Trim(',');
				xmlEntitySourceNode.Attributes.Append( xmlAttribute );
			}

			//Extends fields
			xmlnl = rootElement.SelectNodes( "xyz:entity/xyz:fields/xyz:field[@name]", ns );
			string strFieldNameNode;
			XmlElement xmlField;
			XmlAttribute xmlAttribute1;
			foreach (XmlNode xmlNode in xmlnl)
			{
				strFieldNameNode = xmlNode.Attributes[ "name" ].InnerText;
				xmlField = (XmlElement)xmlNode;

				//property
				xmlAttribute1 = doc.CreateAttribute("property");
                xmlAttribute1.InnerText = Utils.StringProcessor.Property(strFieldNameNode);
				xmlField.Attributes.Append( xmlAttribute1 );

				//dbParameter
				xmlAttribute1 = doc.CreateAttribute("dbParameter");
                xmlAttribute1.InnerText = Utils.StringProcessor.DBParameter(strFieldNameNode);
				xmlField.Attributes.Append( xmlAttribute1 );

				//variable
				xmlAttribute1 = doc.CreateAttribute("variable");
				xmlAttribute1.InnerText = Utils.StringProcessor.Variable( strFieldNameNode );
				xmlField.Attributes.Append( xmlAttribute1 );
 
				//caption
				xmlAttribute1 = doc.CreateAttribute("caption");
				xmlAttribute1.InnerText = Utils.StringProcessor.Caption( strFieldNameNode );
				xmlField.Attributes.Append( xmlAttribute1 );

				//constant
				xmlAttribute1 = doc.CreateAttribute("constant");
				xmlAttribute1.InnerText = Utils.StringProcessor.ConstantNStatic( strFieldNameNode );
				xmlField.Attributes.Append( xmlAttribute1 );

				//isNative
				XmlAttribute xmlAttributeType = xmlField.Attributes[ "type" ];
				// isNative is written only for fields with a type attribute, and is 'true' only
				// for the exact value 'native', which DBEntity uses for table columns.
				if ( xmlAttributeType != null )
				{
					xmlAttribute1 = doc.CreateAttribute("isNative");
					bool isNative = false;
					if ( xmlAttributeType.Value.ToString() == "native" )
					{
						isNative = true;
					}
					xmlAttribute1.InnerText = isNative.ToString().ToLower();
					xmlField.Attributes.Append( xmlAttribute1 ); 
				}
				
			}

			//datatypes
			xmlnl = rootElement.SelectNodes( "xyz:entity/xyz:fields/xyz:field[@datatype]", ns );
			string strDatatypeVal;
			bool boolIsRange = false;
			XmlElement xmlFieldNode;
			Type type;
			foreach (XmlNode xmlNode in xmlnl)
			{
				strDatatypeVal = xmlNode.Attributes[ "datatype" ].InnerText;
				boolIsRange = false;
				xmlFieldNode = xmlNode as XmlElement;

				// The datatype is mapped through CSharpSystemType and resolved as 'System.' plus
				// that name; isRange is true for value types such as Int32 and false for reference
				// types such as String, and cSharpSystemType records the resolved full type name.
				type = System.Type.GetType( string.Format( "System.{0}", Common.FreeHash.CSharpSystemType[ strDatatypeVal ]) );
				boolIsRange = type.IsValueType;
				
				//isRange
				xmlAttribute = doc.CreateAttribute("isRange");
				xmlAttribute.InnerText = boolIsRange.ToString().ToLower();
				xmlFieldNode.Attributes.Append( xmlAttribute );


				//cSharpType
				xmlAttribute = doc.CreateAttribute("cSharpType");
				xmlAttribute.InnerText = Common.FreeHash.CSharpType[ strDatatypeVal ];
				xmlFieldNode.Attributes.Append( xmlAttribute );


				//cSharpSystemType
				xmlAttribute = doc.CreateAttribute("cSharpSystemType");
				xmlAttribute.InnerText = type.FullName;
				xmlFieldNode.Attributes.Append( xmlAttribute );
			}
			
			//child relations
			xmlnl = rootElement.SelectNodes( "xyz:entity/xyz:children/xyz:entityReference[@name]", ns );
			foreach (XmlNode xmlNode in xmlnl)
			{
				string nameEntityReference = xmlNode.Attributes[ "name" ].InnerText;
				// The owning entity is two levels up: entityReference sits in children, which sits
				// in entity.
				string nameNode = xmlNode.ParentNode.ParentNode.Attributes[ "name" ].InnerText;
				XmlElement newXmlNode = xmlNode as XmlElement;
				
				//relationName
				xmlAttribute = doc.CreateAttribute("relationName");
                xmlAttribute.InnerText = Utils.StringProcessor.RelationName(nameNode, nameEntityReference);
				newXmlNode.Attributes.Append( xmlAttribute );

				//relationProperty
				xmlAttribute = doc.CreateAttribute("relationProperty");
                xmlAttribute.InnerText = Utils.StringProcessor.RelationProperty(nameNode, nameEntityReference);
				newXmlNode.Attributes.Append( xmlAttribute );
			}
 
			//parent relations
			xmlnl = rootElement.SelectNodes( "xyz:entity/xyz:parents/xyz:entityReference[@name]", ns );
			foreach (XmlNode xmlNode in xmlnl)
			{
				string nameEntityRelation = xmlNode.Attributes[ "name" ].InnerText;
				string nameNode = xmlNode.ParentNode.ParentNode.Attributes[ "name" ].InnerText;
				XmlElement newXmlNode = xmlNode as XmlElement;
				
				//relationName
				xmlAttribute = doc.CreateAttribute("relationName");
                // Arguments are swapped relative to the children pass so the parent entity always
                // comes first, giving the same inputs to RelationName and RelationProperty from
                // both ends of one relation.
                xmlAttribute.InnerText = Utils.StringProcessor.RelationName(nameEntityRelation, nameNode);
				newXmlNode.Attributes.Append( xmlAttribute );

				//relationProperty
				xmlAttribute = doc.CreateAttribute("relationProperty");
                xmlAttribute.InnerText = Utils.StringProcessor.RelationProperty(nameEntityRelation, nameNode);
				newXmlNode.Attributes.Append( xmlAttribute );
			}

			//class - collection -for relation reference
			xmlnl = rootElement.SelectNodes( "xyz:entity/*/xyz:entityReference[@name]", ns );
			foreach (XmlNode xmlNode in xmlnl)
			{
				string nameEntityReference = xmlNode.Attributes[ "name" ].InnerText;
				XmlElement xmlEntityRelationNode = xmlNode as XmlElement;

				//referenceClass
				xmlAttribute = doc.CreateAttribute("referenceClass");
                xmlAttribute.InnerText = Utils.StringProcessor.Class(nameEntityReference);
				xmlEntityRelationNode.Attributes.Append( xmlAttribute );

				//collection
				xmlAttribute = doc.CreateAttribute("referenceCollection");
                xmlAttribute.InnerText = Utils.StringProcessor.Class(nameEntityReference) + COLLECTION;
				xmlEntityRelationNode.Attributes.Append( xmlAttribute );

				string nameNode = xmlNode.ParentNode.ParentNode.Attributes[ "name" ].InnerText;
				//nativeClass
				xmlAttribute = doc.CreateAttribute("nativeClass");
                xmlAttribute.InnerText = Utils.StringProcessor.Class(nameNode);
				xmlEntityRelationNode.Attributes.Append( xmlAttribute );

				//nativeCollection
				xmlAttribute = doc.CreateAttribute("nativeCollection");
                xmlAttribute.InnerText = Utils.StringProcessor.Class(nameNode) + COLLECTION;
				xmlEntityRelationNode.Attributes.Append( xmlAttribute );
			}

			//property - for field relations
			xmlnl = rootElement.SelectNodes( "xyz:entity/*/xyz:entityReference/xyz:relationalFields", ns );
			// Each relationalFields element needs referenceField and nativeField attributes, as
			// AddElementRelationalFieldsToEntityReferenceElement writes them.
			foreach (XmlNode xmlNode in xmlnl)
			{
				string strReferenceField = xmlNode.Attributes[ "referenceField" ].InnerText;
				XmlElement xmlEntityRelationNode = xmlNode as XmlElement;

				//referenceFieldProperty
				xmlAttribute = doc.CreateAttribute("referenceFieldProperty");
                xmlAttribute.InnerText = Utils.StringProcessor.Property(strReferenceField);
				xmlEntityRelationNode.Attributes.Append( xmlAttribute );

				string strNativeField = xmlNode.Attributes[ "nativeField" ].InnerText;
				xmlEntityRelationNode = xmlNode as XmlElement;

				//nativeFieldProperty
				xmlAttribute = doc.CreateAttribute("nativeFieldProperty");
                xmlAttribute.InnerText = Utils.StringProcessor.Property(strNativeField);
				xmlEntityRelationNode.Attributes.Append( xmlAttribute );
			}
		}

		/// <summary>
		/// Empties the shared registry so the same names can be created again; Entity objects
		/// already built keep their fields.
		/// </summary>
		public static void	Reset()
		{
			s_entityCollectionCreated.Clear();
		}

		/// <summary>
		/// A second call with the same entity name and native column is ignored even if the field
		/// differs. Example: entity 'Order' and native column 'CustomerId' give key
		/// 'OrderCustomerId'.
		/// </summary>
		public void AddChild( EntityField entityFieldReference, string strNativeColumn )
		{
			if ( ! m_entityFieldCollectionChild.Contains( entityFieldReference.Entity.Name + strNativeColumn ) )
			{
				m_entityFieldCollectionChild.Add( entityFieldReference.Entity.Name + strNativeColumn , entityFieldReference );
			}
		}
		public void AddParent( EntityField entityFieldReference, string strNativeColumn )
		{
			if ( ! m_entityFieldCollectionParent.Contains( entityFieldReference.Entity.Name + strNativeColumn ) )
			{
				m_entityFieldCollectionParent.Add( entityFieldReference.Entity.Name + strNativeColumn , entityFieldReference );
			}
		}
		/// <summary>
		/// The first field with a name wins; later fields of that name, such as view columns merged
		/// into a table entity, are dropped.
		/// </summary>
		public void AddField( EntityField entityField )
		{ 
			if ( ! m_entityFieldCollection.Contains( entityField.Name ) )
			{
				m_entityFieldCollection.Add( entityField.Name, entityField);
			}
			
		}

		public EntityField this[ string fieldName ]
		{
			get
			{ 
				return m_entityFieldCollection[ fieldName ];
			}
		}
		
		/// <summary>
		/// Sets the definition of the entity.
		/// </summary>
		/// <param name="ownerDocument"></param>
		/// <returns></returns>
		public virtual XmlElement BuildXml( XmlDocument ownerDocument )
		{
			XmlElement itemElement = ownerDocument.CreateElement(XMLSpecific.PREFIX, "entity", XMLSpecific.XMLN);


			XmlAttribute nameAttribute = ownerDocument.CreateAttribute("name");
			nameAttribute.InnerText = m_strEntityName;
			itemElement.Attributes.Append( nameAttribute );

			XmlAttribute accessorAttribute = ownerDocument.CreateAttribute("accessorName");
			accessorAttribute.InnerText = m_accessorName;
			itemElement.Attributes.Append( accessorAttribute );

			nameAttribute = ownerDocument.CreateAttribute("type");
			nameAttribute.InnerText = m_strEntityType;
			itemElement.Attributes.Append( nameAttribute );
			
			itemElement.AppendChild( GetFieldsElement( ownerDocument ) );

			// Children and parents elements appear only when references exist, so readers of this
			// XML must allow them to be absent.
			if ( m_entityFieldCollectionChild.Count > 0 )
			{
				itemElement.AppendChild( GetChildrenElement( ownerDocument ) );
			}

			if ( m_entityFieldCollectionParent.Count > 0 )
			{
				itemElement.AppendChild( GetParentsElement( ownerDocument ) );
			}

			return itemElement;
		}

		/// <summary>
		/// Gets the fields Xml element
		/// </summary>
		/// <param name="ownerDocument"></param>
		/// <returns></returns>
		private XmlElement GetFieldsElement( XmlDocument ownerDocument )
		{   	
			XmlElement fieldsElement = ownerDocument.CreateElement(XMLSpecific.PREFIX, "fields", XMLSpecific.XMLN);
			// Fields are emitted in the order the collection enumerates its keys, each through the
			// field's own BuildXml.
			foreach ( object key in m_entityFieldCollection.Keys ) 
			{
				fieldsElement.AppendChild( m_entityFieldCollection[ (string)key ].BuildXml( ownerDocument ) );   
			}
			return fieldsElement;
		}

		/// <summary>
		/// Gets the root entities element.
		/// </summary>
		/// <param name="ownerDocument"></param>
		/// <returns></returns>
		public static XmlElement GetRootElement( XmlDocument ownerDocument)
		{
			XmlElement rootElement;

			// Finds the first entities element in the namespace, else returns a new unattached
			// one; unlike GenerateXml it adds no entities.
			XmlNodeList nl = ownerDocument.GetElementsByTagName( "entities", XMLSpecific.XMLN );
			


			if ( nl.Count > 0 )
			{
				rootElement = (XmlElement)nl[0];
			}
			else
			{
				rootElement = ownerDocument.CreateElement(XMLSpecific.PREFIX, "entities", XMLSpecific.XMLN);
			}
 
			return rootElement;
		}


		/// <summary>
		/// Groups child references by entity: the first key for an entity creates an
		/// entityReference element, and later keys for that entity add another relationalFields
		/// element to it. For a Customer with child Order linked on CustomerId, the result is one
		/// entityReference named Order holding referenceField 'CustomerId' from Order and
		/// nativeField 'CustomerId' from Customer.
		/// </summary>
		private XmlElement GetChildrenElement( XmlDocument ownerDocument )
		{   	
			XmlElement childrenElement = ownerDocument.CreateElement(XMLSpecific.PREFIX, "children", XMLSpecific.XMLN);
			XmlNamespaceManager ns = new XmlNamespaceManager(ownerDocument.NameTable);
			ns.AddNamespace("xyz", XMLSpecific.XMLN);


			foreach ( object key in m_entityFieldCollectionChild.Keys ) 
			{
				EntityField entityFieldReference = m_entityFieldCollectionChild[ (string)key ];
				// Strips the entity-name prefix from the key built by AddChild: key
				// 'OrderCustomerId' with entity 'Order' leaves 'CustomerId'.
				string strNativeColumn = key.ToString().Substring(  entityFieldReference.Entity.Name.Length );
				XmlNodeList xmlNodeEntityReference = childrenElement.SelectNodes( string.Format("xyz:entityReference[@name='{0}']", entityFieldReference.Entity.Name ), ns ); 
			
				XmlElement entityElementkeyed = null;
				if ( xmlNodeEntityReference.Count > 0 )
				{
 
					entityElementkeyed = xmlNodeEntityReference[ 0 ] as XmlElement; 
				}
				if ( entityElementkeyed == null )
				{
					childrenElement.AppendChild( GetEntityReferenceElement(ownerDocument, strNativeColumn, entityFieldReference ) );
				}
				else
				{	
					this.AddElementRelationalFieldsToEntityReferenceElement( ownerDocument, strNativeColumn, entityFieldReference, entityElementkeyed );
				}
			}


			return childrenElement;
		}

		/// <summary>
		/// Same grouping as GetChildrenElement, applied to the parent entries recorded through
		/// AddParent.
		/// </summary>
		private XmlElement GetParentsElement( XmlDocument ownerDocument )
		{   	
			XmlNamespaceManager ns = new XmlNamespaceManager(ownerDocument.NameTable);
			ns.AddNamespace("xyz", XMLSpecific.XMLN);

			XmlElement parentsElement = ownerDocument.CreateElement( XMLSpecific.PREFIX,"parents",XMLSpecific.XMLN );

			foreach ( object key in m_entityFieldCollectionParent.Keys ) 
			{
				EntityField entityFieldReference = m_entityFieldCollectionParent[ (string)key ];
				string strNativeColumn = key.ToString().Substring(  entityFieldReference.Entity.Name.Length );

				XmlNodeList xmlNodeEntityReference = parentsElement.SelectNodes( string.Format("xyz:entityReference[@name='{0}']", entityFieldReference.Entity.Name ), ns );
			
				XmlElement entityElementkeyed = null;
				if ( xmlNodeEntityReference.Count > 0 )
				{
 
					entityElementkeyed = xmlNodeEntityReference[ 0 ] as XmlElement; 
				}
				if ( entityElementkeyed == null )
				{
					parentsElement.AppendChild( this.GetEntityReferenceElement(ownerDocument, strNativeColumn,entityFieldReference) );
				}
				else
				{	
					this.AddElementRelationalFieldsToEntityReferenceElement( ownerDocument, strNativeColumn, entityFieldReference, entityElementkeyed );
				}
			}


			return parentsElement;
		}

		/// <summary>
		/// Starts a new entityReference named after the referenced field's entity, holding one
		/// relationalFields element.
		/// </summary>
		private XmlElement GetEntityReferenceElement( XmlDocument ownerDocument, string strNative, EntityField entityFieldReference )
		{
			XmlElement childElement = ownerDocument.CreateElement( XMLSpecific.PREFIX, "entityReference", XMLSpecific.XMLN );
			XmlAttribute nameAttribute = ownerDocument.CreateAttribute("name");
			nameAttribute.InnerText = entityFieldReference.Entity.Name;
			childElement.Attributes.Append( nameAttribute );

			this.AddElementRelationalFieldsToEntityReferenceElement( ownerDocument, strNative, entityFieldReference, childElement );
			return childElement;
		}


		/// <summary>
		/// Appends one relationalFields element per column pair: referenceField names the field on
		/// the referenced entity, nativeField the column on this entity.
		/// </summary>
		private void AddElementRelationalFieldsToEntityReferenceElement( XmlDocument ownerDocument, string strNative, EntityField entityFieldReference, XmlElement element )
		{
			XmlElement itemElement = ownerDocument.CreateElement( XMLSpecific.PREFIX, "relationalFields", XMLSpecific.XMLN );

			XmlAttribute nameAttribute = ownerDocument.CreateAttribute("referenceField");
			nameAttribute.InnerText = entityFieldReference.Name;
			itemElement.Attributes.Append( nameAttribute );

			nameAttribute = ownerDocument.CreateAttribute("nativeField");
			nameAttribute.InnerText = strNative;
			itemElement.Attributes.Append( nameAttribute );
			element.AppendChild( itemElement );

		}
 

		public string Name
		{
			get
			{
				return m_strEntityName;
			}
		}

		/// <summary>
		/// Get whether the Table is Selected for the Entities
		/// </summary>
		/// <param name="dt"></param>
		/// <returns></returns>
		public static bool	IsTableSelectedForEntity( System.Data.DataTable dt )
		{
			bool blnTemp = false;
			// A table with no Selected extended property counts as not selected; a stored value
			// must be a bool for the cast.
			if ( dt.ExtendedProperties.Contains("Selected") )
			{
				blnTemp = (bool)dt.ExtendedProperties["Selected"];
			}

			return blnTemp;
		}


		/// <summary>
		/// Check if the Table will be used for an Entity
		/// </summary>
		/// <param name="dt"></param>
		/// <param name="bSelected"></param>
		public static void	SelectTableForEntity( System.Data.DataTable dt, bool bSelected )
		{
			
			// Creates the Selected property if missing and then sets it, so repeated calls
			// overwrite the flag.
			if ( ! dt.ExtendedProperties.Contains("Selected") )
			{
				dt.ExtendedProperties.Add( "Selected", bSelected );
			}
			dt.ExtendedProperties[ "Selected" ] = bSelected;
		}

		/// <summary>
		/// Get the List of Selected Entities for a given Entity Xml
		/// </summary>
		/// <param name="rootElement"></param>
		/// <param name="dsTables"></param>
		/// <returns></returns>
		public static System.Data.DataTable[]	GetListOfSelectedTables( XmlElement rootElement, System.Data.DataSet dsTables )
		{
			// A null root gives an empty array; entity elements with no matching table in dsTables
			// are skipped without error.
			if ( rootElement == null  )
			{
				return new DataTable[0];
			}
			ArrayList arrTablesReturn = new ArrayList();

			XmlNamespaceManager ns = new XmlNamespaceManager( rootElement.OwnerDocument.NameTable );
			ns.AddNamespace("xyz", XMLSpecific.XMLN);

			XmlNodeList xmlnl = rootElement.SelectNodes( "xyz:entity[@name]", ns );
			string strNameNode;
			string strAccessorName;
			System.Data.DataTable dtSelected;


			foreach (XmlNode xmlNode in xmlnl)
			{
				strNameNode = xmlNode.Attributes[ "name" ].InnerText;
				strAccessorName = xmlNode.Attributes[ "accessorName" ].InnerText;

				// Each named entity element must carry accessorName, as BuildXml writes it. If
				// only 'accessor-name' exists in the DataSet, that table is renamed to the bare
				// entity name so later lookups by entity name find it: for entity 'Order' with
				// accessor 'Sales', table 'Sales-Order' becomes 'Order'.
				if ( !dsTables.Tables.Contains( strNameNode  ) && dsTables.Tables.Contains( strAccessorName + "-" + strNameNode ) )
				{
					dsTables.Tables[ strAccessorName + "-" + strNameNode ].TableName = strNameNode;
				}

				dtSelected = null;
				if ( dsTables.Tables.Contains( strNameNode ))
				{
					dtSelected = dsTables.Tables[ strNameNode ];
					arrTablesReturn.Add( dtSelected );
					SelectTableForEntity( dtSelected, true );
				} 
			}
			// The returned array is typed from the runtime type of the first selected table.
			if ( arrTablesReturn.Count > 0 )
			{
				return (System.Data.DataTable[])arrTablesReturn.ToArray( arrTablesReturn[0].GetType() );
			}

			return new DataTable[0];
		}
	}
}
