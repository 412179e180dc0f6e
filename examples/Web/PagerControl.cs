/*
 * Shows page links, totals and a page-size list for a paged list, and keeps its numbers in
 * ViewState so they survive postbacks. Clicking a page link or changing the page size updates
 * CurrentPageNumber and PageSize and raises PageLinkClick with both. Before rendering, it asks
 * Pager.GetFirstAndLastDisplayPageNumbers for the range of page numbers to bind to the repeater,
 * and fills the page-size list from PageSizesList.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using RenlaRa.PresentationLayer;

namespace RenlaRa.Demo.Web
{
    /// <summary>The example's IPager: page links around the current page, from Pager.GetFirstAndLastDisplayPageNumbers.</summary>
    public class PagerControl : UserControl, IPager
    {
        protected Repeater pages;
        protected Label lblTotalPages;
        protected Label lblTotalRecords;
        protected DropDownList cmbPageSize;

        public event PageLinkClickDelegate PageLinkClick;

        /// <summary>
        /// Returns the int stored in ViewState under key, or otherwise when nothing is stored.
        /// </summary>
        private int Number(string key, int otherwise)
        {
            return ViewState[key] == null ? otherwise : (int)ViewState[key];
        }

        public long TotalRecords
        {
            // The value is stored and read back as a long, and nothing stored means zero.
            get { return ViewState["TotalRecords"] == null ? 0 : (long)ViewState["TotalRecords"]; }
            set { ViewState["TotalRecords"] = value; }
        }

        public int PageSize
        {
            get { return Number("PageSize", 10); }
            set { ViewState["PageSize"] = value; }
        }

        public int CurrentPageNumber
        {
            get { return Number("CurrentPageNumber", 1); }
            set { ViewState["CurrentPageNumber"] = value; }
        }

        public int NumberOfDisplayPages
        {
            get { return Number("NumberOfDisplayPages", 10); }
            set { ViewState["NumberOfDisplayPages"] = value; }
        }

        public string PageSizesList
        {
            get { return ViewState["PageSizesList"] as string; }
            set { ViewState["PageSizesList"] = value; }
        }

        public int TotalPages
        {
            // Rounds up and never goes below one. For example, 23 records at 10 a page give (23 +
            // 9) / 10 = 3 pages, while 0 records give 0, which is raised to 1.
            get { return Math.Max(1, (int)((TotalRecords + PageSize - 1) / PageSize)); }
        }

        protected void pages_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            // Each page link carries its page number as a string command argument.
            CurrentPageNumber = int.Parse((string)e.CommandArgument);
            OnPageLinkClick();
        }

        protected void cmbPageSize_SelectedIndexChanged(object sender, EventArgs e)
        {
            PageSize = int.Parse(cmbPageSize.SelectedValue);
            // A new page size always restarts at the first page.
            CurrentPageNumber = 1;
            OnPageLinkClick();
        }

        private void OnPageLinkClick()
        {
            // Nothing is raised when no handler is attached.
            if (PageLinkClick != null)
                PageLinkClick(new PageLinkClickEventArgs(CurrentPageNumber, PageSize));
        }

        protected override void OnPreRender(EventArgs e)
        {
            int first, last;
            // The range comes from the current page, the total pages and how many links to show.
            // Every number from first to last inclusive becomes a link.
            Pager.GetFirstAndLastDisplayPageNumbers(CurrentPageNumber, TotalPages, NumberOfDisplayPages, out first, out last);
            List<int> numbers = new List<int>();
            for (int number = first; number <= last; number++)
                numbers.Add(number);
            pages.DataSource = numbers;
            pages.DataBind();

            lblTotalPages.Text = TotalPages.ToString();
            lblTotalRecords.Text = TotalRecords.ToString();
            // The list is filled from the comma-separated PageSizesList only while it is empty, so
            // sizes are not added again while the list still holds them.
            if (cmbPageSize.Items.Count == 0 && PageSizesList != null)
                foreach (string size in PageSizesList.Split(','))
                    cmbPageSize.Items.Add(size.Trim());
            // The current size is selected only if it is one of the listed values.
            if (cmbPageSize.Items.FindByValue(PageSize.ToString()) != null)
                cmbPageSize.SelectedValue = PageSize.ToString();
            base.OnPreRender(e);
        }
    }
}
