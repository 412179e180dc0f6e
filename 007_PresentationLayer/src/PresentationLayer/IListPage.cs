/*
 * Adds a grid, pager, search button, title and result MultiView to the page contract, with a
 * method that populates the search panel.
 */
using RenlaRa.BusinessLayer;
using System.Web.UI.WebControls;

namespace RenlaRa.PresentationLayer
{
    public interface IListPage : IPage
    {
        void PopulateSearchPanel();

        GridView Grid { get; }
        IPager Pager { get; }
        IButtonControl SearchButton { get; }

        string Title { get; }

        MultiView MVSearchResult { get; }
    }
}
