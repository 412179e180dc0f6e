/*
 * Declares a pager contract with record and page totals, page size, current page, a displayed page
 * count, a page sizes string and a PageLinkClick event.
 */
namespace RenlaRa.PresentationLayer
{
    public delegate void PageLinkClickDelegate(PageLinkClickEventArgs e);

    public interface IPager
    {
        event PageLinkClickDelegate PageLinkClick;

        int TotalPages { get; }
        long TotalRecords { get; set; }
        int PageSize { get; set; }
        int CurrentPageNumber { get; set; }
        int NumberOfDisplayPages { get; set; }
        string PageSizesList { get; set; }
    }
}
