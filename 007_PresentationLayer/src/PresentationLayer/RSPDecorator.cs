/*
 * Builds the RSP look for frames, framed windows and buttons by rewriting ASP.NET Table controls
 * in place. RSPDecorator is the IDecorator entry point and passes each call to one of three
 * sub-decorators. Each sub-decorator requires a Table and throws otherwise, resets padding and
 * border, then adds rows and cells styled through theme SkinIDs. The frame variant puts a title
 * bar above the existing rows, the window variant adds splitters and wraps the content in a 3x3
 * border, and the button variant replaces all rows with an image, caption, image strip.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;
using RenlaRa.Logging;
using RenlaRa.Common.UI;
using RenlaRa.BusinessLayer;

namespace RenlaRa.PresentationLayer
{
    public class RSPDecorator : IDecorator
    {
        /// <summary>
        /// Static, so one instance of each sub-decorator serves all RSPDecorator objects.
        /// </summary>
        static IFrameSubDecorator frameSubDecorator = new RSPFrameSubDecorator();
        static IFrameWindowSubDecorator frameWindowSubDecorator = new RSPFrameWindowSubDecorator();
        static IButtonSubDecorator buttonSubDecorator = new RSPButtonSubDecorator();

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

    public class RSPFrameSubDecorator : IFrameSubDecorator
    {
        #region IFrameSubDecorator Members

        /// <summary>
        /// Adds a four-cell title bar as the new first row: left image, title label, the original
        /// header or an empty cell, and right image.
        /// </summary>
        public void Decorate(object obj, string title, string imageURL)
        {
            Table frame = obj as Table;

            if(frame == null)
                throw new Exception("Decorated object should be a Table control");

           
            frame.CssClass = "rspFrameTable";
            frame.CellPadding = frame.CellSpacing = 0;
            frame.BorderWidth = Unit.Pixel(0);

            TableCell tcHeaderTableContainerCell = null;

            // A FrameHeader first row is moved, not copied, into an inner table that fills the
            // bar's third cell; once it leaves frame.Rows, the column count below comes from the
            // row that is now first.
            if (frame.Rows.Count > 0 && frame.Rows[0] is FrameHeader)
            {
                // put the entire FrameHeader row in it's own table inside the container table of the decorator
                Table tblInternal = new Table();
                tblInternal.SkinID = "RSPBarInternalTable";

                TableRow tr = frame.Rows[0];
                frame.Rows.Remove(tr);
                tblInternal.Rows.Add(tr);
                tcHeaderTableContainerCell = new TableCell();
                tcHeaderTableContainerCell.Controls.Add(tblInternal);
                tcHeaderTableContainerCell.SkinID = "RSPBarInternalTableContainerCell";
            }

            Table tbl = new Table();
            tbl.SkinID = "RSPBarTable";

            TableRow tRow = new TableRow();
            tbl.Rows.Add(tRow);

            TableCell tCell1 = new TableCell();
            TableCell tCell2 = new TableCell();
            TableCell tCell3 = tcHeaderTableContainerCell != null ? tcHeaderTableContainerCell : new TableCell();
            TableCell tCell4 = new TableCell();

            
            tCell1.SkinID = "RSPBarLeftCurve";
            System.Web.UI.WebControls.Image img = new System.Web.UI.WebControls.Image();
            img.SkinID = "RSPLeftImage" ;

            tCell1.Controls.Add(img);
            tRow.Cells.Add(tCell1);

            tCell2.SkinID = "RSPBarTitleCell";
            Label lbl = new Label();
            lbl.Text = title;
            lbl.SkinID = "RSPTitle";

            tCell2.Controls.Add(lbl);
            tRow.Cells.Add(tCell2);

            tRow.Cells.Add(tCell3);

            tCell4.SkinID = "RSPBarRightCurve";
            System.Web.UI.WebControls.Image img2 = new System.Web.UI.WebControls.Image();
            img2.SkinID = "RSPRightImage";

            tCell4.Controls.Add(img2);
            tRow.Cells.Add(tCell4);

            // Put the whole thing in it's own row row
            
            int numCells = 0;

            // Calculate the number of columns
            if(frame.Rows.Count > 0)
            {
                // ColumnSpan 0 means unset and counts as 1, so spans 0, 2 and 0 give 4. With no
                // rows the count stays 0, and TableCell then renders no colspan.
                foreach (TableCell tc in frame.Rows[0].Cells)
                {
                    numCells += tc.ColumnSpan == 0 ? 1 : tc.ColumnSpan;
                }
            }
            
            // The bar table sits in one cell spanning every column, and this row is inserted at
            // index 0 above all content.
            TableRow newtr = new TableRow();
            newtr.Cells.Add(new TableCell());
            newtr.Cells[0].ColumnSpan = numCells;
            newtr.Cells[0].Controls.Add(tbl);

            // Insert the row at the top
            frame.Rows.AddAt(0, newtr);
            
        }

        #endregion
    }

    public class RSPFrameWindowSubDecorator : IFrameWindowSubDecorator
    {
        #region IFrameWindowSubDecorator Members

        /// <summary>
        /// The order matters: splitters are added while the content rows are still in frame, and
        /// SurroundWithBorder then moves those rows, splitters included, into the inner content
        /// table.
        /// </summary>
        public void Decorate(object obj, string title, string imageURL)
        {
            Table frame = obj as Table;

            if (frame == null)
                throw new Exception("Decorated object should be a Table control");

            frame.CssClass = "rspFrameWindowTable";
            frame.CellPadding = frame.CellSpacing = 0;
            frame.BorderWidth = Unit.Pixel(0);

            AddSplitters(frame);

            SurroundWithBorder(frame, title, imageURL);
        }

        #endregion

        /// <summary>
        /// Rebuilds tbl as a 3x3 grid with curve and line images around the edges. The centre cell
        /// holds tblHorizontal, which stacks the optional title row, an empty gap row and the
        /// original content.
        /// </summary>
        private void SurroundWithBorder(Table tbl, string title, string imageURL)
        {
            Table objTbl = new Table();
            objTbl.SkinID = "RSPWindowContentTable";

            // Rows are copied to an array, cleared from tbl, then added to objTbl, so the original
            // rows end up only in the inner table.
            TableRow[] objRows = new TableRow[tbl.Rows.Count];
            tbl.Rows.CopyTo(objRows, 0);
            tbl.Rows.Clear();
            objTbl.Rows.AddRange(objRows);

            Table tblHorizontal = new Table();
            tblHorizontal.CellPadding = tblHorizontal.CellSpacing = 0;
            tblHorizontal.BorderWidth = Unit.Pixel(0);

            // colspan counts the title row's cells so the content cell spans them: a title with an
            // image gives 2; a title alone, or no title, gives 1. Without a title, neither the
            // title row nor the gap row is added.
            int colspan = 1;
            if (!string.IsNullOrEmpty(title))
            {
                TableRow titleRow = new TableRow();
                titleRow.SkinID = "RSPFrameWindowTitleRow";
                tblHorizontal.Rows.Add(titleRow);

                if (!string.IsNullOrEmpty(imageURL))
                {
                    System.Web.UI.WebControls.Image img = new System.Web.UI.WebControls.Image();
                    img.ImageUrl = imageURL;
                    TableCell tcImg = new TableCell();
                    tcImg.Controls.Add(img);
                    titleRow.Cells.Add(tcImg);
                    tcImg.SkinID = "RSPFrameWindowTitleImageCell";
                    colspan++;  // add a cell
                }

                Label label = new Label();
                label.SkinID = "RSPFrameWindowTitle";
                label.Text = title;
                TableCell tc = new TableCell();
                tc.SkinID = "RSPFrameWindowTitleCell";
                tc.Controls.Add(label);
                titleRow.Cells.Add(tc);

                TableRow gapRow = new TableRow();
                gapRow.SkinID = "RSPFrameWindowContentGapRow";

                tblHorizontal.Rows.Add(gapRow);
                

            }

            TableCell hozCell = new TableCell();
            TableRow hozRow = new TableRow();
            hozCell.ColumnSpan = colspan;

            tblHorizontal.Rows.Add(hozRow);
            hozRow.Cells.Add(hozCell);
            hozCell.Controls.Add(objTbl);

            TableRow row1 = new TableRow();
            tbl.Rows.Add(row1);
            
            TableRow row2 = new TableRow();
            tbl.Rows.Add(row2);
            
            TableRow row3 = new TableRow();
            tbl.Rows.Add(row3);

            TableCell cell11 = new TableCell();
            TableCell cell12 = new TableCell();
            TableCell cell13 = new TableCell();
           
            cell11.SkinID = "RSPWindowUpperLeftCurveCell";
            Image img1 = new Image();
            img1.SkinID = "RSPWindowUpperLeftCurveImage";
            cell11.Controls.Add(img1);
            row1.Cells.Add(cell11);
            
            cell12.SkinID = "RSPWindowTopCenterLineCell";
            Image img2 = new Image();
            img2.SkinID = "RSPWindowTopCenterLineImage";
            cell12.Controls.Add(img2);
            row1.Cells.Add(cell12);
            
            cell13.SkinID = "RSPWindowUpperRightCurveCell";
            Image img3 = new Image();
            img3.SkinID = "RSPWindowUpperRightCurveImage";
            cell13.Controls.Add(img3);
            row1.Cells.Add(cell13);

            TableCell cell21 = new TableCell();
            TableCell cell22 = new TableCell();
            TableCell cell23 = new TableCell();
            
            cell21.SkinID = "RSPWindowMiddleLeftLineCell";
            
            row2.Cells.Add(cell21);

            cell22.SkinID = "RSPWindowContentCell";
            cell22.Controls.Add(tblHorizontal);
            row2.Cells.Add(cell22);

            cell23.SkinID = "RSPWindowMiddleRightLineCell";
            
            row2.Cells.Add(cell23);

            TableCell cell31 = new TableCell();
            TableCell cell32 = new TableCell();
            TableCell cell33 = new TableCell();
            
            cell31.SkinID = "RSPWindowLowerLeftCurveCell";
            Image img4 = new Image();
            img4.SkinID = "RSPWindowLowerLeftCurveImage";
            
            cell31.Controls.Add(img4);
            row3.Cells.Add(cell31);
            
            cell32.SkinID = "RSPWindowBottomCenterLineCell";
            Image img5 = new Image();
            img5.SkinID = "RSPWindowBottomCenterLineImage";
            
            cell32.Controls.Add(img5);
            row3.Cells.Add(cell32);
            
            cell33.SkinID = "RSPWindowLowerRightCurveCell";
            Image img6 = new Image();
            img6.SkinID = "RSPWindowLowerRightCurveImage";
            cell33.Controls.Add(img6);
            row3.Cells.Add(cell33);

            
        }

        /// <summary>
        /// Puts a horizontal splitter row between each pair of visible rows, and a tall cell
        /// between each pair of cells in the first row. Invisible rows are removed for the work and
        /// appended afterwards, so they end up after all visible rows and splitters.
        /// </summary>
        private void AddSplitters(Table tbl)
        {
            // hide and remove invisible rows.
            ArrayList visibleRows = new ArrayList();
            ArrayList invisibleRows = new ArrayList();

            foreach (TableRow tr in tbl.Rows)
            {
                if (tr.Visible)
                {
                    visibleRows.Add(tr);
                }
                else
                {
                    invisibleRows.Add(tr);
                }
            }

            // hide those
            foreach (TableRow tr in invisibleRows)
            {
                tbl.Rows.Remove(tr);
            }

            // insert horizonltal lines
            int numCells = 0;

            // Calculate the number of columns
            if (tbl.Rows.Count > 0)
            {
                foreach (TableCell tc in tbl.Rows[0].Cells)
                {
                    numCells += tc.ColumnSpan == 0 ? 1 : tc.ColumnSpan;
                }
            }

            int numTableRows = 0;
            if (tbl.Rows.Count > 0)
            {
                foreach (TableRow tr in tbl.Rows)
                {
                    if (tr.Cells.Count > 0)
                    {
                        numTableRows += tr.Cells[0].ColumnSpan == 0 ? 1 : tr.Cells[0].ColumnSpan;
                    }
                }
            }

            // Both counts are raised by the splitters still to be inserted. Example: three visible
            // rows whose first row has two unspanned cells give numTableRows 3 + 2 = 5 and
            // numCells 2 + 1 = 3.
            numTableRows += visibleRows.Count == 0 ? 0 : visibleRows.Count - 1;
            numCells += (visibleRows.Count == 0 || ((TableRow)visibleRows[0]).Cells.Count == 0) ? 0 : ((TableRow)visibleRows[0]).Cells.Count - 1;

            // Each splitter goes right after its row, whose current index is looked up, so earlier
            // inserts do not misplace it; the last visible row gets none.
            for (int i = 0; i < visibleRows.Count-1; i++)
            {
                TableRow toAppendTo = visibleRows[i] as TableRow;
                TableRow tr = new TableRow();
                tr.SkinID = "RSPSplitterRow";
                Image img = new Image();
                img.SkinID = "RSPHSplitterImage";

                tr.Cells.Add(new TableCell());
                tr.Cells[0].Controls.Add(img);
                tr.Cells[0].ColumnSpan = numCells;
                tbl.Rows.AddAt(tbl.Rows.GetRowIndex(toAppendTo) + 1, tr);
            }

            // insert vertical lines
            if(visibleRows.Count > 0)
            {
                // The first row's cells are captured before inserting, so the new cells are not
                // treated as gaps themselves.
                ArrayList cellArray = new ArrayList();

                foreach (TableCell tc in tbl.Rows[0].Cells)
                {
                    cellArray.Add(tc);
                }

                // Odd gaps get a plain separator cell instead of the image splitter: with four
                // cells, gaps 0 and 2 get splitters and gap 1 a separator. RowSpan numTableRows
                // lets each inserted cell run down through the content and splitter rows.
                for(int i =0; i<cellArray.Count-1; i++)
                {
                    TableCell toAppendTo = cellArray[i] as TableCell;
                    TableCell tc = new TableCell();
                    tc.SkinID = "RSPCellSplitterCell";

                    TableCell tc2 = new TableCell();
                    tc2.SkinID = "RSPCellSeperatorCell";
                    
                    Image img = new Image();
                    img.SkinID = "RSPVSplitterImage";
                    tc.Controls.Add(img);

                    if (i % 2 != 0)
                        tc = tc2;

                    tc.RowSpan = numTableRows;
                    tbl.Rows[0].Cells.AddAt(tbl.Rows[0].Cells.GetCellIndex(toAppendTo) + 1, tc);
                }

            }
            
            // show hidden rows again.
            foreach (TableRow tr in invisibleRows)
            {
                tbl.Rows.Add(tr);
            }
            
        }
    }

    public class RSPButtonSubDecorator : IButtonSubDecorator
    {
        #region IButtonSubDecorator Members

        /// <summary>
        /// Discards any existing rows and builds one row: left curve image, caption label, right
        /// curve image.
        /// </summary>
        public void Decorate(object obj, string caption, string ImageURL)
        {
            Table tbl = obj as Table;
            
            if(tbl == null)
                throw new Exception("Decorated object should be a Table control");

            tbl.CellPadding = tbl.CellSpacing = 0;
            tbl.BorderWidth = Unit.Pixel(0);

            tbl.Rows.Clear();

            TableRow contentRow = new TableRow();
            tbl.Rows.Add(contentRow);

            TableCell captionleft = new TableCell();
            TableCell captioncenter = new TableCell();
            TableCell captionright = new TableCell();

            captionleft.SkinID = "RSPButtonLeftCurve";
            Image img = new Image();
            img.SkinID = "RSPButtonLeftImage";
            captionleft.Controls.Add(img);

            contentRow.Cells.Add(captionleft);

            captioncenter.SkinID = "RSPButtonCaptionCell";
            Label lbl = new Label();
            lbl.Text = caption;
            lbl.SkinID = "RSPButtonCaption";
            
            captioncenter.Controls.Add(lbl);
            contentRow.Cells.Add(captioncenter);

            captionright.SkinID = "RSPButtonRightCurve";
            Image img1 = new Image();
            img1.SkinID = "RSPButtonRightImage";
            captionright.Controls.Add(img1);

            contentRow.Cells.Add(captionright);

            
            
        }
        #endregion
    }
}
