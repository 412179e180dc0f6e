/*
 * Reads strings from ASP.NET global resources by class key and resource key, with shortcuts for
 * the GeneralResource and ExpressionResource classes.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;
using RenlaRa.Logging;
using RenlaRa.Common.UI;
using RenlaRa.BusinessLayer;

namespace RenlaRa.PresentationLayer
{
    public class ResourceProvider
    {
        /// <summary>
        /// Returns an empty string when the resource is missing or the lookup throws, so callers
        /// never receive null or an exception; non-string values come back through ToString.
        /// </summary>
        public static string GetResourceString(string classKey, string resourceKey)
        {
            string resource = string.Empty;

            try
            {
                object obj = HttpContext.GetGlobalResourceObject(classKey, resourceKey);

                if (obj != null)
                {
                    resource = obj.ToString();
                }
            }
            catch
            {
            }

            return resource;
        }

        public static string GetGeneralResourceString(string resourceKey)
        {
            return GetResourceString("GeneralResource", resourceKey);
        }

        public static string GetExpression(string resourceKey)
        {
            return GetResourceString("ExpressionResource", resourceKey);
        }
    }
}
