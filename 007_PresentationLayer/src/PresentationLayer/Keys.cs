/*
 * Internal string constants used as key names, which keeps each key's text in one place.
 */
using System.Web;
using System.Xml.Xsl;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;
using RenlaRa.BusinessLayer;

namespace RenlaRa.PresentationLayer
{
    internal class Keys
    {
        internal const string EXPORT_TEMPLATE_FILE_PATH = "ExportTemplateFilePath";
        internal const string EXPORT_STYLE_SHEET_PATH = "ExportStyleSheetPath";
        internal const string NUMBER_OF_DISPLAY_PAGES = "NumberOfDisplayPages";
        internal const string PAGE_SIZES_LIST = "PageSizesList";
    }
}
