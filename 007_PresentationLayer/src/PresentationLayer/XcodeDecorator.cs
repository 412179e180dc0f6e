/*
 * Builds themed chrome around ASP.NET Table controls by inserting rows, cells and images whose
 * look comes from skin IDs. A facade hands frames, windows and buttons to one shared sub-decorator
 * each. Frames gain a title bar row. Windows first get splitters and a border grid, then an
 * optional title bar. Buttons have their rows replaced by a left image, a caption and a right
 * image. A leading FrameHeader or WindowHeader row is lifted out of the table and nested inside
 * the title bar as a toolbar.
 */
using System;
using System.Collections;
using System.Web.UI.WebControls;
using RenlaRa.Common.UI;

namespace RenlaRa.PresentationLayer
{
    public interface IASCXButton
    {
        string OnClientClick { get; set; }
        System.Web.UI.AttributeCollection Attributes { get; }
        bool Visible { get; set; }
    }

    public class XcodeDecorator : IDecorator
    {
        /// <summary>
        /// Held in static fields, so one instance of each sub-decorator serves every
        /// XcodeDecorator.
        /// </summary>
        static IFrameSubDecorator frameSubDecorator = new XcodeFrameSubDecorator();
        static IFrameWindowSubDecorator frameWindowSubDecorator = new XcodeFrameWindowSubDecorator();
        static IButtonSubDecorator buttonSubDecorator = new XcodeButtonSubDecorator();

        #region IDecorator Members

        public void DecorateFrame(object tbl, string title, string imageURL)
        {
            frameSubDecorator.Decorate(tbl, title, imageURL);
        }

        public void DecorateFrameWindow(object obj, string title, string imageURL)
        {
            frameWindowSubDecorator.Decorate(obj, title, imageURL);
        }

        public void DecorateButton(object obj, string caption, string imageURL)
        {
            buttonSubDecorator.Decorate(obj, caption, imageURL);
        }

        #endregion
    }

    public class XcodeFrameSubDecorator : IFrameSubDecorator
    {
        #region IFrameSubDecorator Members

        public void Decorate(object obj, string title, string imageURL)
        {
            Table tbl = obj as Table;

            if (tbl == null)
            {
                throw new Exception("Decorated object should be a Table control");
            }

            tbl.CssClass = "XcodeFrameTable";
            tbl.CellPadding = tbl.CellSpacing = 0;
            tbl.BorderWidth = Unit.Pixel(0);

            TableCell toolBarHolderCell = null;

            // The leading FrameHeader row is moved, not copied, into a nested table that becomes
            // the toolbar cell of the bar. It then no longer counts as a row of tbl, so the column
            // count below measures content.
            if (tbl.Rows.Count > 0 && tbl.Rows[0] is FrameHeader)
            {
                Table toolBarTable = new Table();
                toolBarTable.SkinID = "XcodeBarInternalTable";
                TableRow toolBar = tbl.Rows[0];
                tbl.Rows.Remove(toolBar);
                toolBarTable.Rows.Add(toolBar);

                toolBarHolderCell = new TableCell();
                toolBarHolderCell.Controls.Add(toolBarTable);
                toolBarHolderCell.SkinID = "XcodeBarInternalTableContainerCell";
            }

            Table barTable = new Table();
            barTable.SkinID = "XcodeBarTable";
            
            TableRow barHeader = new TableRow();
            barTable.Rows.Add(barHeader);

            TableCell barLeftCurve = new TableCell();
            TableCell barTitlecell = new TableCell();
            // Without a toolbar, an empty cell still fills that slot. The bar always has left
            // curve, title, toolbar and right curve cells, plus an icon cell when an image URL is
            // given.
            TableCell barInternalTableContainer = toolBarHolderCell != null ? toolBarHolderCell : new TableCell();
            TableCell barRightCurve = new TableCell();

            barLeftCurve.SkinID = "XcodeBarLeftCurve";

            Image leftImage = new Image();
            leftImage.SkinID = "XcodeLeftImage";
            barLeftCurve.Controls.Add(leftImage);

            barHeader.Cells.Add(barLeftCurve);
            
            if (!String.IsNullOrEmpty(imageURL))
            {
                Image icon = new Image();
                icon.ImageUrl = imageURL;

                TableCell iconCell = new TableCell();

                iconCell.Controls.Add(icon);

                barHeader.Cells.Add(iconCell);

                iconCell.SkinID = "XcodeBarIconCell";
            }

            barTitlecell.SkinID = "XcodeBarTitleCell";

            Label titleLabel = new Label();
            titleLabel.Text = title;
            titleLabel.SkinID = "XcodeTitle";
            barTitlecell.Controls.Add(titleLabel);

            barHeader.Cells.Add(barTitlecell);
            barHeader.Cells.Add(barInternalTableContainer);
       
            barRightCurve.SkinID = "XcodeBarRightCurve";

            Image rightImage = new Image();
            rightImage.SkinID = "XcodeRightImage";
            barRightCurve.Controls.Add(rightImage);

            barHeader.Cells.Add(barRightCurve);

            // Adds up the column spans of the first remaining row, counting an unset span of 0 as
            // 1: cells with spans 0, 2 and 0 give 4. With no rows left the count stays 0, which
            // leaves the span of the header cell unset.
            int firstRowVisibleCellsCount = 0;
            
            if (tbl.Rows.Count > 0)
            {
                foreach (TableCell cell in tbl.Rows[0].Cells)
                {
                    firstRowVisibleCellsCount += cell.ColumnSpan == 0 ? 1 : cell.ColumnSpan;
                }
            }

            TableRow header = new TableRow();
            header.Cells.Add(new TableCell());
            header.Cells[0].ColumnSpan = firstRowVisibleCellsCount;
            header.Cells[0].Controls.Add(barTable);

            // Index 0 puts the title bar above all content rows.
            tbl.Rows.AddAt(0, header);
        }

        #endregion
    }

    public class XcodeFrameWindowSubDecorator : IFrameWindowSubDecorator
    {
        #region IFrameWindowSubDecorator Members

        public void Decorate(object obj, string title, string imageURL)
        {
            Table tbl = obj as Table;

            if (tbl == null)
            {
                throw new Exception("Decorated object should be a Table control");
            }

            tbl.CssClass = "XcodeWindowTable";
            tbl.CellPadding = tbl.CellSpacing = 0;
            tbl.BorderWidth = Unit.Pixel(0);

            TableCell toolBarHolderCell = null;

            if (tbl.Rows.Count > 0 && tbl.Rows[0] is WindowHeader)
            {
                Table toolBarTable = new Table();
                toolBarTable.SkinID = "XcodeWindowBarInternalTable";
                TableRow toolBar = tbl.Rows[0];
                tbl.Rows.Remove(toolBar);
                toolBarTable.Rows.Add(toolBar);

                toolBarHolderCell = new TableCell();
                toolBarHolderCell.Controls.Add(toolBarTable);
                toolBarHolderCell.SkinID = "XcodeWindowBarInternalTableContainerCell";
            }

            // Splitters and borders go in before the header row, so the header is never divided by
            // them.
            AddSplitters(tbl);

            // A window with neither toolbar nor title gets no header row at all.
            if (toolBarHolderCell != null || !String.IsNullOrEmpty(title))
            {
                AddHeaderRow(tbl, title, imageURL, toolBarHolderCell);
            }
        }

        private void AddHeaderRow(Table tbl, string title, string imageURL, TableCell barInternalTableContainer)
        {
            Table barTable = new Table();
            barTable.SkinID = "XcodeWindowBarTable";

            TableRow barHeader = new TableRow();
            barTable.Rows.Add(barHeader);

            TableCell barLeftCurve = new TableCell();
            TableCell barTitlecell = new TableCell();
            TableCell barToolBarCell = barInternalTableContainer != null ? barInternalTableContainer : new TableCell();
            TableCell barRightCurve = new TableCell();

            barLeftCurve.SkinID = "XcodeWindowBarLeftCurve";

            Image leftImage = new Image();
            leftImage.SkinID = "XcodeWindowLeftImage";
            barLeftCurve.Controls.Add(leftImage);

            barHeader.Cells.Add(barLeftCurve);

            if (!String.IsNullOrEmpty(imageURL))
            {
                Image icon = new Image();
                icon.ImageUrl = imageURL;

                TableCell iconCell = new TableCell();

                iconCell.Controls.Add(icon);

                barHeader.Cells.Add(iconCell);

                iconCell.SkinID = "XcodeWindowBarIconCell";
            }

            barTitlecell.SkinID = "XcodeWindowBarTitleCell";

            Label titleLabel = new Label();
            // An empty title reaches here only when a toolbar exists, and the literal &nbsp text
            // gives the title cell content.
            titleLabel.Text = String.IsNullOrEmpty(title) ? "&nbsp" : title;
            titleLabel.SkinID = "XcodeWindowTitle";
            barTitlecell.Controls.Add(titleLabel);

            barHeader.Cells.Add(barTitlecell);
            barHeader.Cells.Add(barToolBarCell);

            barRightCurve.SkinID = "XcodeWindowBarRightCurve";

            Image rightImage = new Image();
            rightImage.SkinID = "XcodeWindowRightImage";
            barRightCurve.Controls.Add(rightImage);

            barHeader.Cells.Add(barRightCurve);

            // When AddSplitters has drawn borders, row 0 is the top border row, whose single cell
            // spans the full grid, so the header takes that width.
            int firstRowVisibleCellsCount = 0;

            if (tbl.Rows.Count > 0)
            {
                foreach (TableCell cell in tbl.Rows[0].Cells)
                {
                    firstRowVisibleCellsCount += cell.ColumnSpan == 0 ? 1 : cell.ColumnSpan;
                }
            }

            TableRow header = new TableRow();
            header.Cells.Add(new TableCell());
            header.Cells[0].ColumnSpan = firstRowVisibleCellsCount;
            header.Cells[0].Controls.Add(barTable);

            tbl.Rows.AddAt(0, header);
        }

        private void AddSplitters(Table tbl)
        {
            // Hidden rows are taken out so that splitters and borders surround only visible rows.
            ArrayList visibleRows = new ArrayList();
            ArrayList invisibleRows = new ArrayList();

            foreach (TableRow row in tbl.Rows)
            {
                if (row.Visible)
                {
                    visibleRows.Add(row);
                }
                else
                {
                    invisibleRows.Add(row);
                }
            }

            foreach (TableRow row in invisibleRows)
            {
                tbl.Rows.Remove(row);
            }

            // Content width from the first visible row, with an unset span counting as 1.
            int rowVisibleCellsCount = 0;

            if (tbl.Rows.Count > 0)
            {
                foreach (TableCell cell in tbl.Rows[0].Cells)
                {
                    rowVisibleCellsCount += cell.ColumnSpan == 0 ? 1 : cell.ColumnSpan;
                }
            }

            // Adds the ColumnSpan of the first cell of each row, an unset span counting as 1. With
            // no spans set, this equals the number of visible rows that have cells.
            int rowVisibleCellsRowSpan = 0;

            if (tbl.Rows.Count > 0)
            {
                foreach (TableRow row in tbl.Rows)
                {
                    if (row.Cells.Count > 0)
                    {
                        rowVisibleCellsRowSpan += row.Cells[0].ColumnSpan == 0 ? 1 : row.Cells[0].ColumnSpan;
                    }
                }
            }

            // Grows both sizes for the splitters added below: one splitter row between each pair
            // of visible rows, and one splitter cell between each pair of first-row cells. Three
            // visible rows of two plain cells give a width of 2+1=3 and a height of 3+2=5.
            rowVisibleCellsRowSpan += visibleRows.Count == 0 ? 0 : visibleRows.Count - 1;
            rowVisibleCellsCount += visibleRows.Count == 0 ? 0 : ((TableRow)visibleRows[0]).Cells.Count == 0 ? 0 : ((TableRow)visibleRows[0]).Cells.Count - 1;

            // Each splitter row goes right after its row, found by current index, because earlier
            // insertions shift positions. The last visible row gets none.
            for (int i = 0; i < visibleRows.Count - 1; i++)
            {
                TableRow row = visibleRows[i] as TableRow;

                TableRow splitterRow = new TableRow();
                splitterRow.SkinID = "XcodeSplitterRow";

                Image hsplitterImage = new Image();
                hsplitterImage.SkinID = "XcodeHSplitterImage";

                splitterRow.Cells.Add(new TableCell());
                splitterRow.Cells[0].Controls.Add(hsplitterImage);
                splitterRow.Cells[0].ColumnSpan = rowVisibleCellsCount;

                tbl.Rows.AddAt(tbl.Rows.GetRowIndex(row) + 1, splitterRow);
            }

            if (visibleRows.Count > 0)
            {
                ArrayList cells = new ArrayList();

                foreach (TableCell cell in tbl.Rows[0].Cells)
                {
                    cells.Add(cell);
                }

                // Only the first row gets splitter cells, and their RowSpan carries them down
                // through all content and splitter rows. Even positions get an image splitter and
                // odd ones an empty separator, so with three cells an image cell follows the first
                // and a plain cell follows the second.
                for (int i = 0; i < cells.Count - 1; i++)
                {
                    TableCell cell = cells[i] as TableCell;

                    TableCell splitter = new TableCell();
                    splitter.SkinID = "XcodeCellSplitterCell";

                    TableCell separator = new TableCell();
                    separator.SkinID = "XcodeCellSeperatorCell";

                    Image vsplitterImage = new Image();
                    vsplitterImage.SkinID = "XcodeVSplitterImage";

                    splitter.Controls.Add(vsplitterImage);

                    if (i % 2 != 0)
                    {
                        splitter = separator;
                    }

                    splitter.RowSpan = rowVisibleCellsRowSpan;

                    tbl.Rows[0].Cells.AddAt(tbl.Rows[0].Cells.GetCellIndex(cell) + 1, splitter);
                }

                // Once the top space row is at index 0, Rows[0] refers to it. The left and right
                // space and border cells therefore land in this row and span downward from it.
                TableRow topSpaceRow = new TableRow();
                topSpaceRow.SkinID = "XcodeWindowTopSpaceRow";
                tbl.Rows.AddAt(0, topSpaceRow);

                TableCell topSpace = new TableCell();
                topSpace.SkinID = "XcodeWindowTopSpaceCell";
                topSpace.ColumnSpan = rowVisibleCellsCount;
                topSpaceRow.Cells.Add(topSpace);

                TableCell leftBorderSpace = new TableCell();
                leftBorderSpace.SkinID = "XcodeWindowLeftBorderSpaceCell";
                // Space cells cover the top space row plus the content height (+1). Border cells
                // also cover the bottom border row (+1+1).
                leftBorderSpace.RowSpan = rowVisibleCellsRowSpan + 1;
                tbl.Rows[0].Cells.AddAt(0, leftBorderSpace);

                TableCell leftBorder = new TableCell();
                leftBorder.SkinID = "XcodeWindowLeftBorderCell";
                leftBorder.RowSpan = rowVisibleCellsRowSpan + 1 + 1;
                tbl.Rows[0].Cells.AddAt(0, leftBorder);

                Image leftBorderImage = new Image();
                leftBorderImage.SkinID = "XcodeWindowLeftBorderImage";
                leftBorder.Controls.Add(leftBorderImage);

                TableCell rightBorderSpace = new TableCell();
                rightBorderSpace.SkinID = "XcodeWindowRightBorderSpaceCell";
                rightBorderSpace.RowSpan = rowVisibleCellsRowSpan + 1;
                tbl.Rows[0].Cells.Add(rightBorderSpace);

                TableCell rightBorder = new TableCell();
                rightBorder.SkinID = "XcodeWindowRightBorderCell";
                rightBorder.RowSpan = rowVisibleCellsRowSpan + 1 + 1;
                tbl.Rows[0].Cells.Add(rightBorder);

                Image rightBorderImage = new Image();
                rightBorderImage.SkinID = "XcodeWindowRightBorderImage";
                rightBorder.Controls.Add(rightBorderImage);

                TableRow bottomBorderRow = new TableRow();
                bottomBorderRow.SkinID = "XcodeWindowBottomBorderRow";
                tbl.Rows.Add(bottomBorderRow);

                TableCell bottomBorder = new TableCell();
                bottomBorder.SkinID = "XcodeWindowBottomBorderCell";
                // The bottom border lies between the two border columns, so it spans the content
                // plus both space columns. The top border, added last at index 0, spans all of
                // these plus both border columns (+2+2).
                bottomBorder.ColumnSpan = rowVisibleCellsCount + 2;
                bottomBorderRow.Cells.Add(bottomBorder);

                Image bottomBorderImage = new Image();
                bottomBorderImage.SkinID = "XcodeWindowBottomBorderImage";
                bottomBorder.Controls.Add(bottomBorderImage);

                TableRow topBorderRow = new TableRow();
                topBorderRow.SkinID = "XcodeWindowTopBorderRow";
                tbl.Rows.AddAt(0, topBorderRow);

                TableCell topBorder = new TableCell();
                topBorder.SkinID = "XcodeWindowTopBorderCell";
                topBorder.ColumnSpan = rowVisibleCellsCount + 2 + 2;
                topBorderRow.Cells.Add(topBorder);

                Image topBorderImage = new Image();
                topBorderImage.SkinID = "XcodeWindowTopBorderImage";
                topBorder.Controls.Add(topBorderImage);
            }

            // Hidden rows come back after the bottom border, so they end up at the end of the
            // table, outside the framed area.
            foreach (TableRow row in invisibleRows)
            {
                tbl.Rows.Add(row);
            }
        }

        #endregion
    }

    public class XcodeButtonSubDecorator : IButtonSubDecorator
    {
        #region IButtonSubDecorator Members

        /// <summary>
        /// Throws unless given a Table. Any existing rows are discarded and replaced by a single
        /// row of left image, caption label and right image.
        /// </summary>
        public void Decorate(object obj, string caption, string ImageURL)
        {
            Table btn = obj as Table;

            if (btn == null)
            {
                throw new Exception("Decorated object should be a Table control");
            }

            btn.CellPadding = btn.CellSpacing = 0;
            btn.BorderWidth = Unit.Pixel(0);

            btn.Rows.Clear();

            TableRow row = new TableRow();
            btn.Rows.Add(row);

            TableCell leftCurve = new TableCell();
            TableCell caption_cell = new TableCell();
            TableCell rightCurve = new TableCell();

            leftCurve.SkinID = "XcodeButtonLeftCurve";

            Image leftImage = new Image();
            leftImage.SkinID = "XcodeButtonLeftImage";
            leftCurve.Controls.Add(leftImage);

            row.Cells.Add(leftCurve);

            caption_cell.SkinID = "XcodeButtonCaptionCell";

            Label labelControl = new Label();
            labelControl.Text = caption;
            labelControl.SkinID = "XcodeButtonCaption";
            caption_cell.Controls.Add(labelControl);

            row.Cells.Add(caption_cell);

            rightCurve.SkinID = "XcodeButtonRightCurve";

            Image rightImage = new Image();
            rightImage.SkinID = "XcodeButtonRightImage";
            rightCurve.Controls.Add(rightImage);

            row.Cells.Add(rightCurve);
        }

        #endregion
    }

}
