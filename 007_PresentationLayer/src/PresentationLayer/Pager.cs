/*
 * Works out which page numbers a pager shows around the current page, keeping that window inside
 * 1..totalPages.
 */
using System.Web;
using RenlaRa.Common;
using RenlaRa.Logging;
using RenlaRa.Utils;

namespace RenlaRa.PresentationLayer
{
	public class Pager
	{
		public static void GetFirstAndLastDisplayPageNumbers(int currentPageNum, int totalPages, int numOfDisplayPages, out int firstDisplayPageNumber, out int lastDisplayPageNumber)
		{
			// Width 10 gives 4 pages back and 5 forward, while odd widths split evenly. Page 19 of
			// 20 starts as 15..24, and the end clamp shifts it to 11..20. Page 2 starts as -2..7
			// and shifts to 1..10, never past totalPages.
			int numOfDisPagesForward = numOfDisplayPages / 2;
			int numOfDisPagesBackward = numOfDisplayPages / 2 - 1 + numOfDisplayPages % 2;

			lastDisplayPageNumber= currentPageNum + numOfDisPagesForward;
			firstDisplayPageNumber = currentPageNum - numOfDisPagesBackward;

            int displayPagesDelta;

			if (totalPages < lastDisplayPageNumber)
			{
				displayPagesDelta = lastDisplayPageNumber - totalPages;
				firstDisplayPageNumber -= displayPagesDelta;
				lastDisplayPageNumber = totalPages;
			}

			if (firstDisplayPageNumber < 1)
			{
                displayPagesDelta = 1 - firstDisplayPageNumber;
				lastDisplayPageNumber = (displayPagesDelta + lastDisplayPageNumber) > totalPages ? totalPages : (displayPagesDelta + lastDisplayPageNumber);
				firstDisplayPageNumber = 1;
			}
			
			return;
		}
	}
}
