/*
 * Sets the members every page interface shares: a business object collection, a message MultiView,
 * and entity and resource names.
 */
using System.Web.UI;
using RenlaRa.BusinessLayer;
using System.Web.UI.WebControls;

namespace RenlaRa.PresentationLayer
{
    public interface IPage
    {
        BusinessObjectCollection BOCollection { get; }
        MultiView MVMessage { get; }
        string EntityName { get; }
        string ResourceName { get; }
    }
}
