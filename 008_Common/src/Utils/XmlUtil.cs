using System.Xml;
using System.IO;

namespace RenlaRa.Utils
{
	/// <summary>
	/// Summary description for XmlUtil.
	/// </summary>
	public class XmlUtil
	{
		public XmlUtil()
		{
		}

		/// <summary>
		/// The prefix must be the one used in xPath; it is bound to xmlNamespace only for this one
		/// query.
		/// </summary>
		public static XmlNodeList GetNodes( XmlElement xmlElement, string xPath, string xmlNamespace, string prefix )
		{
			XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmlElement.OwnerDocument.NameTable);
			nsmgr.AddNamespace( prefix , xmlNamespace );
			return xmlElement.SelectNodes( xPath, nsmgr );
		}

		/// <summary>
		/// Saves/Writes the Xml with formatting as UTF8 format
		/// </summary>
		/// <param name="parentElement"></param>
		/// <param name="path"></param>
		public static void WriteXml( XmlElement parentElement, string path )
		{
			// FileMode.Create truncates an existing file at path rather than appending to it.
			FileStream fs			= new FileStream( path, FileMode.Create );
			XmlTextWriter writer	= new XmlTextWriter( fs, System.Text.Encoding.UTF8 );

			writer.Formatting		= Formatting.Indented;
			parentElement.WriteTo( writer );
			writer.Flush();
			writer.Close();
		}
	}
}
