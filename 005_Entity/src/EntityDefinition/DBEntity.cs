/*
 * Builds database-backed entities from the tables of a DataSet and registers them in the registry
 * shared with Entity. CreateEntities visits each selected table. A plain table becomes an entity
 * with native fields. A view is either folded into an already registered entity of the same
 * accessor or registered as its own view entity with reference fields. Once all tables are
 * registered, MakeRelations walks the DataSet relations, recording child links and then parent
 * links between registered entities.
 */
using System;
using System.Data;
using System.Xml;
using RenlaRa.EntityDefinition;

namespace RenlaRa.EntityDefinition
{
	public class DBEntity:Entity
	{
		private const string TYPE	= "db";
		/// <summary>
		/// Read once when the type is first initialized, so a later change to the setting is not
		/// seen by CreateEntities.
		/// </summary>
		private static string VIEW_PREFIX	= Configurations.Provider.ViewPrefix;
		
		/// <summary>
		/// Supported field types
		/// </summary>
		public class FieldType
		{
			public const string NATIVE = "native";
			public const string REFERENCE = "reference";

			public FieldType()
			{
			}
		}
		

		/// <summary>
		/// Supported entity types
		/// </summary>
		public class DBEntityType
		{
			public const string TABLE = "table";
			public const string VIEW = "view";

			public DBEntityType()
			{
			}
		}

		/// <summary>
		/// Holds DBEntityType.TABLE or VIEW and decides whether PopulateEntityFields makes native
		/// or reference fields, so it must be set before that call.
		/// </summary>
		private string m_strDBEntityType;

		public DBEntity(DataTable dt)
			:this( dt, DBEntityType.TABLE)
		{
			 
		}

		private string m_strView = "";
		public DBEntity(DataTable dt, string strDBEntityType):base( dt.TableName, TYPE)
		{ 
			if ( dt.ExtendedProperties.Contains( "AccessorName" ) )
			{
				m_accessorName = dt.ExtendedProperties["AccessorName"].ToString();
			}
			m_strDBEntityType			= strDBEntityType;
			PopulateEntityFields( dt );
		}

		private void PopulateEntityFields( System.Data.DataTable dt )
		{
			foreach (DataColumn field in dt.Columns)
			{
				m_entityFieldCollection.Add( field.ColumnName, new DBEntityField( field, m_strDBEntityType == DBEntity.DBEntityType.TABLE ? DBEntity.FieldType.NATIVE : DBEntity.FieldType.REFERENCE, this));
			}
		}

		/// <summary>
		/// Table order matters: a view is merged only into an entity registered earlier in this
		/// loop. A failure is passed to Logger.Write with the table name and the result is thrown,
		/// ending the run before any relations are built.
		/// </summary>
		public static void CreateEntities( DataSet ds)
		{
			foreach (DataTable dt in ds.Tables)
			{
				try
				{
					if ( EntityDefinition.Entity.IsTableSelectedForEntity( dt ) )
					{
						string type = dt.ExtendedProperties["Type"].ToString();
						 
						// Selected tables must carry a Type extended property; only the exact text
						// 'View' takes the view path, any other value is handled as a table.
						if ( type == "View" )
						{
							string accessorName =  dt.ExtendedProperties[ "AccessorName" ].ToString();
							string viewName = Utils.StringProcessor.LeftTrim( Utils.StringProcessor.LeftTrim(dt.TableName, string.Format("{0}-", accessorName)), VIEW_PREFIX);
							string viewNameWOViewPrefix = Utils.StringProcessor.LeftTrim( dt.TableName, string.Format("{0}-", accessorName));

							// The key with the accessor prefix is tried first and wins over the
							// bare view name when both are registered.
							DBEntity newEntityWOViewPrefixAccesor = s_entityCollectionCreated[ string.Format("{0}-{1}", accessorName, viewName) ] as DBEntity;
							DBEntity newEntity = s_entityCollectionCreated[ string.Format("{0}", viewName) ] as DBEntity; 
							if ( newEntityWOViewPrefixAccesor != null)
							{  
								newEntity = newEntityWOViewPrefixAccesor;
							}

							// Merging needs the same accessor: the table name without its accessor
							// prefix becomes View, and the view's columns are added as reference
							// fields, with AddField skipping names the entity already has.
							if ( newEntity != null && newEntity.AccessorName == accessorName )
							{
								newEntity.View = viewNameWOViewPrefix;
								foreach (DataColumn field in dt.Columns)
								{
									newEntity.AddField( new DBEntityField(field, DBEntity.FieldType.REFERENCE, newEntity) );
								} 
							}
							else
							{	 
								s_entityCollectionCreated.Add( dt.TableName, new DBEntity( dt, DBEntity.DBEntityType.VIEW ));   
							}
						}
						else
						{
							s_entityCollectionCreated.Add( dt.TableName, new DBEntity(dt) );
						}
					}
				}
				catch (Exception ex)
				{
					throw RenlaRa.Logging.Logger.Write( ex, "Entity Name = " + dt.TableName  );
				}
			}

			MakeRelations( ds );
		}
 
		public string View
		{
			get
			{
				return m_strView;
			}
			set
			{
				m_strView = value;
			}
		}

		public string AccessorName
		{
			get
			{
				return m_accessorName;
			}
			set
			{
				m_accessorName = value;
			}
		}

		public override System.Xml.XmlElement BuildXml(System.Xml.XmlDocument ownerDocument)
		{
			XmlElement itemElement = base.BuildXml( ownerDocument );
			XmlAttribute nameAttribute = ownerDocument.CreateAttribute("table");
			nameAttribute.InnerText = Name;
			// Only a hyphen after the first character counts: 'Sales-Order' gives table 'Order',
			// while '-Order' or 'Order' stay whole.
			if ( Name.IndexOf('-') > 0 )
			{
				nameAttribute.InnerText = Name.Substring( Name.IndexOf('-') + 1 );
			}
			itemElement.Attributes.Append( nameAttribute );

			nameAttribute = ownerDocument.CreateAttribute("view");
			// Without a merged view the view attribute repeats the table attribute, so
			// 'Sales-Order' yields view 'Order'.
			nameAttribute.InnerText = m_strView!="" ? m_strView : itemElement.Attributes[ "table" ].Value;
			itemElement.Attributes.Append( nameAttribute );

			return itemElement;
		}
	 
		/// <summary>
		/// Both passes fetch entities from the shared registry by table name, so they depend on
		/// CreateEntities having registered the selected tables first.
		/// </summary>
		private static void MakeRelations( DataSet ds )
		{
			MakeChildRelations( ds );
			MakeParentRelations( ds );
		}
		private static void MakeChildRelations( DataSet ds )
		{
			foreach (DataTable dt in ds.Tables)
			{ 
				if ( EntityDefinition.Entity.IsTableSelectedForEntity( dt ) )
				{
					EntityDefinition.Entity entityNode = EntityDefinition.Entity.s_entityCollectionCreated[ dt.TableName];
					foreach (DataRelation dr in dt.ChildRelations)
					{
						if ( EntityDefinition.Entity.IsTableSelectedForEntity( dr.ChildTable) )
						{
							// ChildColumns and ParentColumns are paired by position; each pair
							// records the child entity's field for that column, with the parent
							// column as this entity's native column.
							for ( int intI = 0; intI < dr.ChildColumns.Length; intI++ )
							{
								DataColumn cColumn = dr.ChildColumns[intI];
								DataColumn pColumn = dr.ParentColumns[intI];

								EntityDefinition.Entity entityChild = EntityDefinition.Entity.s_entityCollectionCreated[ cColumn.Table.TableName];
				
								entityNode.AddChild( entityChild[ cColumn.ColumnName], pColumn.ColumnName );
							}
						}
					}
				} 
			}
		}

		private static void MakeParentRelations ( DataSet ds )
		{
			foreach (DataTable dt in ds.Tables)
			{ 
				if ( EntityDefinition.Entity.IsTableSelectedForEntity( dt ) )
				{
					EntityDefinition.Entity entityNode = EntityDefinition.Entity.s_entityCollectionCreated[ dt.TableName];

					foreach (DataRelation dr in dt.ParentRelations)
					{ 
						if ( EntityDefinition.Entity.IsTableSelectedForEntity( dr.ParentTable) )
						{
							for ( int intI = 0; intI < dr.ParentColumns.Length; intI++ )
							{
								DataColumn pColumn = dr.ParentColumns[intI];
								DataColumn cColumn = dr.ChildColumns[intI];
 
								EntityDefinition.Entity entityParent = EntityDefinition.Entity.s_entityCollectionCreated[ pColumn.Table.TableName];
								// Mirror of the child pass: the parent's field for the parent
								// column is recorded with this table's child column as the native
								// column.
								entityNode.AddParent( entityParent[ pColumn.ColumnName], cColumn.ColumnName );
							}
						}
					}
				} 
			}
		}
	}
}
