using System.Data;
using System.IO;
using System.Xml;
using System.Xml.Xsl;
using RenlaRa.EntityDefinition;
using RenlaRa.Logging;

namespace RenlaRa.EntityDefinitionGenerator
{
	/// <summary>
	/// Entry points for loading, writing and generating code from the Entity Definition.
	/// </summary>
	internal class UserInterface
	{
		/// <summary>
		/// Method to get the Entity Definition <see cref="XmlDocument"/> to manipulate.
		/// </summary>
		/// <returns>An <see cref="XmlDocument"/> that represents the content of the Entity Definition.</returns>
		internal static XmlDocument GetEntityDefinitionDocument()
		{
			string entityDefinitionPath = RenlaRa.EntityDefinition.Configurations.Provider.EntityDefinitionPath;
			XmlDocument entityDef = new XmlDocument();
			// With no resolver, loading never fetches external DTDs or entities.
			entityDef.XmlResolver = null;
			// A missing file yields an empty document with no DocumentElement, rather than an
			// error.
			if(File.Exists(entityDefinitionPath))
			{
				try
				{
					entityDef.Load(entityDefinitionPath);
				}
				catch(System.Exception ex)
				{
					// Load errors are logged and rethrown.
					throw Logger.Write(ex);
				}
			}
			return entityDef;
		}

		/// <summary>
		/// Method to get the Entity Customized <see cref="XmlDocument"/> to manipulate.
		/// </summary>
		/// <returns>An <see cref="XmlDocument"/> that represents the content of the Entity Definition.</returns>
		internal static XmlDocument GetEntityCustomized()
		{
			string entityCustomizedPath = Configurations.Provider.EntityCustomizedPath;
			XmlDocument entityDef = new XmlDocument();
			entityDef.XmlResolver = null;
			if(File.Exists(entityCustomizedPath))
			{
				try
				{
					entityDef.Load(entityCustomizedPath);
				}
				catch(System.Exception ex)
				{
					throw Logger.Write(ex);
				}
			}
			return entityDef;
		}
	
		/// <summary>
		/// Writes the <see cref="XmlElement"/> to the XML file provided with the binary release.
		/// </summary>
		/// <param name="parentElement">The <see cref="XmlElement"/> to write.</param>
		internal static void WriteEntityDefinition(XmlElement parentElement)
		{
			WriteEntityDefinition(parentElement,"");
		}

		/// <summary>
		/// Writes the <see cref="XmlElement"/> to the XML file provided with the binary release.
		/// </summary>
		/// <param name="parentElement">The <see cref="XmlElement"/> to write.</param>
		internal static void WriteEntityDefinition(XmlElement parentElement, string fileNamePrefix)
		{
			string entityDefinitionPath = RenlaRa.EntityDefinition.Configurations.Provider.EntityDefinitionPath;
			FileInfo entityDefFile = new FileInfo(entityDefinitionPath);
			// Output goes next to the definition file, with the prefix in front of its name. For
			// example, prefix "Custom" with ...\Entities.xml gives ...\CustomEntities.xml.
			// FileMode.Create overwrites an existing file.
			FileStream fileStream = new FileStream(Path.Combine(entityDefFile.DirectoryName,fileNamePrefix+entityDefFile.Name),FileMode.Create);
			XmlTextWriter writer   = new XmlTextWriter(fileStream,System.Text.Encoding.UTF8);
			writer.Formatting      = Formatting.Indented;
			// Only the element is written, with no XML declaration.
			parentElement.WriteTo(writer);
			writer.Flush();
			writer.Close();
		}

		/// <summary>
		/// Used to Generate the Business Collections and Objects in source Format.
		/// </summary>
		internal static void CreateClasses()
		{
			string classesDir = RenlaRa.EntityDefinitionGenerator.Configurations.Provider.ClassesDirectoryPath;
			string classestyleShtPath = RenlaRa.EntityDefinitionGenerator.Configurations.Provider.StyleSheetPath;

			XmlDocument entityDef = UserInterface.GetEntityDefinitionDocument();

			// Extended on a freshly loaded copy, so each run starts from the saved definition.
			Entity.ExtendXml(entityDef.DocumentElement);
			DirectoryInfo dir = null;
			// The classes directory is created when absent.
			if(!Directory.Exists(classesDir))
				dir = Directory.CreateDirectory(classesDir);
			else
				dir = new DirectoryInfo(classesDir);
			BusinessObjectGenerator.GenerateCode(entityDef,classestyleShtPath,RenlaRa.EntityDefinitionGenerator.Configurations.Provider.Namespace,dir);
		}

		/// <summary>
		/// Generates the extra code class from the Entity Definition.
		/// </summary>
		internal static void CreateXtraCodeClass()
		{
			string collprovStyleShtPath		= Configurations.Provider.XtraCodeStyleSheetPath;
			XmlDocument entityDef			= UserInterface.GetEntityDefinitionDocument();
			Entity.ExtendXml(entityDef.DocumentElement);
			
			BusinessObjectGenerator.GenerateXtraCode(entityDef,collprovStyleShtPath,Configurations.Provider.Namespace,Configurations.Provider.XtraCodePath,Configurations.Provider.XtraCodeClassName,Configurations.Provider.XtraCodeNamespace);
		}

		private static DataTable GetDataTableForXmlFile(string filePath)
		{
			DataSet metaData = new DataSet();
			metaData.ReadXml(filePath);
			if(metaData.Tables.Count>0)
				return metaData.Tables[0];
			return null;
		}
	}
}
