/*
 * Reads presentation settings from application configuration with fallbacks, and serves navigation
 * from an XML site map. Initialize loads the document and reads the provider flags and the root
 * node name once. Each later lookup queries the document again with XPath and turns the match into
 * a SiteMapNode through CreateSiteMapNode. That routine climbs past non-menu elements, hides nodes
 * the session user may not see and fills titles from a resource class. A struct carries the page
 * number and size of a clicked pager link.
 */
using System;
using System.Configuration;
using System.Collections.Specialized;
using System.Web;
using System.Xml;
using System.Web.UI;
using RenlaRa.Common;
using RenlaRa.Logging;
using RenlaRa.Utils;

namespace RenlaRa.PresentationLayer
{
	/// <summary>
	/// Each property rereads its setting on every access. A missing or empty value falls back to a
	/// default, or to null for the style sheet.
	/// </summary>
	public class Provider 
	{
		public static string ExportTemplateFilePath
		{
			get
			{
				string val = ConfigurationManager.AppSettings[Keys.EXPORT_TEMPLATE_FILE_PATH];

				if (val == null || val == String.Empty)
				{
					val = "ExportTemplate.htm";
				}

				return AppDomain.CurrentDomain.BaseDirectory + val;
			}
		}

		public static string ExportStyleSheetPath
		{
			get
			{
				string val = ConfigurationManager.AppSettings[Keys.EXPORT_STYLE_SHEET_PATH];

				if (val == null || val == String.Empty)
				{
					return null;
				}

				return AppDomain.CurrentDomain.BaseDirectory + val;
			}
		}

		public static int NumberOfDisplayPages
		{
			get
			{
				string val = ConfigurationManager.AppSettings[Keys.NUMBER_OF_DISPLAY_PAGES];

				int num = 0;

				// A missing, empty or non-numeric value gives 15. A parsable value such as 0 or a
				// negative number is returned unchanged.
				if (val == null || val == String.Empty || !Int32.TryParse(val, out num))
				{
					num = 15;
				}

				return num;
			}
		}

		public static string PageSizesList
		{
			get
			{
				string val = ConfigurationManager.AppSettings[Keys.PAGE_SIZES_LIST];

                if (val == null || val == String.Empty)
                {
                    val = "10,20,30";
                }

                return val;
			}
		}
	}

	public class AWSiteMapProvider : SiteMapProvider
	{
        
		public AWSiteMapProvider() 
		{
		}

		private XmlDocument doc;
		private SiteMapNode rootNode = null;
		private string resourceClass = String.Empty;
		/// <summary>
		/// When true, the per-user module check in CreateSiteMapNode is skipped for every node.
		/// </summary>
		private bool isFiltrationIgnored = false;
		private bool ignoreIsMenuItemFlag = false;
		/// <summary>
		/// Name of the first element under the document element; the node with this name is exempt
		/// from the authorization check.
		/// </summary>
		private string rootNodeKey = String.Empty;

		/// <summary>
		/// A missing attribute, or a null node, yields an empty string. The exception is name:
		/// every node must carry it, and its absence throws.
		/// </summary>
		private static string GetAttributeValue(XmlNode node, string attribute) 
		{
			if (node != null && node.Attributes[attribute] != null) 
			{
				return node.Attributes[attribute].Value;
			}
			else 
			{
				if (attribute == "name")
				{
					throw new Exception("node name should be defined");
				}

				return String.Empty;
			}
		}

		/// <summary>
		/// XPath 1.0 string literals have no escape character, so a value is wrapped in whichever
		/// quote it lacks. A value holding both quotes, such as a'b"c, becomes
		/// concat('a',"'",'b"c'), which keeps keys and URLs from breaking out of the queries below.
		/// </summary>
		private static string ToXPathLiteral(string value)
		{
			if (value == null)
			{
				return "''";
			}

			if (value.IndexOf('\'') < 0)
			{
				return "'" + value + "'";
			}

			if (value.IndexOf('"') < 0)
			{
				return "\"" + value + "\"";
			}

			return "concat('" + value.Replace("'", "',\"'\",'") + "')";
		}

		private SiteMapNode CreateSiteMapNode(XmlNode xmlNode) 
		{	
			// Only the literal value false marks a non-menu item. Such an element is represented
			// by its nearest menu-item ancestor through recursion on ParentNode, unless
			// ignoreIsMenuItemFlag is set.
			bool isMenuItem = (GetAttributeValue(xmlNode, "isMenuItem") == "false" ? false : true) || ignoreIsMenuItemFlag;

			if (!isMenuItem)
			{
				return CreateSiteMapNode(xmlNode.ParentNode);
			}

			string name = GetAttributeValue(xmlNode, "name");			
			string url = GetAttributeValue(xmlNode, "url");

			// Authorization is waived only when ignoreAuthorization is true and either
			// ignoreAuthentication is also true or a user is logged in.
			bool ignoreAuthorization = (GetAttributeValue(xmlNode, "ignoreAuthorization") == "true" && 
					(GetAttributeValue(xmlNode, "ignoreAuthentication") == "true" || 
					(SessionRepository.Instance.UserProfile != null && 
					SessionRepository.Instance.UserProfile.User != null)));

			// The module check is skipped for waived nodes, when filtration is ignored, for the
			// root node and for nodes without a URL. Otherwise, a missing user or a module the
			// user lacks makes this return null.
			if (!(ignoreAuthorization || isFiltrationIgnored || rootNodeKey == name || String.IsNullOrEmpty(url)))
			{
				if (SessionRepository.Instance.UserProfile == null || SessionRepository.Instance.UserProfile.User == null ||
						!SessionRepository.Instance.UserProfile.User.IsUserAuthorizedForModule(name))
				{
					return null;
				}
			}

			SiteMapNode node = new SiteMapNode(this, name, url);
			// Only the title falls back to the raw name when its resource text is null or empty;
			// the description does not.
			node.Title = ResourceProvider.GetResourceString(resourceClass, "Title_" + name);
			node.Description = ResourceProvider.GetResourceString(resourceClass, "Description_" + name);

			if (String.IsNullOrEmpty(node.Title))
			{
				node.Title = name;
			}
			
			return node;
		}

		public override SiteMapNode RootNode 
		{
			get 
			{
				// made again on each use: Mono's SiteMapNode keeps the child nodes it read first, which depend on the user
				XmlNode parentNode = doc.DocumentElement.FirstChild;

				while (!(parentNode is XmlElement) && parentNode != null)
				{
					parentNode = parentNode.NextSibling;
				}

				rootNode = CreateSiteMapNode(parentNode);
				
				return rootNode;
			}
		}

		/// <summary>
		/// With duplicate names, only the first match in document order is used, and the result is
		/// null when the user lacks access.
		/// </summary>
		public override SiteMapNode FindSiteMapNodeFromKey(string key) 
		{
			SiteMapNode result = null;
			XmlNodeList nodes = XmlUtil.GetNodes(doc.DocumentElement, 
				String.Format("//x:siteMapNode[@name = {0}]", ToXPathLiteral(key)), "", "x");

			if (nodes.Count > 0)
			{
				result = CreateSiteMapNode(nodes[0]);
			}

			return result;
		} 

		public override SiteMapNode FindSiteMapNode(string rawUrl)
		{
			SiteMapNode result = null;
			
            if (String.IsNullOrEmpty(rawUrl))
            {
                return null;
            }

			string url = rawUrl;
			// Drops the first path segment, so /app/Pages/List.aspx?a=1&b=2 becomes
			// ~/Pages/List.aspx?a=1&b=2. A URL with no second slash is searched as given.
			int nextEnd = rawUrl.IndexOf('/', 1);

			if (nextEnd >= 1)
			{
				url = "~" + rawUrl.Substring(nextEnd);
			}

            int allUrlParametersStart = url.Length;

            // Strips parameters from the end at each &, so the example above is also tried as
            // ~/Pages/List.aspx?a=1. The loop stops once no & remains, so the part after ? is
            // never removed entirely.
            while (true)
            {
	            XmlNodeList nodes = XmlUtil.GetNodes(doc.DocumentElement, 
		            String.Format("//x:siteMapNode[@url = {0}]", ToXPathLiteral(url)), "", "x");

	            if (nodes.Count > 0)
	            {
		            // The first match ends the search even when the user may not see it and the
		            // result is null.
		            result = CreateSiteMapNode(nodes[0]);
		            break;
	            }
	            else
	            {
                    allUrlParametersStart = url.LastIndexOf('&');

                    if (allUrlParametersStart < 0)
                    {
                        break;
                    }

                    url = url.Substring(0, allUrlParametersStart);
	            }
            }

			return result;
		}

		/// <summary>
		/// Non-menu children are left out here rather than replaced by their parent, and children
		/// the user cannot see are dropped.
		/// </summary>
		public override SiteMapNodeCollection GetChildNodes(SiteMapNode node)
		{
			SiteMapNodeCollection result = new SiteMapNodeCollection();

			XmlNodeList nodes = XmlUtil.GetNodes(doc.DocumentElement,
				String.Format("//x:siteMapNode[@name = {0}]", ToXPathLiteral(node.Key)), "", "x");

			if (nodes.Count > 0)
			{
				foreach (XmlElement element in nodes[0].SelectNodes("*"))
				{
					bool isMenuItem = (GetAttributeValue(element, "isMenuItem") == "false" ? false : true) || ignoreIsMenuItemFlag;

					if (!isMenuItem)
					{
						continue;
					}

					SiteMapNode subNode = CreateSiteMapNode(element);
					
					if (subNode != null) 
					{
						result.Add(subNode);
					}
				}
			}

			return result;
		}

		public override SiteMapNode GetParentNode(SiteMapNode node)
		{
            SiteMapNode result = null;
			XmlNodeList nodes = XmlUtil.GetNodes(doc.DocumentElement,
				String.Format("//x:siteMapNode[@name = {0}]", ToXPathLiteral(node.Key)), "", "x");

			if (nodes.Count > 0)
			{
				// Elements directly under the document element have no parent node. Any other
				// parent goes through CreateSiteMapNode, so it may resolve to a higher ancestor or
				// to null.
				if (nodes[0].ParentNode != null && nodes[0].ParentNode != doc.DocumentElement)
				{
					result = CreateSiteMapNode(nodes[0].ParentNode);
				}
			}

			return result;
		}

		protected override SiteMapNode GetRootNodeCore()
		{
			return RootNode;
		}

		/// <summary>
		/// Must run before any lookup, since every other member reads doc. siteMapFile is resolved
		/// against the application base directory, and both flags accept true in any letter case.
		/// The document element must carry resourceClass, and its first element must carry name.
		/// </summary>
		public override void Initialize(string name, System.Collections.Specialized.NameValueCollection attributes) 
		{
			doc = new XmlDocument();
			doc.Load(AppDomain.CurrentDomain.BaseDirectory + attributes["siteMapFile"]);
			isFiltrationIgnored = (attributes["filtrationIgnoredFlag"] != null && attributes["filtrationIgnoredFlag"].Equals("true", StringComparison.CurrentCultureIgnoreCase));
			ignoreIsMenuItemFlag = (attributes["ignoreIsMenuItemFlag"] != null && attributes["ignoreIsMenuItemFlag"].Equals("true", StringComparison.CurrentCultureIgnoreCase));
			resourceClass = doc.DocumentElement.Attributes["resourceClass"].Value;

			XmlNode parentNode = doc.DocumentElement.FirstChild;

			while (!(parentNode is XmlElement) && parentNode != null)
			{
				parentNode = parentNode.NextSibling;
			}

			rootNodeKey = GetAttributeValue(parentNode, "name");

			base.Initialize(name, attributes);
		}
	}

	/// <summary>
	/// Immutable pair of page number and page size for a pager link click.
	/// </summary>
	public struct PageLinkClickEventArgs 
	{
		int pageNumber;
		int pageSize;

		public PageLinkClickEventArgs(int pageNumber, int pageSize) 
		{
			this.pageNumber = pageNumber;
			this.pageSize = pageSize;
		}

		public int PageNumber 
		{
			get { return pageNumber; }
		}

		public int PageSize 
		{
			get { return pageSize; }
		}
	}
}
