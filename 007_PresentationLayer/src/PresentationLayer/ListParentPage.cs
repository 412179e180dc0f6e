/*
 * Base page for list screens. The derived page must implement IListPage, which supplies the grid,
 * pager, search panel and business object collection. The collection is cached in session per
 * PageKey, so filters from the query string, sorting and paging survive postbacks, and every
 * rebind reads that same object. In popup selection mode, rows carry return-key values that client
 * script hands to a handler on the opener window. ExportListTo writes the whole list through a
 * template as a download.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using RenlaRa.BusinessLayer;
using RenlaRa.Common;
using RenlaRa.Logging;
using RenlaRa.Utils;

namespace RenlaRa.PresentationLayer
{
	public class ListParentPage : ParentPage
	{
		private IListPage listPage;

		/// <summary>
		/// Raised once for each checked row by Grid_RowCommand, with the action name and that row's
		/// DataKey.
		/// </summary>
		public delegate void OnSelectedRowActionDelegate(string actionName, DataKey key);

		public delegate void OnSelectedRowsActionCompleteDelegate(string actionName);

		public delegate void OnSelectedRowsActionFailedDelegate(string actionName);

		public enum ExportFormat
		{
			Excel,
			Word,
			Html
		}

		protected event OnSelectedRowActionDelegate OnSelectedRowAction;

		protected event OnSelectedRowsActionCompleteDelegate OnSelectedRowsActionComplete;

		protected event OnSelectedRowsActionFailedDelegate OnSelectedRowsActionFailed;

		protected readonly int SelectCheckBoxColumnIndex = 0;

		protected readonly int SerialNumColumnIndex = 1;

		// at the time of initialization the ActionButtonsColumnIndex cant be known so determined later
		protected int ActionButtonsColumnIndex = -1;

		/// <summary>
		/// ID of the button that triggered a sort in this request; as an instance field it lasts
		/// only for the request.
		/// </summary>
		private string sortExpressionSource = string.Empty;

		/// <summary>
		/// Accepts dot-separated identifiers whose segments start with a letter, underscore or
		/// dollar sign, e.g. "window.pick_1" matches but "pick()" and "a..b" do not.
		/// </summary>
		private static readonly Regex ScriptFunctionNamePattern =
			new Regex(@"^[\p{L}_$][\w$]*(\.[\p{L}_$][\w$]*)*$", RegexOptions.Compiled);

		public ListParentPage():base()
		{
			// The type test runs in the base constructor, so a derived page lacking IListPage
			// fails as soon as it is created.
			if (!(this is IListPage))
				throw new Exception("ListPage should implement IListPage interface");

			this.listPage = this as IListPage;
		}

		protected List<Pair> FilterPair
		{
			get
			{
				// Created on first read and kept in ViewState, so the list persists across
				// postbacks; export prints it when it is non-empty.
				if (ViewState["FilterPair"] is null)
				{
					ViewState["FilterPair"] = new List<Pair>();
				}
				return ViewState["FilterPair"] as List<Pair>;
			}
		}

		protected string[] ReturnKey
		{
			get
			{
				string[] returnKeyArray = new string[0];
				// Uses the comma-separated ReturnKey query value, else the grid's DataKeyNames,
				// else an empty array; e.g. ReturnKey=Id,Code gives {"Id","Code"}.
				if (!(Request.QueryString["ReturnKey"] is null))
				{
					returnKeyArray = Request.QueryString["ReturnKey"].Split(',');
				}
				else if (!(this.listPage.Grid.DataKeyNames is null))
				{
					returnKeyArray = this.listPage.Grid.DataKeyNames;
				}
				return returnKeyArray;
			}
		}

		protected bool IsRowSelectionPopup
		{
			get
			{
				// A missing SelectionPopup counts as selection mode; only "0" turns it off, and
				// the base page must also report a popup.
				return ((Request.QueryString["SelectionPopup"] != "0") && this.IsPopup);
			}
		}

		protected bool IsMultiRowSelectionAllowed
		{
			get
			{
				// Multiple selection is allowed unless the parameter is exactly "0", so an absent
				// parameter allows it.
				return !(Request.QueryString["MultiRowSelectionAllowed"] == "0");
			}
		}

		protected string OpenerReturnValueHandler
		{
			get
			{
				string returnValueHandler = string.Empty;
				if (!(Request.QueryString["OpenerHandler"] is null))
				{
					returnValueHandler = Request.QueryString["OpenerHandler"];
				}
				else
				{
					// Default name is built from the return keys, e.g. {"Id","Code"} gives
					// OnPopupValueReturn_Id_Code.
					returnValueHandler = "OnPopupValueReturn_" + string.Join("_", ReturnKey);
				}
				// The name is written into client script as opener.name(...), so anything that is
				// not a dotted identifier is logged and rejected with an exception.
				if (!ScriptFunctionNamePattern.IsMatch(returnValueHandler))
				{
					throw Logger.Write(new Exception("OpenerHandler is invalid"));
				}
				return returnValueHandler;
			}
		}

		/// <summary>
		/// Left empty so export can render the grid straight into the response; the base Page
		/// implementation throws when a GridView renders outside a server form.
		/// </summary>
		public override void VerifyRenderingInServerForm(Control control)
		{
		}

		protected override void OnPreInit(EventArgs e)
		{
			base.OnPreInit(e);
			// Filters are applied before Init and Load, so the pager and the first BindData in
			// OnLoad already see them; the argument is unused.
			OnInitMethod(null);
		}

		protected override void OnInit(EventArgs e)
		{
			if (!(this.listPage.Pager is null))
			{
				// Handlers are attached on every request, postbacks included, so grid and pager
				// events raised later in the lifecycle reach this class.
				this.listPage.Pager.PageLinkClick += new PageLinkClickDelegate(this.Pager_PageLinkClick);
			}
			this.listPage.Grid.RowCommand += new GridViewCommandEventHandler(this.Grid_RowCommand);
			this.listPage.Grid.RowCreated += new GridViewRowEventHandler(this.Grid_RowCreated);
			this.listPage.Grid.RowDataBound += new GridViewRowEventHandler(this.Grid_RowDataBound);
			this.listPage.Grid.DataBound += new EventHandler(Grid_DataBound);
			// at the time of initialization the ActionButtonsColumnIndex cant be known so determined later
			this.ActionButtonsColumnIndex = this.listPage.Grid.Columns.Count - 1;

			base.OnInit(e);
		}

		private void GridColumns_FieldsChanged(object sender, System.EventArgs e)
		{
			this.ActionButtonsColumnIndex = this.listPage.Grid.Columns.Count - 1;
		}

		protected void OnInitMethod(EventArgs e)
		{
			if (!this.Page.IsPostBack)
			{
				// Filters are read only on the first request with Filter=1; postbacks keep
				// whatever the session collection already holds.
				if (!(Request.QueryString["Filter"] is null) && Request.QueryString["Filter"] == "1")
				{
					BusinessObjectCollection bol = this.GetBOCollectionForList();
					bol.Refresh();

					foreach (string key in Request.QueryString.AllKeys)
					{
						bool isFilter = false;
						string propertyName;

						// Only keys that LeftTrim flags through isFilter are used; the returned
						// property name is set on the collection to the query value.
						propertyName = StringProcessor.LeftTrim(key, "f_", out isFilter);
						if (isFilter)
						{
							bol[propertyName] = Request.QueryString[key];
						}

					}
					if (!(Request.QueryString["GroupFilterFields"] is null)
						 && !(Request.QueryString["GroupFilterValues"] is null))
					{
						// Two comma lists paired by position, e.g. fields A,B with values 1,2 set
						// A=1 and B=2; A,B with only 1 is logged and thrown.
						string[] GroupFilterFields = Request.QueryString["GroupFilterFields"].Split(',');
						string[] GroupFilterValues = Request.QueryString["GroupFilterValues"].Split(',');

						if (GroupFilterFields.Length != GroupFilterValues.Length)
						{
							throw Logger.Write(new Exception("groupFilter is invalid"));
						}

						for (int index = 0; index < GroupFilterFields.Length; index++)
						{
							bol[GroupFilterFields[index]] = GroupFilterValues[index];
						}
					}
				}
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			if (!this.Page.IsPostBack)
			{
				// Runs only on the first request; later rebinding happens only in the sort, paging
				// and export paths.
				this.listPage.PopulateSearchPanel();
				this.PopulatePager();

				// Call this only after completion of filter fields & all data bindings !
				this.BindData();
			}
			// Registered on every request, so the client row styling is reapplied after each
			// render.
			this.Page.ClientScript.RegisterStartupScript(typeof(string), "ApplySelectRowsStyle",
				string.Format("ApplySelectRowsStyle(document.getElementById('{0}'));", this.listPage.Grid.ClientID), true);
			// The button is optional. On a selection popup it is shown, and its click checks the
			// grid selection, passes the ReturnKeyValue of the checked boxes to the opener
			// handler, and closes the window.
			IASCXButton btnRetunRowsKeys = FindControlRecursive("btnRetunRowsKeys") as IASCXButton;
			if (IsRowSelectionPopup && !(btnRetunRowsKeys is null))
			{
				btnRetunRowsKeys.Visible = true;
				btnRetunRowsKeys.OnClientClick = string.Format("if (!InTableApplyCheckboxSelectionChecks(document.getElementById('{0}'))) return false;", this.listPage.Grid.ClientID)
					 + string.Format("opener.{0}(GetSelectedCheckBoxTagValues(document.getElementById('{1}'),'ReturnKeyValue'));window.close();", OpenerReturnValueHandler, this.listPage.Grid.ClientID);
			}

			base.OnLoad(e);
		}

		protected override void OnPreRender(EventArgs e)
		{
			// Handle control visibility for popup selection pages
			if (IsRowSelectionPopup)
			{
				// In a single-selection popup the checkbox column is hidden because clicking a
				// cell returns the row directly; the action column is hidden in every selection
				// popup.
				if (SelectCheckBoxColumnIndex >= 0)
				{
					if (!IsMultiRowSelectionAllowed)
					{
						this.listPage.Grid.Columns[SelectCheckBoxColumnIndex].Visible = false;
					}
				}
				if (ActionButtonsColumnIndex >= 0)
				{
					this.listPage.Grid.Columns[ActionButtonsColumnIndex].Visible = false;
				}
			}
			base.OnPreRender(e);
		}

		private void PopulatePager()
		{
			if (!(this.listPage.Pager is null))
			{
				BusinessObjectCollection bol = GetBOCollectionForList();
				// Display settings come from Provider, while size, total count and current page
				// come from the cached collection.
				this.listPage.Pager.NumberOfDisplayPages = Provider.NumberOfDisplayPages;
				this.listPage.Pager.PageSizesList = Provider.PageSizesList;
				this.listPage.Pager.PageSize = bol.PageSize;
				this.listPage.Pager.TotalRecords = bol.GetRecordCount();
				this.listPage.Pager.CurrentPageNumber = bol.PageNumber;
			}
		}

		protected BusinessObjectCollection GetBOCollectionForList()
		{
			// One collection per PageKey lives in session. It is taken from the list page on first
			// use with AutoRefresh off, and later calls return that same object.
			BusinessObjectCollection boColList = SessionRepository.Instance["BOColList_" + PageKey] as BusinessObjectCollection;
			if (boColList is null)
			{
				boColList = this.listPage.BOCollection;
				boColList.AutoRefresh = false;
				SessionRepository.Instance["BOColList_" + PageKey] = boColList;
			}
			return boColList;
		}

		protected virtual void BindData()
		{
			BusinessObjectCollection bo = this.GetBOCollectionForList();
			try
			{
				GridView gvClientGrid = this.listPage.Grid;
				// The collection is closed in finally whether binding succeeds or not; any error
				// is logged, then rethrown.
				gvClientGrid.DataSource = bo.FillDataTable();
				gvClientGrid.DataBind();
			}
			catch (Exception ex)
			{
				throw Logger.Write(ex);
			}
			finally
			{
				bo.Close();
			}
		}

		protected void SortData(IButtonControl ctrlSortExpressionSource)
		{
			if (!(ctrlSortExpressionSource is null) && !string.IsNullOrEmpty(ctrlSortExpressionSource.CommandArgument))
			{
				BusinessObjectCollection bo = this.GetBOCollectionForList();
				// Clicking the column that is already sorted flips the direction, while a new
				// column keeps the current one. E.g. Name ascending, click Name gives Name
				// descending; then click Date gives Date descending.
				if (ctrlSortExpressionSource.CommandArgument == bo.SortedBy)
				{
					bo.IsSortingTypeAscending = !bo.IsSortingTypeAscending;
				}
				bo.SortedBy = ctrlSortExpressionSource.CommandArgument;
				// The header row created during the following BindData finds the clicked button by
				// this ID.
				this.sortExpressionSource = (ctrlSortExpressionSource as Control).ID;
				this.BindData();
			}
		}

		/// <summary>
		/// Depth-first search for the first descendant button whose CommandName is Sort and
		/// CommandArgument equals sortedBy; it returns null when none matches.
		/// </summary>
		private static Control GetSortExpressionSourceByRecursion(Control parentControl, string sortedBy)
		{
			foreach (Control childControl in parentControl.Controls)
			{
				IButtonControl buttonControl = childControl as IButtonControl;
				if (buttonControl != null
					&& buttonControl.CommandArgument == sortedBy
					&& buttonControl.CommandName == "Sort")
				{
					return childControl;
				}

				Control sortExpressionSource = GetSortExpressionSourceByRecursion(childControl, sortedBy);
				if (sortExpressionSource != null)
				{
					return sortExpressionSource;
				}
			}
			return null;
		}

		/// <summary>
		/// Runs as the header row is created. It prefers the button clicked in this request, else
		/// searches for the stored SortedBy, then adds an up or down icon to that button's parent.
		/// Nothing is added when neither is known or no control matches.
		/// </summary>
		protected void DecorateHeaderSortColumn(Control rowControl)
		{
			BusinessObjectCollection boll = GetBOCollectionForList();
			Control headerColumnControl = null;
			if (!string.IsNullOrEmpty(sortExpressionSource))
			{
				headerColumnControl = rowControl.FindControl(this.sortExpressionSource);
			}
			else if (!string.IsNullOrEmpty(boll.SortedBy))
			{
				headerColumnControl = GetSortExpressionSourceByRecursion(rowControl, boll.SortedBy);
			}

			if (!(headerColumnControl is null))
			{
				Image sortIcon = new Image();
				sortIcon.SkinID = boll.IsSortingTypeAscending ? "sortUp" : "sortDown";
				headerColumnControl.Parent.Controls.Add(sortIcon);
			}
		}

		private void Pager_PageLinkClick(PageLinkClickEventArgs e)
		{
			BusinessObjectCollection bo = GetBOCollectionForList();
			bo.PageNumber = e.PageNumber;
			bo.PageSize = e.PageSize;
			BindData();
		}

		protected void Grid_RowCreated(object sender, GridViewRowEventArgs e)
		{

			switch (e.Row.RowType)
			{
				case DataControlRowType.DataRow:
					// Row ID is the row index, so client script reaches the row element as grid
					// ClientID plus "_" plus the index.
					e.Row.ID = e.Row.RowIndex.ToString();
					e.Row.Attributes.Add("onmouseover", "ApplySelectRowStyle(this,true);");
					e.Row.Attributes.Add("onmouseout", "ApplySelectRowStyle(this,false);");

					// The data row template must contain btnEdit, btnDelete and chkSelect, because
					// the lookups are used without null checks; both buttons carry the row index
					// as CommandArgument.
					ImageButton btnEdit = e.Row.FindControl("btnEdit") as ImageButton;
					btnEdit.CommandArgument = e.Row.RowIndex.ToString();

					ImageButton btnDelete = e.Row.FindControl("btnDelete") as ImageButton;
					btnDelete.CommandArgument = e.Row.RowIndex.ToString();

					CheckBox chkSelect = e.Row.FindControl("chkSelect") as CheckBox;
					chkSelect.InputAttributes.Add("selectCheckBox", "true");
					// Clicking the row checkbox copies its checked state to the row element and
					// restyles the row.
					chkSelect.InputAttributes.Add("onclick",
						string.Format("var row = document.getElementById('{0}');row.checked=this.checked;ApplySelectRowStyle(row,this.checked);",
						this.listPage.Grid.ClientID + "_" + e.Row.ID));
					break;
				case DataControlRowType.Header:
					CheckBox chkSelectAll = e.Row.FindControl("chkSelectAll") as CheckBox;
					// The header checkbox toggles every row checkbox through client script, and
					// the sort icon is added while this row is built.
					chkSelectAll.InputAttributes.Add("onclick", string.Format("InTableCheckAll(this,document.getElementById('{0}'));", this.listPage.Grid.ClientID));
					this.DecorateHeaderSortColumn(e.Row);
					break;
			}
		}

		private void Grid_RowDataBound(object sender, GridViewRowEventArgs e)
		{
			switch (e.Row.RowType)
			{
				case DataControlRowType.DataRow:
					DataRowView drv = e.Row.DataItem as DataRowView;
					Label lblSerialNum = e.Row.FindControl("lblSerialNum") as Label;
					int pageSize = 0;
					int currentPageNumber = 1;
					if (GetBOCollectionForList().UsePaging)
					{
						pageSize = this.listPage.Pager.PageSize;
						currentPageNumber = this.listPage.Pager.CurrentPageNumber;
					}
					// Numbering runs across pages: RowIndex + pageSize*(page-1) + 1, e.g. row 4 on
					// page 3 of size 20 gives 45. Without paging pageSize stays 0, giving RowIndex
					// + 1. The pager must exist whenever the collection uses paging, and N0 adds
					// culture group separators.
					lblSerialNum.Text = (e.Row.RowIndex + (pageSize * (currentPageNumber - 1)) + 1).ToString("N0");
					HiddenField hdnSerialNum = e.Row.FindControl("hdnSerialNum") as HiddenField;
					hdnSerialNum.Value = e.Row.RowIndex.ToString();

					if (IsRowSelectionPopup)
					{
						// Preparing ReturnKey value pairs : key1:value1,key2:value2
						string returnKeyValue = string.Empty;
						string returnKeyValueSeparator = string.Empty;
						foreach (string returnKeyName in this.ReturnKey)
						{
							// Values of the ReturnKey columns in order, joined by commas, with
							// DBNull written as empty; e.g. Id=7 and a null Code give "7,".
							returnKeyValue += returnKeyValueSeparator
								   + ((drv[returnKeyName] != DBNull.Value) ? drv[returnKeyName].ToString() : string.Empty);
							returnKeyValueSeparator = ",";
						}

						// Put on both the row and the checkbox input; the popup button script
						// reads it from checked boxes.
						e.Row.Attributes.Add("ReturnKeyValue", returnKeyValue);
						e.Row.Attributes.Add("style", "cursor:hand;");

						CheckBox chkSelect = e.Row.FindControl("chkSelect") as CheckBox;
						chkSelect.InputAttributes.Add("ReturnKeyValue", returnKeyValue);

						// To support parent window value setting in case of single grid row selection
						if (!IsMultiRowSelectionAllowed)
						{
							for (int i = 0; i < e.Row.Cells.Count; i++)
							{
								// Every cell except the checkbox column returns this row's value
								// to the opener and closes the popup. The value is
								// JavaScript-encoded because it sits inside a quoted script
								// string.
								if (i != SelectCheckBoxColumnIndex)
									e.Row.Cells[i].Attributes.Add("onclick",
																 string.Format("opener.{0}('{1}');window.close()",
																 OpenerReturnValueHandler,
																 HttpUtility.JavaScriptStringEncode(returnKeyValue)));
							}
						}
					}
					break;
				case DataControlRowType.Header:
					break;
			}
		}

		/// <summary>
		/// Handles the command fired.
		/// Prepares entity keys array, passes the array to the respective handler & redirect upon completion.
		/// Uses 3 main member events : a) SelectedRowAction, b) SelectedRowsActionCompleted
		///                              c) SelectedRowsActionFailed
		/// Expects the CommandArgument to be a command name
		/// Assumes DataKeys to have all keys along with their values
		/// </summary>
		protected void Grid_RowCommand(object sender, GridViewCommandEventArgs e)
		{
			if (e.CommandName == "Sort")
			{
				BusinessObjectCollection businessObjectCollection = GetBOCollectionForList();
				// With paging, a new sort starts at page 1 in both the collection and the pager,
				// so the pager must exist here.
				if (businessObjectCollection.UsePaging)
				{
					// Whenever we are using paging, We got to bring the page number to firs page
					businessObjectCollection.PageNumber = 1;
					this.listPage.Pager.CurrentPageNumber = 1;
				}
				// call coded to sort the List Data based on the control clicked
				this.SortData(e.CommandSource as IButtonControl);
			}
			else if (e.CommandName == "SelectedAction" && e.CommandArgument != null && e.CommandArgument.ToString() != string.Empty)
			{
				try
				{
					bool atleastOneRowActionInvoked = false;
					// Each row that GetDataKeyIfSelected accepts raises OnSelectedRowAction once;
					// a row counts as handled only when a handler is attached.
					foreach (GridViewRow row in this.listPage.Grid.Rows)
					{
						DataKey selectedRowKeys = GetDataKeyIfSelected(this.listPage.Grid, row.RowIndex, e.CommandArgument.ToString());
						if (!(selectedRowKeys is null))
						{
							if (!(this.OnSelectedRowAction is null))
							{
								this.OnSelectedRowAction(e.CommandArgument.ToString(), selectedRowKeys);
								atleastOneRowActionInvoked = true;
							}
						}
					}
					// The no-action message appears when no row action ran, and also when rows ran
					// but no completion handler is attached.
					if (atleastOneRowActionInvoked && !(this.OnSelectedRowsActionComplete is null))
					{
						this.OnSelectedRowsActionComplete(e.CommandArgument.ToString());
					}
					else
						this.Information = ResourceProvider.GetGeneralResourceString("Message_NoAction");
				}
				catch (Exception)
				{
					// An exception from any handler stops the remaining rows. It goes to the
					// failure handler if one is attached and is not rethrown.
					if (!(this.OnSelectedRowsActionFailed is null))
					{
						this.OnSelectedRowsActionFailed(e.CommandArgument.ToString());
					}
				}
			}
		}

		public void Grid_DataBound(object sender, EventArgs e)
		{
			// Switches the results MultiView by the grid's row count; pages without a MultiView
			// are left unchanged.
			GridView gvList = this.listPage.Grid;
			MultiView mvList = this.listPage.MVSearchResult;
			if (mvList != null)
			{
				if (gvList.Rows.Count == 0)
				{
					View viewNoRecodFound = mvList.FindControl("viewNoRecodFound") as View;
					mvList.SetActiveView(viewNoRecodFound);
				}
				else
				{
					View viewRecordsFound = mvList.FindControl("viewRecordsFound") as View;
					mvList.SetActiveView(viewRecordsFound);
				}
			}
		}

		#region Export

		/// <summary>
		/// The template at Provider.ExportTemplateFilePath is split into parts. Content parts are
		/// copied as they are, and Process parts insert the stylesheet, title, filter table or full
		/// grid; any other Process name writes nothing.
		/// </summary>
		protected void ExportListTo(ExportFormat format)
		{
			string contentType = string.Empty;
			string fileAttachment = string.Empty;

			switch (format)
			{
				case ExportFormat.Excel:
					contentType = "application/vnd.ms-excel";
					fileAttachment = "attachment; filename=\"Report.xls\"";
					break;
				case ExportFormat.Word:
					contentType = "application/vnd.ms-word";
					fileAttachment = "attachment; filename=\"Report.doc\"";
					break;
			}
			// Clear drops output already buffered, so the download holds only the template output.
			Response.Clear();
			Response.ContentType = contentType;
			Response.AddHeader("Content-Disposition", fileAttachment);
			System.Text.StringBuilder template = FileUtil.ReadFileData(Provider.ExportTemplateFilePath);
			UCPair[] pieces = StringProcessor.SplitStringIntoDefinedParts(template.ToString());
			foreach (UCPair p in pieces)
			{
				if (p.First.ToString() == "Content")
				{
					Response.Write(p.Second);
				}
				else if (p.First.ToString() == "Process")
				{
					switch (p.Second.ToString())
					{
						case "StyleSheet":
							System.Text.StringBuilder style = FileUtil.ReadFileData(Provider.ExportStyleSheetPath);
							Response.Write(style.ToString());
							break;
						case "Title":
							Response.Write(this.listPage.Title);
							break;
						case "Filter":
							if (this.FilterPair.Count > 0)
							{
								Table filterPairTable = GetFilterPairTable(this.FilterPair);
								filterPairTable.RenderControl(new HtmlTextWriter(Response.Output));                            
							}
							break;
						case "Grid":
							BusinessObjectCollection bol = GetBOCollectionForList();
							int pageNumber = bol.PageNumber;
							bol.PageNumber = 0; // Force the export to show all records, instead of the current page
							// PageNumber is restored in finally even if binding fails, so the
							// cached collection keeps the user's page.
							try
							{
								this.BindData();
							}
							finally
							{
								bol.PageNumber = pageNumber;
							}
							if (SelectCheckBoxColumnIndex >= 0)
							{
								this.listPage.Grid.Columns[this.SelectCheckBoxColumnIndex].Visible = false;
							}
							if (ActionButtonsColumnIndex >= 0)
							{
								this.listPage.Grid.Columns[this.ActionButtonsColumnIndex].Visible = false;
							}
							ListParentPage.PrepareGridViewForExport(this.listPage.Grid);
							// Rendering directly to the response works because
							// VerifyRenderingInServerForm is overridden to do nothing.
							this.listPage.Grid.RenderControl(new HtmlTextWriter(Response.Output));
							break;
					}//end switch
				}//end else if
			}//end foreach
			Response.Flush();

		}

		/// <summary>
		/// Walks visible controls recursively. Link buttons, dropdowns, checkboxes and child-less
		/// hyperlinks become literals holding their text, selected text or True/False; hidden
		/// fields and images directly in header cells are removed.
		/// </summary>
		private static void PrepareGridViewForExport(Control gv)
		{
			for (int i = 0; i < gv.Controls.Count; i++)
			{
				Literal l = new Literal();
				if (gv.Controls[i].Visible)
				{
					if (gv.Controls[i].GetType() == typeof(LinkButton))
					{
						l.Text = (gv.Controls[i] as LinkButton).Text;
						gv.Controls.Remove(gv.Controls[i]);
						gv.Controls.AddAt(i, l);
					}
					else if (gv.Controls[i].GetType() == typeof(DropDownList))
					{
						l.Text = (gv.Controls[i] as DropDownList).SelectedItem.Text;
						gv.Controls.Remove(gv.Controls[i]);
						gv.Controls.AddAt(i, l);
					}
					else if (gv.Controls[i].GetType() == typeof(CheckBox))
					{
						l.Text = (gv.Controls[i] as CheckBox).Checked ? "True" : "False";
						gv.Controls.Remove(gv.Controls[i]);
						gv.Controls.AddAt(i, l);
					}
					else if (gv.Controls[i].GetType() == typeof(HyperLink))
					{
						if (gv.Controls[i].Controls.Count == 0)
						{
							l.Text = (gv.Controls[i] as HyperLink).Text;
							gv.Controls.Remove(gv.Controls[i]);
							gv.Controls.AddAt(i, l);
						}
					}
					else if (gv.Controls[i].GetType() == typeof(Image))
					{
						if (gv.Controls[i].Parent.GetType() == typeof(DataControlFieldHeaderCell))
						{
							gv.Controls.Remove(gv.Controls[i]);
						}
					}
					else if (gv.Controls[i].GetType() == typeof(HiddenField))
					{
						gv.Controls.Remove(gv.Controls[i]);
					}
					// After a removal, i may equal the new count, so the bounds test comes before
					// recursing into the control now at i.
					if (i < gv.Controls.Count && gv.Controls[i].HasControls())
					{
						PrepareGridViewForExport((gv.Controls[i]));
					}
				}
			}
		}

		/// <summary>
		/// Lays filters out as label and value cells, two filters per row, with an empty cell after
		/// each filter that does not close a row. E.g. three filters give one row with filter 1, a
		/// blank and filter 2, and a second row with filter 3 and a blank.
		/// </summary>
		private static Table GetFilterPairTable(List<Pair> filterPair)
		{
			Table filterTable = new Table();
			filterTable.BorderWidth = Unit.Pixel(0);
			filterTable.CellPadding = 0;
			filterTable.CellSpacing = 0;
			filterTable.Width = Unit.Percentage(100);

			int maximumController = 2;
			int counter = 0;
			bool isTableRowAdded = false;

			TableRow tableRow = new TableRow();
			foreach (Pair item in filterPair)
			{
				counter++;

				TableCell cellForProperty = new TableCell();
				TableCell cellForValue = new TableCell();

				cellForProperty.Width = Unit.Pixel(80);
				cellForValue.Width = Unit.Pixel(150);


				cellForProperty.Text = item.First.ToString() + ":";
				cellForValue.Text = item.Second.ToString();

				tableRow.Cells.Add(cellForProperty);
				tableRow.Cells.Add(cellForValue);

				if (counter == 1 || (counter % maximumController) != 0)
				{
					isTableRowAdded = true;
					TableCell cell = new TableCell();
					cellForValue.Width = Unit.Pixel(80);
					tableRow.Cells.Add(cell);//to handle odd number of filters
				}
				else
				{
					filterTable.Rows.Add(tableRow);
					tableRow = new TableRow();
					isTableRowAdded = false;
				}
			}
			if (isTableRowAdded)
			{
				filterTable.Rows.Add(tableRow);
			}

			return filterTable;
		}

		#region Grid_RowCommand, Rows Select, Get DataKey
		/// <summary>
		/// A row counts only when its chkSelect exists, is checked and has a non-empty attribute
		/// named after the command; the row's DataKey is returned, otherwise null.
		/// </summary>
		protected static DataKey GetDataKeyIfSelected(GridView grid, int rowIndex, string commandName)
		{
			CheckBox chkSelect = grid.Rows[rowIndex].FindControl("chkSelect") as CheckBox;
			DataKey rowDataKeys = null;
			if (chkSelect != null && chkSelect.Checked && !string.IsNullOrEmpty(chkSelect.Attributes[commandName]))
			{
				rowDataKeys = grid.DataKeys[rowIndex];
			}
			return rowDataKeys;
		}
		#endregion Grid_RowCommand, Rows Select, Get DataKey

		#endregion Export


	}
}
