/*
 * A Windows Forms user control that shows the entries of the logging XML file in a read-only grid,
 * filtered by log type and by age, and copies the hosts of selected entries into the allowed or
 * forbidden site lists. The combos and the grid stay empty until Localize is called. After that,
 * combo changes, RefreshList and the clear button all rebuild the shared dtLogItems table through
 * FillListView, which reloads the log file each time. Each add button loads both site lists,
 * appends only hosts found in neither, saves the target list and raises SiteAddedFromLog.
 */
namespace Torlevel.Gozcu
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Data;
	using System.Xml;
	using System.Diagnostics;

	using Torlevel.Gozcu.Common;
	using CustomTooltip;
	using DotNetSkin.SkinControls;

	/// <summary>
	/// Summary description for logViewer.
	/// </summary>
	public class LogViewer : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Signature of the notification raised after a site list has been saved from the log.
		/// </summary>
		public delegate void SiteAddedFromLogEventHandler();
		/// <summary>
		/// Raised by both add buttons after saving, even when no host was added, so listeners can
		/// reload their site lists.
		/// </summary>
		public event SiteAddedFromLogEventHandler SiteAddedFromLog;

		private Label lblLogTypes;
		private ComboBox cboLogTypes;
		private SkinButton btnClearLog;
		private SkinButton btnAddLogToAllowedList;
		private SkinButton btnAddLogToForbiddenList;
		private ComboBox cboLogDateFilters;
		private Label lblLogDateWhen;
		private CustomTooltip.BalloonToolTip balloonToolTip1;
		private DataGrid dgrLogItems;
		private DataGridTableStyle dgtLogItems;
		private DataGridTextBoxColumn dgcDate;
		private DataGridTextBoxColumn dgcType;
		private DataGridTextBoxColumn dgcUrl;
		private DataGridTextBoxColumn dgcActionReason;
		private DataGridTextBoxColumn dgcKeyword;


		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Holds the rows shown in the grid. Sorting and new rows are disabled, so row i of this
		/// table is grid row i, which the add buttons and the double-click handler rely on.
		/// </summary>
		private DataTable dtLogItems = null;

		public LogViewer()
		{
			// required for Windows Form Designer support
			//
			InitializeComponent();

			// Old entries are purged from the log before anything is shown.
			Logging.PurgeOldLogItems();
			this.dtLogItems = new DataTable("LogItems");
			this.dtLogItems.Columns.Add("Date");
			this.dtLogItems.Columns.Add("Type");
			this.dtLogItems.Columns.Add("Url");
			this.dtLogItems.Columns.Add("ActionReason");
            this.dtLogItems.Columns.Add("Keyword");
			// The default view is the one the grid binds to, so this turns off adding, editing and
			// deleting rows from the grid.
			this.dtLogItems.DefaultView.AllowNew = false;
			this.dtLogItems.DefaultView.AllowEdit = false;
			this.dtLogItems.DefaultView.AllowDelete = false;

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblLogTypes = new System.Windows.Forms.Label();
			this.cboLogTypes = new System.Windows.Forms.ComboBox();
			this.btnClearLog = new DotNetSkin.SkinControls.SkinButton();
			this.btnAddLogToAllowedList = new DotNetSkin.SkinControls.SkinButton();
			this.btnAddLogToForbiddenList = new DotNetSkin.SkinControls.SkinButton();
			this.lblLogDateWhen = new System.Windows.Forms.Label();
			this.cboLogDateFilters = new System.Windows.Forms.ComboBox();
			this.balloonToolTip1 = new CustomTooltip.BalloonToolTip();
			this.dgrLogItems = new System.Windows.Forms.DataGrid();
			this.dgtLogItems = new System.Windows.Forms.DataGridTableStyle();
			this.dgcDate = new System.Windows.Forms.DataGridTextBoxColumn();
			this.dgcType = new System.Windows.Forms.DataGridTextBoxColumn();
			this.dgcUrl = new System.Windows.Forms.DataGridTextBoxColumn();
			this.dgcActionReason = new System.Windows.Forms.DataGridTextBoxColumn();
			this.dgcKeyword = new System.Windows.Forms.DataGridTextBoxColumn();
			((System.ComponentModel.ISupportInitialize)(this.dgrLogItems)).BeginInit();
			this.SuspendLayout();
			// 
			// lblLogTypes
			// 
			this.balloonToolTip1.SetBalloonText(this.lblLogTypes, null);
			this.lblLogTypes.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(162)));
			this.lblLogTypes.Location = new System.Drawing.Point(16, 16);
			this.lblLogTypes.Name = "lblLogTypes";
			this.lblLogTypes.Size = new System.Drawing.Size(176, 24);
			this.lblLogTypes.TabIndex = 0;
			this.lblLogTypes.Text = "Log Types";
			// 
			// cboLogTypes
			// 
			this.balloonToolTip1.SetBalloonText(this.cboLogTypes, null);
			this.cboLogTypes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboLogTypes.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(162)));
			this.cboLogTypes.Location = new System.Drawing.Point(200, 16);
			this.cboLogTypes.Name = "cboLogTypes";
			this.cboLogTypes.Size = new System.Drawing.Size(216, 22);
			this.cboLogTypes.TabIndex = 1;
			this.cboLogTypes.SelectedIndexChanged += new System.EventHandler(this.cboLogTypes_SelectedIndexChanged);
			// 
			// btnClearLog
			// 
			this.balloonToolTip1.SetBalloonText(this.btnClearLog, null);
			this.btnClearLog.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(162)));
			this.btnClearLog.Location = new System.Drawing.Point(544, 504);
			this.btnClearLog.Name = "btnClearLog";
			this.btnClearLog.Size = new System.Drawing.Size(136, 40);
			this.btnClearLog.TabIndex = 3;
			this.btnClearLog.Text = "Clear Log";
			this.btnClearLog.Click += new System.EventHandler(this.btnClearLog_Click);
			// 
			// btnAddLogToAllowedList
			// 
			this.balloonToolTip1.SetBalloonText(this.btnAddLogToAllowedList, null);
			this.btnAddLogToAllowedList.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(162)));
			this.btnAddLogToAllowedList.Location = new System.Drawing.Point(16, 504);
			this.btnAddLogToAllowedList.Name = "btnAddLogToAllowedList";
			this.btnAddLogToAllowedList.Size = new System.Drawing.Size(192, 40);
			this.btnAddLogToAllowedList.TabIndex = 4;
			this.btnAddLogToAllowedList.Text = "Add to Allowed Site List";
			this.btnAddLogToAllowedList.Click += new System.EventHandler(this.btnAddLogToAllowedList_Click);
			// 
			// btnAddLogToForbiddenList
			// 
			this.balloonToolTip1.SetBalloonText(this.btnAddLogToForbiddenList, null);
			this.btnAddLogToForbiddenList.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(162)));
			this.btnAddLogToForbiddenList.Location = new System.Drawing.Point(216, 504);
			this.btnAddLogToForbiddenList.Name = "btnAddLogToForbiddenList";
			this.btnAddLogToForbiddenList.Size = new System.Drawing.Size(192, 40);
			this.btnAddLogToForbiddenList.TabIndex = 5;
			this.btnAddLogToForbiddenList.Text = "Add to Forbidden Site List";
			this.btnAddLogToForbiddenList.Click += new System.EventHandler(this.btnAddLogToForbiddenList_Click);
			// 
			// lblLogDateWhen
			// 
			this.balloonToolTip1.SetBalloonText(this.lblLogDateWhen, null);
			this.lblLogDateWhen.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(162)));
			this.lblLogDateWhen.Location = new System.Drawing.Point(504, 16);
			this.lblLogDateWhen.Name = "lblLogDateWhen";
			this.lblLogDateWhen.Size = new System.Drawing.Size(80, 24);
			this.lblLogDateWhen.TabIndex = 7;
			this.lblLogDateWhen.Text = "When";
			// 
			// cboLogDateFilters
			// 
			this.balloonToolTip1.SetBalloonText(this.cboLogDateFilters, null);
			this.cboLogDateFilters.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboLogDateFilters.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(162)));
			this.cboLogDateFilters.Location = new System.Drawing.Point(592, 16);
			this.cboLogDateFilters.Name = "cboLogDateFilters";
			this.cboLogDateFilters.Size = new System.Drawing.Size(88, 22);
			this.cboLogDateFilters.TabIndex = 8;
			this.cboLogDateFilters.SelectedIndexChanged += new System.EventHandler(this.cboLogDateFilters_SelectedIndexChanged);
			// 
			// balloonToolTip1
			// 
			this.balloonToolTip1.BackColor = System.Drawing.SystemColors.Info;
			this.balloonToolTip1.ForeColor = System.Drawing.SystemColors.InfoText;
			this.balloonToolTip1.Title = "";
			// 
			// dgrLogItems
			// 
			this.dgrLogItems.AllowNavigation = false;
			this.dgrLogItems.AllowSorting = false;
			this.balloonToolTip1.SetBalloonText(this.dgrLogItems, null);
			this.dgrLogItems.CaptionVisible = false;
			this.dgrLogItems.DataMember = "";
			this.dgrLogItems.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(162)));
			this.dgrLogItems.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dgrLogItems.Location = new System.Drawing.Point(16, 48);
			this.dgrLogItems.Name = "dgrLogItems";
			this.dgrLogItems.Size = new System.Drawing.Size(672, 448);
			this.dgrLogItems.TabIndex = 9;
			this.dgrLogItems.TableStyles.AddRange(new System.Windows.Forms.DataGridTableStyle[] {
																									this.dgtLogItems});
			this.dgrLogItems.DoubleClick += new System.EventHandler(this.dgrLogItems_DoubleClick);
			// 
			// dgtLogItems
			// 
			this.dgtLogItems.AllowSorting = false;
			this.dgtLogItems.DataGrid = this.dgrLogItems;
			this.dgtLogItems.GridColumnStyles.AddRange(new System.Windows.Forms.DataGridColumnStyle[] {
																										   this.dgcDate,
																										   this.dgcType,
																										   this.dgcUrl,
																										   this.dgcActionReason,
																										   this.dgcKeyword});
			this.dgtLogItems.HeaderFont = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(162)));
			this.dgtLogItems.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dgtLogItems.MappingName = "LogItems";
			this.dgtLogItems.PreferredColumnWidth = 120;
			this.dgtLogItems.ReadOnly = true;
			// 
			// dgcDate
			// 
			this.dgcDate.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
			this.dgcDate.Format = "";
			this.dgcDate.FormatInfo = null;
			this.dgcDate.HeaderText = "Date";
			this.dgcDate.MappingName = "Date";
			this.dgcDate.NullText = "";
			this.dgcDate.ReadOnly = true;
			this.dgcDate.Width = 120;
			// 
			// dgcType
			// 
			this.dgcType.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
			this.dgcType.Format = "";
			this.dgcType.FormatInfo = null;
			this.dgcType.HeaderText = "Type";
			this.dgcType.MappingName = "Type";
			this.dgcType.NullText = "";
			this.dgcType.ReadOnly = true;
			this.dgcType.Width = 75;
			// 
			// dgcUrl
			// 
			this.dgcUrl.Format = "";
			this.dgcUrl.FormatInfo = null;
			this.dgcUrl.HeaderText = "Url";
			this.dgcUrl.MappingName = "Url";
			this.dgcUrl.NullText = "";
			this.dgcUrl.ReadOnly = true;
			this.dgcUrl.Width = 225;
			// 
			// dgcActionReason
			// 
			this.dgcActionReason.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
			this.dgcActionReason.Format = "";
			this.dgcActionReason.FormatInfo = null;
			this.dgcActionReason.HeaderText = "Action Reason";
			this.dgcActionReason.MappingName = "ActionReason";
			this.dgcActionReason.NullText = "";
			this.dgcActionReason.ReadOnly = true;
			this.dgcActionReason.Width = 130;
			// 
			// dgcKeyword
			// 
			this.dgcKeyword.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
			this.dgcKeyword.Format = "";
			this.dgcKeyword.FormatInfo = null;
			this.dgcKeyword.HeaderText = "Keyword";
			this.dgcKeyword.MappingName = "Keyword";
			this.dgcKeyword.NullText = "";
			this.dgcKeyword.ReadOnly = true;
			this.dgcKeyword.Width = 75;
			// 
			// LogViewer
			// 
			this.balloonToolTip1.SetBalloonText(this, null);
			this.Controls.Add(this.dgrLogItems);
			this.Controls.Add(this.cboLogDateFilters);
			this.Controls.Add(this.lblLogDateWhen);
			this.Controls.Add(this.btnAddLogToForbiddenList);
			this.Controls.Add(this.btnAddLogToAllowedList);
			this.Controls.Add(this.btnClearLog);
			this.Controls.Add(this.cboLogTypes);
			this.Controls.Add(this.lblLogTypes);
			this.Name = "LogViewer";
			this.Size = new System.Drawing.Size(704, 552);
			((System.ComponentModel.ISupportInitialize)(this.dgrLogItems)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		public void Localize()
		{
			// Column headers are set by code because Localization.Localize(this) handles controls,
			// while these are grid column styles.
			this.dgcActionReason.HeaderText = Resource.Get("ActionReasonColumn");
			this.dgcKeyword.HeaderText = Resource.Get("KeywordColumn");
			this.dgcUrl.HeaderText = Resource.Get("UrlColumn");
			this.dgcDate.HeaderText = Resource.Get("LogDateColumn");
			this.dgcType.HeaderText = Resource.Get("LogTypeColumn");

			Localization.Localize(this);

			// Setting SelectedIndex in the two bind methods raises SelectedIndexChanged, which
			// already calls FillListView. The grid is therefore filled more than once here, and
			// the explicit call below leaves it matching both filters.
			BindLogTypesCombo();
			BindLogDateFiltersCombo();
			this.FillListView();
			this.SetBalloonToolTips();
		}

		private void SetBalloonToolTips()
		{
			this.balloonToolTip1.SetBalloonText(this.btnAddLogToAllowedList, Resource.Get("ToolTip.AddLogToAllowedList"));
			this.balloonToolTip1.SetBalloonText(this.btnAddLogToForbiddenList, Resource.Get("ToolTip.AddLogToForbiddenList"));
			this.balloonToolTip1.SetBalloonText(this.btnClearLog, Resource.Get("ToolTip.ClearLog"));
			this.balloonToolTip1.SetBalloonText(this.dgrLogItems, Resource.Get("ToolTip.LogList"));
			this.balloonToolTip1.SetBalloonText(this.cboLogTypes, Resource.Get("ToolTip.LogTypes"));
			this.balloonToolTip1.SetBalloonText(this.cboLogDateFilters, Resource.Get("ToolTip.LogDateFilter"));
		}

		public void RefreshList()
		{
			this.FillListView();
		}

		private void BindLogTypesCombo()
		{
			// Clearing resets SelectedIndex to -1, so the assignment below always raises
			// SelectedIndexChanged, even on repeated Localize calls.
			cboLogTypes.Items.Clear();
			cboLogTypes.Items.Add(Resource.Get("LogTypeAll"));
			cboLogTypes.Items.Add(Resource.Get("LogTypeAllowed"));
			cboLogTypes.Items.Add(Resource.Get("LogTypeForbidden"));
			cboLogTypes.SelectedIndex = 0;
		}

		private void BindLogDateFiltersCombo()
		{
			cboLogDateFilters.Items.Clear();
			cboLogDateFilters.Items.Add(Resource.Get("LogDateFilterLastDay"));
			cboLogDateFilters.Items.Add(Resource.Get("LogDateFilterLastThreeDays"));
			cboLogDateFilters.Items.Add(Resource.Get("LogDateFilterLastWeek"));
			cboLogDateFilters.Items.Add(Resource.Get("LogDateFilterAnytime"));
			// Index 3 is the anytime entry, which maps to 1000 days in GetLogDateFilterFromCombo.
			cboLogDateFilters.SelectedIndex = 3;
		}

		private string GetLogTypeFromCombo()
		{
			// With no selection (index -1) this returns an empty string. FillListView then queries
			// for LogType='' and lists only items whose LogType attribute is empty.
			string logType = string.Empty;

			switch (cboLogTypes.SelectedIndex)
			{
				case 0:
					logType = "All";
					break;
				case 1:
					logType = "Allowed";
					break;
				case 2:
					logType = "Forbidden";
					break;
			}

			return logType;
		}

		private TimeSpan GetLogDateFilterFromCombo()
		{
			// With no selection, the filter stays zero and only entries dated now or later pass
			// the age test.
			TimeSpan result = TimeSpan.Zero;

			switch (cboLogDateFilters.SelectedIndex)
			{
				case 0:
					result = new TimeSpan(1, 0, 0, 0);
					break;
				case 1:
					result = new TimeSpan(3, 0, 0, 0);
					break;
				case 2:
					result = new TimeSpan(7, 0, 0, 0);
					break;
				case 3:
					// Entries older than 1000 days stay hidden even under the anytime choice.
					result = new TimeSpan(1000, 0, 0, 0);
					break;
			}
			return result;
		}

		private void FillListView()
		{
			this.dtLogItems.Clear();

			// The file is read fresh each time, so entries logged since the last fill appear.
			XmlDocument xmlDoc = Configuration.LoadConfigurationXmlDocument(ConfigurationFile.Logging);
			XmlNodeList logItemsNode = null;
			TimeSpan logDateFilter = this.GetLogDateFilterFromCombo();
			string logType = this.GetLogTypeFromCombo();

			if (logType == "All")
			{
				// All child nodes are taken, so every child of the root must carry the LogDate,
				// LogType, SiteUrl, ActionReason and Keyword attributes. A missing attribute gives
				// null and the .Value access throws.
				logItemsNode = xmlDoc.DocumentElement.ChildNodes;
			}
			else
			{
				// logType is one of the fixed strings from GetLogTypeFromCombo, so no quoting is
				// needed in the XPath.
				string xpath = string.Format("LogItem[@LogType='{0}']", logType);
				logItemsNode = xmlDoc.DocumentElement.SelectNodes(xpath);
			}

			DataRow drLogItem = null;

			// Dates are parsed from the file in en-US and shown in the configured locale.
			System.Globalization.CultureInfo contentCulture = new System.Globalization.CultureInfo(Configuration.GetLocale());
			System.Globalization.CultureInfo fileCulture = new System.Globalization.CultureInfo("en-US");

			DateTime dtLogDate;

			string localizedLogType = string.Empty;
			string url = string.Empty;
			string actionReason = string.Empty;
			string keyword = string.Empty;

			foreach (XmlNode logItem in logItemsNode)
			{
				// A row is created for every node but is added to the table only when it passes
				// the age filter.
				drLogItem = this.dtLogItems.NewRow();

				dtLogDate = DateTime.Parse(logItem.Attributes["LogDate"].Value, fileCulture);

				// Example: with the three-day filter, an entry 2 days 5 hours old is kept and one
				// 3 days 1 hour old is skipped.
				if (DateTime.Now.Subtract(dtLogDate) <= logDateFilter)
				{
					// Resource keys are the prefix plus the raw attribute value, for example
					// "LogItemType" + "Forbidden".
					localizedLogType = Resource.Get("LogItemType" + logItem.Attributes["LogType"].Value);
					url = logItem.Attributes["SiteUrl"].Value;
					actionReason = Resource.Get("LogActionReason" + logItem.Attributes["ActionReason"].Value);
					keyword = logItem.Attributes["Keyword"].Value;

					drLogItem["Date"] = dtLogDate.ToString(contentCulture);
					drLogItem["Type"] = localizedLogType;
					drLogItem["Url"] = url;
					drLogItem["ActionReason"] = actionReason;
					drLogItem["Keyword"] = keyword;

					this.dtLogItems.Rows.Add(drLogItem);
				}
			}

			this.dgrLogItems.DataSource = dtLogItems;
		}

		private void cboLogTypes_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			FillListView();
		}

		private void cboLogDateFilters_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.FillListView();
		}

		/// <summary>
		/// Clears the stored log, then refills the grid under the current filters.
		/// </summary>
		private void btnClearLog_Click(object sender, System.EventArgs e)
		{
			Logging.ClearLog();
			this.RefreshList();
		}

		private void btnAddLogToAllowedList_Click(object sender, System.EventArgs e)
		{
			XmlDocument xmlAllowedDoc = Configuration.LoadConfigurationXmlDocument(ConfigurationFile.AllowedSites);
			XmlDocument xmlForbiddenDoc = Configuration.LoadConfigurationXmlDocument(ConfigurationFile.ForbiddenSites);

			// Walks table rows and asks the grid whether the row at the same index is selected.
			for (int i = 0; i < this.dtLogItems.Rows.Count; i++)
			{
				if (this.dgrLogItems.IsSelected(i))
				{
                    string url = this.dtLogItems.Rows[i]["Url"].ToString();
                    // A URL without a scheme makes the Uri constructor throw. The handler then
                    // stops before anything is saved.
                    var uri = new Uri(url);

					string xpath = string.Format("Url[. ='{0}']", uri.Host);
					XmlNode urlNode = xmlAllowedDoc.DocumentElement.SelectSingleNode(xpath);

					// A host already in the allowed list is left as is. A new host is added only
					// if the forbidden list does not hold it either.
					if (urlNode == null)
					{
						urlNode = xmlForbiddenDoc.DocumentElement.SelectSingleNode(xpath);

						if (urlNode != null)
						{
							MessageBox.Show(Resource.Get("Message.AllowedRestricedConflict"), Resource.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						}
						else
						{
							urlNode = xmlAllowedDoc.CreateElement("Url");
                            urlNode.InnerText = uri.Host;
							xmlAllowedDoc.DocumentElement.AppendChild(urlNode);
						}
					}

				}
			}

			// Saved and announced even when no row was selected or nothing changed.
			Configuration.SaveConfigurationXmlDocument(ConfigurationFile.AllowedSites, xmlAllowedDoc);
			if (this.SiteAddedFromLog != null)
			{
				SiteAddedFromLog();
			}
		}

		/// <summary>
		/// Mirrors the allowed-list handler with the roles of the two lists swapped.
		/// </summary>
		private void btnAddLogToForbiddenList_Click(object sender, System.EventArgs e)
		{
			XmlDocument xmlForbiddenDoc = Configuration.LoadConfigurationXmlDocument(ConfigurationFile.ForbiddenSites);
			XmlDocument xmlAllowedDoc = Configuration.LoadConfigurationXmlDocument(ConfigurationFile.AllowedSites);

			for (int i = 0; i < this.dtLogItems.Rows.Count; i++)
			{
				if (this.dgrLogItems.IsSelected(i))
				{
                    var url = this.dtLogItems.Rows[i]["Url"].ToString();
                    var uri = new Uri(url);

					string xpath = string.Format("Url[. ='{0}']", uri.Host);
					XmlNode urlNode = xmlForbiddenDoc.DocumentElement.SelectSingleNode(xpath);

					if (urlNode == null)
					{
						urlNode = xmlAllowedDoc.DocumentElement.SelectSingleNode(xpath);

						if (urlNode != null)
						{
							// A host already in the allowed list is not added, and a warning is
							// shown for each such row.
							MessageBox.Show(Resource.Get("Message.AllowedRestricedConflict"), Resource.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						}
						else
						{
							urlNode = xmlForbiddenDoc.CreateElement("Url");
                            urlNode.InnerText = uri.Host;
							xmlForbiddenDoc.DocumentElement.AppendChild(urlNode);
						}
					}

				}
			}
			Configuration.SaveConfigurationXmlDocument(ConfigurationFile.ForbiddenSites, xmlForbiddenDoc);
			if (this.SiteAddedFromLog != null)
			{
				SiteAddedFromLog();
			}
		}

		private void dgrLogItems_DoubleClick(object sender, System.EventArgs e)
		{
			// Uses the grid's current row, not its selection. The bounds check covers an empty
			// grid, where the index can be -1.
			int rowIndex = this.dgrLogItems.CurrentRowIndex;
			if (rowIndex < 0 || rowIndex >= this.dtLogItems.Rows.Count)
			{
				return;
			}

			DataRow drLogItem = this.dtLogItems.Rows[rowIndex];
			string url = drLogItem["Url"].ToString();

            // Double quotes inside the URL become %22 so that the wrapped URL stays one quoted
            // argument.
            Process.Start("iexplore.exe", "\"" + url.Replace("\"", "%22") + "\"");
		}
	}
}
