/*
 * A Windows Forms tool that lists every table and view image from each data accessor and lets the
 * user check which ones become entities. It can then write the entity definition XML and a custom
 * variant, and merge new entities and fields into a separate customization document. The form
 * loads the shared DataSet dsTables once and links each DataTable both ways with its ListViewItem.
 * Check-box changes are mirrored into EntityDP.Entity's selection and cascade through
 * DataRelations. The Load handler must run before the generate button is used, because generation
 * reads dsTables.
 */
using System;
using System.Data;
using System.Drawing;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using RenlaRa.EntityDefinitionGenerator.Configurations;

using RenlaRa.DataAccessLayer;
using RenlaRa.Logging;
using RenlaRa.Utils;

using EntityDP = RenlaRa.EntityDefinition;

namespace RenlaRa.EntityDefinitionGenerator
{
	public class FrmGenerator : Form
	{
		private Button btnGenerateEntityDefinition;
		private Button btnGenerateClasses;
		private Button btnCreateXtraCode;
		private ColumnHeader chEntityName;
		private ColumnHeader chConnectionName;
		private ColumnHeader chEntityType;
		private ListView lvTables;
		private CheckBox chkRefresh;
		private CheckBox chkRelatedEntities;
		private Button btnSelectAll;
		private Button btnDeselectAll;
		/// <summary>
		/// Built in FrmGenerator_Load and null before that. Each table carries the
		/// ExtendedProperties AccessorName, Type and ListViewItem.
		/// </summary>
		private DataSet dsTables = null;
		private System.ComponentModel.Container components = null;
		XmlDocument xmlDoc;

		public FrmGenerator()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null ) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.chEntityName = new System.Windows.Forms.ColumnHeader();
			this.chConnectionName = new System.Windows.Forms.ColumnHeader();
			this.chEntityType = new System.Windows.Forms.ColumnHeader();
			this.lvTables = new System.Windows.Forms.ListView();
			this.chkRefresh = new System.Windows.Forms.CheckBox();
			this.chkRelatedEntities = new System.Windows.Forms.CheckBox();
			this.btnSelectAll = new System.Windows.Forms.Button();
			this.btnGenerateEntityDefinition = new System.Windows.Forms.Button();
			this.btnGenerateClasses = new System.Windows.Forms.Button();
			this.btnCreateXtraCode = new System.Windows.Forms.Button();
			this.btnDeselectAll = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// chEntityName
			// 
			this.chEntityName.Text = "Entity";
			this.chEntityName.Width = 224;
			// 
			// chConnectionName
			// 
			this.chConnectionName.Text = "Connection";
			this.chConnectionName.Width = 105;
			// 
			// chEntityType
			// 
			this.chEntityType.Text = "Entity Type";
			this.chEntityType.Width = 71;
			// 
			// lvTables
			// 
			this.lvTables.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lvTables.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lvTables.CheckBoxes = true;
			this.lvTables.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					   this.chEntityName,
																					   this.chConnectionName,
																					   this.chEntityType});
			this.lvTables.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lvTables.FullRowSelect = true;
			this.lvTables.GridLines = true;
			this.lvTables.Location = new System.Drawing.Point(3, 49);
			this.lvTables.Name = "lvTables";
			this.lvTables.Size = new System.Drawing.Size(735, 254);
			this.lvTables.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.lvTables.TabIndex = 3;
			this.lvTables.UseCompatibleStateImageBehavior = false;
			this.lvTables.View = System.Windows.Forms.View.Details;
			this.lvTables.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.lvTables_ItemCheck);
			this.lvTables.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvTables_ColumnClick);
			// 
			// chkRefresh
			// 
			this.chkRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.chkRefresh.BackColor = System.Drawing.Color.Transparent;
			this.chkRefresh.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.chkRefresh.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.chkRefresh.ForeColor = System.Drawing.Color.DarkOrange;
			this.chkRefresh.Location = new System.Drawing.Point(555, 4);
			this.chkRefresh.Name = "chkRefresh";
			this.chkRefresh.Size = new System.Drawing.Size(184, 17);
			this.chkRefresh.TabIndex = 6;
			this.chkRefresh.Text = "Refresh Selected Entities";
			this.chkRefresh.UseVisualStyleBackColor = false;
			// 
			// chkRelatedEntities
			// 
			this.chkRelatedEntities.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.chkRelatedEntities.BackColor = System.Drawing.Color.Transparent;
			this.chkRelatedEntities.Checked = true;
			this.chkRelatedEntities.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkRelatedEntities.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.chkRelatedEntities.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.chkRelatedEntities.ForeColor = System.Drawing.Color.DarkOrange;
			this.chkRelatedEntities.Location = new System.Drawing.Point(555, 19);
			this.chkRelatedEntities.Name = "chkRelatedEntities";
			this.chkRelatedEntities.Size = new System.Drawing.Size(175, 24);
			this.chkRelatedEntities.TabIndex = 6;
			this.chkRelatedEntities.Text = "Related Entities";
			this.chkRelatedEntities.UseVisualStyleBackColor = false;
			// 
			// btnSelectAll
			// 
			this.btnSelectAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnSelectAll.BackColor = System.Drawing.Color.Transparent;
			this.btnSelectAll.BackgroundImage = global::EntityDefinitionGenerator.Properties.Resources.ApplicationButton2;
			this.btnSelectAll.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.btnSelectAll.FlatAppearance.BorderSize = 0;
			this.btnSelectAll.FlatAppearance.MouseDownBackColor = Color.Transparent;
			this.btnSelectAll.FlatAppearance.MouseOverBackColor = Color.Transparent;
			this.btnSelectAll.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnSelectAll.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnSelectAll.ForeColor = System.Drawing.Color.White;
			this.btnSelectAll.Location = new System.Drawing.Point(358, 0);
			this.btnSelectAll.Name = "btnSelectAll";
			this.btnSelectAll.Size = new System.Drawing.Size(91, 30);
			this.btnSelectAll.TabIndex = 2;
			this.btnSelectAll.Text = "Check All";
			this.btnSelectAll.UseVisualStyleBackColor = false;
			this.btnSelectAll.Click += new System.EventHandler(this.btnSelectAll_Click);
			// 
			// btnGenerateEntityDefinition
			// 
			this.btnGenerateEntityDefinition.BackColor = System.Drawing.Color.Transparent;
			this.btnGenerateEntityDefinition.BackgroundImage = global::EntityDefinitionGenerator.Properties.Resources.ApplicationButton1;
			this.btnGenerateEntityDefinition.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.btnGenerateEntityDefinition.FlatAppearance.BorderSize = 0;
			this.btnGenerateEntityDefinition.FlatAppearance.MouseDownBackColor = Color.Transparent;
			this.btnGenerateEntityDefinition.FlatAppearance.MouseOverBackColor = Color.Transparent;
			this.btnGenerateEntityDefinition.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnGenerateEntityDefinition.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnGenerateEntityDefinition.ForeColor = System.Drawing.Color.White;
			this.btnGenerateEntityDefinition.Location = new System.Drawing.Point(3, -4);
			this.btnGenerateEntityDefinition.Name = "btnGenerateEntityDefinition";
			this.btnGenerateEntityDefinition.Size = new System.Drawing.Size(91, 38);
			this.btnGenerateEntityDefinition.TabIndex = 2;
			this.btnGenerateEntityDefinition.Text = "Generate";
			this.btnGenerateEntityDefinition.UseVisualStyleBackColor = false;
			this.btnGenerateEntityDefinition.Click += new System.EventHandler(this.btnGenerateEntityDefinition_Click);
			// 
			// btnGenerateClasses
			// 
			this.btnGenerateClasses.BackColor = System.Drawing.Color.Transparent;
			this.btnGenerateClasses.BackgroundImage = global::EntityDefinitionGenerator.Properties.Resources.ApplicationButton1;
			this.btnGenerateClasses.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.btnGenerateClasses.FlatAppearance.BorderSize = 0;
			this.btnGenerateClasses.FlatAppearance.MouseDownBackColor = Color.Transparent;
			this.btnGenerateClasses.FlatAppearance.MouseOverBackColor = Color.Transparent;
			this.btnGenerateClasses.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnGenerateClasses.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnGenerateClasses.ForeColor = System.Drawing.Color.White;
			this.btnGenerateClasses.Location = new System.Drawing.Point(94, -4);
			this.btnGenerateClasses.Name = "btnGenerateClasses";
			this.btnGenerateClasses.Size = new System.Drawing.Size(91, 38);
			this.btnGenerateClasses.TabIndex = 2;
			this.btnGenerateClasses.Text = "Classes";
			this.btnGenerateClasses.UseVisualStyleBackColor = false;
			this.btnGenerateClasses.Click += new System.EventHandler(this.btnGenerateClasses_Click);
			// 
			// btnCreateXtraCode
			// 
			this.btnCreateXtraCode.BackColor = System.Drawing.Color.Transparent;
			this.btnCreateXtraCode.BackgroundImage = global::EntityDefinitionGenerator.Properties.Resources.ApplicationButton1;
			this.btnCreateXtraCode.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.btnCreateXtraCode.FlatAppearance.BorderSize = 0;
			this.btnCreateXtraCode.FlatAppearance.MouseDownBackColor = Color.Transparent;
			this.btnCreateXtraCode.FlatAppearance.MouseOverBackColor = Color.Transparent;
			this.btnCreateXtraCode.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnCreateXtraCode.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnCreateXtraCode.ForeColor = System.Drawing.Color.White;
			this.btnCreateXtraCode.Location = new System.Drawing.Point(185, -4);
			this.btnCreateXtraCode.Name = "btnCreateXtraCode";
			this.btnCreateXtraCode.Size = new System.Drawing.Size(91, 38);
			this.btnCreateXtraCode.TabIndex = 2;
			this.btnCreateXtraCode.Text = "Xtra Code";
			this.btnCreateXtraCode.UseVisualStyleBackColor = false;
			this.btnCreateXtraCode.Click += new System.EventHandler(this.btnCreateXtraCode_Click);
			// 
			// btnDeselectAll
			// 
			this.btnDeselectAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnDeselectAll.BackColor = System.Drawing.Color.Transparent;
			this.btnDeselectAll.BackgroundImage = global::EntityDefinitionGenerator.Properties.Resources.ApplicationButton2;
			this.btnDeselectAll.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.btnDeselectAll.FlatAppearance.BorderSize = 0;
			this.btnDeselectAll.FlatAppearance.MouseDownBackColor = Color.Transparent;
			this.btnDeselectAll.FlatAppearance.MouseOverBackColor = Color.Transparent;
			this.btnDeselectAll.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnDeselectAll.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnDeselectAll.ForeColor = System.Drawing.Color.White;
			this.btnDeselectAll.Location = new System.Drawing.Point(445, 0);
			this.btnDeselectAll.Name = "btnDeselectAll";
			this.btnDeselectAll.Size = new System.Drawing.Size(91, 30);
			this.btnDeselectAll.TabIndex = 2;
			this.btnDeselectAll.Text = "Uncheck All";
			this.btnDeselectAll.UseVisualStyleBackColor = false;
			this.btnDeselectAll.Click += new System.EventHandler(this.btnDeselectAll_Click);
			// 
			// FrmGenerator
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(742, 309);
			this.Controls.Add(this.chkRefresh);
			this.Controls.Add(this.btnDeselectAll);
			this.Controls.Add(this.btnSelectAll);
			this.Controls.Add(this.btnGenerateEntityDefinition);
			this.Controls.Add(this.btnGenerateClasses);
			this.Controls.Add(this.btnCreateXtraCode);
			this.Controls.Add(this.lvTables);
			this.Controls.Add(this.chkRelatedEntities);
			this.Cursor = Cursors.Hand;
			this.Name = "FrmGenerator";
			this.Text = "renlaRa Definition Generator";
			this.Load += new System.EventHandler(this.FrmGenerator_Load);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		static void Main() 
		{
			Application.Run(new FrmGenerator());
		}

		private void btnGenerateEntityDefinition_Click(object sender, EventArgs e)
		{
			// The button is hidden and messages are pumped so the hide is painted before the long
			// work starts. The finally block always shows it again.
			this.btnGenerateEntityDefinition.Visible = false;
			Application.DoEvents();

			try
			{
				xmlDoc = UserInterface.GetEntityDefinitionDocument();

				// Entity state is reset and then rebuilt from dsTables on every click, before
				// GenerateXml runs with the Refresh check box value.
				EntityDP.Entity.Reset();
				EntityDP.DBEntity.CreateEntities(this.dsTables);
				XmlElement xmlRoot = EntityDP.Entity.GenerateXml(this.xmlDoc, this.chkRefresh.Checked);

				UserInterface.WriteEntityDefinition(xmlRoot);

				// Convert xmlRoot into a source which is used while genrating BusinessObject Mapping Classes.
				EntityDP.Entity.ConvertToCustomXml(xmlRoot);

				// The definition is written twice: once as generated, and once more under "Custom"
				// after ConvertToCustomXml has changed xmlRoot.
				UserInterface.WriteEntityDefinition(xmlRoot, "Custom");

				// Reloads the definition just written so the list view highlights the tables it
				// now selects.
				LoadEntitysAndDoRelatedTask();

				// Do the Customization
				XmlDocument xmlDocCust = UserInterface.GetEntityCustomized();

				XmlElement xelRoot = FrmGenerator.GetRootElement(xmlDocCust);

				// Merge step: each named entity in the generated definition gets a same-named
				// entity with a fields element in the customization document, and each of its
				// fields missing there gets a field element carrying only its name. Existing
				// entries are never changed. For example, if generated Order has fields Id and
				// Date and the customization holds Order with only Id, Date is appended. If Order
				// is absent, it is created with an empty typeCode, and then Id and Date are both
				// added.
				XmlNodeList nlstEntities = XmlUtil.GetNodes(xmlRoot, "shk:entity[@name]", EntityDP.Configurations.Provider.XMLN, "shk");
				foreach(XmlElement xelEnt in nlstEntities)
				{
					string entName = xelEnt.Attributes["name"].Value;

					XmlNodeList nlstEntitiesInDef = XmlUtil.GetNodes(xelRoot, String.Format("shk:entity[@name='{0}']", entName), EntityDP.Configurations.Provider.XMLN, "shk");
					
					XmlAttribute xAttrib;
					XmlElement xelEntInDef;
					XmlElement xelFieldsInDef;

					if(nlstEntitiesInDef.Count == 0)
					{
						xelEntInDef = xmlDocCust.CreateElement(EntityDP.XMLSpecific.PREFIX, "entity", EntityDP.XMLSpecific.XMLN);
						xelRoot.AppendChild(xelEntInDef);

						xAttrib = xmlDocCust.CreateAttribute("name");
						xAttrib.InnerText = entName;
						xelEntInDef.Attributes.Append(xAttrib);

						xAttrib = xmlDocCust.CreateAttribute("typeCode");
						xAttrib.InnerText = String.Empty;
						xelEntInDef.Attributes.Append(xAttrib);

						xelFieldsInDef = xmlDocCust.CreateElement(EntityDP.XMLSpecific.PREFIX, "fields", EntityDP.XMLSpecific.XMLN);
						xelEntInDef.AppendChild(xelFieldsInDef);
					}
					else
					{
						xelEntInDef = (XmlElement)nlstEntitiesInDef[0];
						// Uses the first fields element of the existing entity.
						xelFieldsInDef = (XmlElement)xelEntInDef.GetElementsByTagName("fields", EntityDP.XMLSpecific.XMLN)[0];
					}

					foreach(XmlElement xelFld in xelEnt.GetElementsByTagName("field", EntityDP.XMLSpecific.XMLN))
					{
						string fldName = xelFld.Attributes["name"].Value;
						
						XmlNodeList nlstFieldsInDef = XmlUtil.GetNodes(xelFieldsInDef, String.Format("shk:field[@name='{0}']", fldName), EntityDP.Configurations.Provider.XMLN, "shk");
	
						if(nlstFieldsInDef.Count == 0)
						{
							XmlElement xelFldInDef = xmlDocCust.CreateElement(EntityDP.XMLSpecific.PREFIX, "field", EntityDP.XMLSpecific.XMLN);
							xelFieldsInDef.AppendChild(xelFldInDef);

							xAttrib = xmlDocCust.CreateAttribute("name");
							xAttrib.InnerText = fldName;
							xelFldInDef.Attributes.Append(xAttrib);
						}
					}
				}

				// Writes the root element, even one newly created by GetRootElement and never
				// attached to xmlDocCust.
				XmlUtil.WriteXml(xelRoot, Provider.EntityCustomizedPath);

				MessageBox.Show(String.Format("Entity Definitions have been generated successfully at the location \n {0}", RenlaRa.EntityDefinition.Configurations.Provider.EntityDefinitionPath), "Generated Successfully", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
			catch(Exception ex)
			{
				// Any failure at any step is shown in a message box, and the remaining steps are
				// skipped.
				MessageBox.Show( ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				this.btnGenerateEntityDefinition.Visible = true;
			}
		}

		private void btnGenerateClasses_Click(object sender, EventArgs e)
		{
			try
			{
				UserInterface.CreateClasses();
				MessageBox.Show(String.Format("Classes have been generated successfully at the folder \n {0}", Provider.ClassesDirectoryPath), "Generated Successfully", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
			catch(Exception ex)
			{
				MessageBox.Show( ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
			}
		}

		private void btnCreateXtraCode_Click(object sender, EventArgs e)
		{
			try
			{
				UserInterface.CreateXtraCodeClass();

				MessageBox.Show(String.Format("Class has been generated successfully at the [Parent of] folder \n {0}", Provider.ClassesDirectoryPath), "Generated Successfully", MessageBoxButtons.OK, MessageBoxIcon.Asterisk); 
			}
			catch(Exception ex)
			{
				MessageBox.Show( ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		#region ListView Control
		private void PopulateListViewControl()
		{
			PopulateListViewControl(dsTables);
			// The shared comparer is attached after the items are added. Column clicks then change
			// its column and direction.
			this.lvTables.ListViewItemSorter = ListViewItemComparer.Instance;
		}

		private void PopulateListViewControl(DataSet ds)
		{
			foreach(DataTable dt in ds.Tables)
			{
				try
				{
					// Columns are the table name and its AccessorName and Type extended
					// properties. On failure, the exception and the table name go to Logger.Write,
					// and the exception it returns is thrown, which stops the loop for the
					// remaining tables.
					string[] strSubItems = new string[3] { dt.TableName, dt.ExtendedProperties["AccessorName"].ToString(), dt.ExtendedProperties["Type"].ToString() };
					ListViewItem lvItem = new ListViewItem(strSubItems);
					SetListViewItemToDataTable(dt, lvItem);
					lvItem.ForeColor = Color.OliveDrab;
					this.lvTables.Items.Add(lvItem);
				}
				catch(Exception ex)
				{
					throw Logger.Write(ex, String.Format("Table Name = {0}", dt.TableName));
				}				
			}
		}

		/// <summary>
		/// Returns null for a table that was never given an item.
		/// </summary>
		private ListViewItem GetListViewItemOfDataTable(DataTable dt)
		{
			ListViewItem lvItem = null;
			if(dt.ExtendedProperties.Contains("ListViewItem"))
			{
				lvItem = dt.ExtendedProperties["ListViewItem"] as ListViewItem;
			}
			return lvItem;
		}

		/// <summary>
		/// Links the table to its item through ExtendedProperties and the item back to its table
		/// through Tag. The ItemCheck handler and CheckAllItems rely on the Tag link.
		/// </summary>
		internal static void SetListViewItemToDataTable(DataTable dt, ListViewItem lvItem)
		{
			if(!dt.ExtendedProperties.Contains("ListViewItem"))
				dt.ExtendedProperties.Add("ListViewItem", lvItem);
			dt.ExtendedProperties["ListViewItem"] = lvItem;

			lvItem.Tag = dt;
		}
		#endregion

		private void FrmGenerator_Load(object sender, EventArgs e)
		{
			try
			{
				// The handler pumps messages on each generated class, so the form keeps repainting
				// during CreateClasses.
				BusinessObjectGenerator.ClassGenerate += new GeneratorHandler(BusinessObjectGenerator_ClassGenerate);
				
				dsTables = new DataSet();
				DataAccessorCollection dac = DataAccessorCollection.Instance;
				
				// Every accessor appends its table and view images to the one shared DataSet.
				foreach(Object key in dac.Keys)
				{
					DataAccessor da = dac[key] as DataAccessor;

					da.GenerateTablesImage(dsTables);
					da.GenerateViewsImage(dsTables);
				}
				
				PopulateListViewControl();

				LoadEntitysAndDoRelatedTask();
			}
			catch(Exception ex)
			{
				MessageBox.Show( ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				// The tool cannot work without the table list, so a load failure closes the
				// application.
				Application.Exit();
			}
		}

		private void LoadEntitysAndDoRelatedTask()
		{
			xmlDoc = UserInterface.GetEntityDefinitionDocument();
			XmlElement xelRoot = EntityDP.Entity.GetRootElement(xmlDoc);

			// Setting Checked below raises ItemCheck, so each table is also selected in
			// EntityDP.Entity and may pull in related tables.
			DataTable[] dts = EntityDP.Entity.GetListOfSelectedTables(xelRoot, dsTables);
			
			foreach(DataTable dt in dts)
			{
				ListViewItem lvItem = GetListViewItemOfDataTable(dt);
				lvItem.Checked = true;
				lvItem.BackColor = SystemColors.HighlightText;
				lvItem.ForeColor = SystemColors.Highlight;
				lvItem.Text = dt.TableName;
			}
		}

		private void lvTables_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			// ItemCheck fires before the change, so CurrentValue is the old state. An unchecked
			// item gives bChecked = true.
			bool bChecked = e.CurrentValue != CheckState.Checked;

			ListViewItem lvItem = this.lvTables.Items[e.Index];
			DataTable dt = lvItem.Tag as DataTable;
			EntityDP.Entity.SelectTableForEntity(dt, bChecked);

			// Only related tables whose selection differs are toggled. Setting their Checked
			// raises ItemCheck again, so the cascade walks the whole relation graph and ends once
			// every reached table is already in the target state.
			if(this.chkRelatedEntities.Checked)
			{
				foreach(DataRelation dr in dt.ParentRelations)
				{
					ListViewItem lvItemP = GetListViewItemOfDataTable(dr.ParentTable);
					if(EntityDP.Entity.IsTableSelectedForEntity(dr.ParentTable) != bChecked)
					{
						EntityDP.Entity.SelectTableForEntity(dr.ParentTable, bChecked);
						lvItemP.Checked = bChecked;
					}
				}
				foreach(DataRelation dr in dt.ChildRelations)
				{
					ListViewItem lvItemC = GetListViewItemOfDataTable(dr.ChildTable);
					if(EntityDP.Entity.IsTableSelectedForEntity(dr.ChildTable) != bChecked)
					{
						lvItemC.Checked = bChecked;
						EntityDP.Entity.SelectTableForEntity(dr.ChildTable, bChecked);
					}
				}
			}
		}

		/// <summary>
		/// Each Checked change also raises ItemCheck, which may cascade to related tables before
		/// the explicit selection call.
		/// </summary>
		private void CheckAllItems(bool bChecked)
		{
			foreach(ListViewItem lvItem in this.lvTables.Items)
			{
				lvItem.Checked = bChecked;
				EntityDP.Entity.SelectTableForEntity(lvItem.Tag as DataTable, bChecked);
			}
		}		

		private void lvTables_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			// Clicking the current column again reverses the direction, because the Column setter
			// toggles it.
			ListViewItemComparer.Instance.Column = e.Column;
			this.lvTables.Sort();
		}

		private void btnDeselectAll_Click(object sender, System.EventArgs e)
		{
			CheckAllItems(false);
		}

		private void btnSelectAll_Click(object sender, System.EventArgs e)
		{
			CheckAllItems(true);
		}

		private void BusinessObjectGenerator_ClassGenerate(string message)
		{
			Application.DoEvents();
		}

		/// <summary>
		/// Returns the first "entities" element in the namespace. If there is none, it creates one
		/// that is not attached to ownerDocument.
		/// </summary>
		public static XmlElement GetRootElement(XmlDocument ownerDocument)
		{
			XmlElement rootElement;
			XmlNodeList xnodes = ownerDocument.GetElementsByTagName("entities", EntityDP.XMLSpecific.XMLN);

			if(xnodes.Count > 0)
				rootElement = (XmlElement)xnodes[0];
			else
				rootElement = ownerDocument.CreateElement(EntityDefinition.XMLSpecific.PREFIX, "entities", EntityDefinition.XMLSpecific.XMLN);

			return rootElement;
		}
	}

	/// <summary>
	/// A single shared comparer that sorts list view items by the text of one sub-item column.
	/// </summary>
	internal class ListViewItemComparer : IComparer 
	{
		private int col;
		private static ListViewItemComparer singleton;
		bool bAsc = true;

		private ListViewItemComparer() 
		{
			col = 0;
		}

		public int Column 
		{
			get { return col; } 
			set 
			{ 
				// Example: when col is 0, setting it to 2 keeps the direction. Setting 2 again
				// flips it to descending.
				if (col == value) 
					bAsc = !bAsc;
				col = value; 
			}
		}

		public static ListViewItemComparer Instance 
		{ 
			get 
			{ 
				if (singleton == null) singleton = new ListViewItemComparer();
				return singleton;
			}
		}

		public int Compare(Object x, Object y) 
		{
			// Swapping the arguments reverses the culture-sensitive String.Compare result for
			// descending order.
			if(!bAsc)
			{
				Object o = x;
				x = y;
				y = o;
			}
			return String.Compare(((ListViewItem)x).SubItems[col].Text, ((ListViewItem)y).SubItems[col].Text);
		}
	}

	/// <summary>
	/// The string signature of the ClassGenerate handler. The form's handler ignores the message.
	/// </summary>
	internal delegate void GeneratorHandler(string message);
}
