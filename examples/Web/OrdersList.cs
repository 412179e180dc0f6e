/*
 * Lists orders through the list-page base class, which takes the grid, pager, message views,
 * search button and a paged collection from this page. The search state lives in the URL: the
 * search button redirects with the note in the query string, and PopulateSearchPanel reads it back
 * into the text box and the filter. Row actions are handed to DeleteOrder with the row's key, and
 * the completion handler sets the message. Each export button picks its format from its command
 * argument.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using RenlaRa.BusinessLayer;
using RenlaRa.Demo.Entities;
using RenlaRa.PresentationLayer;

namespace RenlaRa.Demo.Web
{
    /// <summary>The orders, through ListParentPage: search filter, paging, sorting, row action, export.</summary>
    public class OrdersList : ListParentPage, IListPage
    {
        protected MultiView mvMessage;
        protected MultiView mvResult;
        protected GridView grid;
        protected PagerControl pager;
        protected Button btnSearch;
        protected TextBox txtNote;

        public OrdersList()
        {
            OnSelectedRowAction += DeleteOrder;
            OnSelectedRowsActionComplete += delegate(string actionName) { Information = "The selected orders were deleted."; };
        }

        public BusinessObjectCollection BOCollection
        {
            get
            {
                // Every get returns a new collection, paged five rows at a time.
                OrdersCollection orders = OrdersCollection.NewCollection;
                orders.UsePaging = true;
                orders.PageSize = 5;
                return orders;
            }
        }

        public MultiView MVMessage { get { return mvMessage; } }
        public MultiView MVSearchResult { get { return mvResult; } }
        public GridView Grid { get { return grid; } }
        public IPager Pager { get { return pager; } }
        public IButtonControl SearchButton { get { return btnSearch; } }
        public string EntityName { get { return "orders"; } }
        public string ResourceName { get { return "Orders"; } }
        public string Title { get { return "Orders"; } }

        public void PopulateSearchPanel()
        {
            txtNote.Text = Request.QueryString["f_Note"];
            // A filter pair is added only when the note is not empty.
            if (!string.IsNullOrEmpty(txtNote.Text))
                FilterPair.Add(new Pair("Note", txtNote.Text));
        }

        protected void btnSearch_Click(object sender, EventArgs e)
        {
            // The note is URL-encoded into the address that PopulateSearchPanel reads it back
            // from.
            RedirectTo("OrdersList.aspx?Filter=1&f_Note=" + Server.UrlEncode(txtNote.Text));
        }

        protected void grid_Sorting(object sender, GridViewSortEventArgs e)
        {
            // ListParentPage sorts on the grid's "Sort" row command
        }

        protected void btnExport_Click(object sender, EventArgs e)
        {
            // CommandArgument must name an ExportFormat member, or Enum.Parse throws. Response.End
            // stops the page after the export, so nothing else is written to the response.
            ExportListTo((ExportFormat)Enum.Parse(typeof(ExportFormat), ((Button)sender).CommandArgument));
            Response.End();
        }

        private void DeleteOrder(string actionName, DataKey key)
        {
            OrdersCollection orders = OrdersCollection.NewCollection;
            // The order id from the grid row's key is put on a fresh collection before
            // DeleteRecords.
            orders[Orders.ORDER_ID] = key[Orders.ORDER_ID];
            orders.DeleteRecords(false);
        }
    }
}
