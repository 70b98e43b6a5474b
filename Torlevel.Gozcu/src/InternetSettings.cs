/*
 * Edits the web-filter settings: an allowed-site list, a forbidden-site list, a forbidden-word
 * list, an allowed-sites-only switch and what happens when a forbidden site is visited. Each list
 * change is written at once to its XML file through Configuration. The list box is then either
 * refilled from that file or appended to. The Apply Changes button's warning image is the only
 * dirty flag: edits turn it on, and it is cleared when the redirect URL is reloaded or when the
 * user agrees to close the browser windows. AddToBlockedList logs a blocked browser visit to a
 * database table.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Text;
using System.Xml;
using System.IO;

using DotNetSkin.SkinControls;
using CustomTooltip;
using SHDocVw;

using Torlevel.Gozcu;
using Torlevel.Gozcu.Common;
using Torlevel.Gozcu.DataLayer;

namespace Torlevel.Gozcu
{
	/// <summary>
	/// A settings panel whose state lives in XML configuration files and named parameters rather
	/// than in fields, so reopening it always shows what was saved.
	/// </summary>
	public class InternetSettings : System.Windows.Forms.UserControl
	{
		private DotNetSkin.SkinControls.SkinCheckBox chkEnabledUrls;
		private System.Windows.Forms.ListBox lstAllowedSites;
		private DotNetSkin.SkinControls.SkinButton btnAddEnabledSites;
		private DotNetSkin.SkinControls.SkinButton btnRemoveEnabledSites;
		private DotNetSkin.SkinControls.SkinButton btnRemoveRestrictedSites;
		private DotNetSkin.SkinControls.SkinButton btnAddRestrictedSites;
		private DotNetSkin.SkinControls.SkinButton btnRemoveKeywords;
		private System.Windows.Forms.ListBox lstRestrictedSites;
		private System.Windows.Forms.ListBox lstBlackList;
		private BalloonToolTip balloonToolTip1;
		private Label label5;
		private SkinRadioButton skinRadioButton4;
		/// <summary>
		/// Holds the redirect target; its TextChanged handler raises the dirty flag even when the
		/// text is set from code.
		/// </summary>
		private TextBox txtUrl;
		private DotNetSkin.SkinControls.SkinButton btnImport;
		private System.Windows.Forms.OpenFileDialog openImportTextFile;
        private DotNetSkin.SkinControls.SkinButton btnNetUpdate;
        /// <summary>
        /// Holds the forbidden-site and forbidden-word controls. It is hidden while the
        /// allowed-sites-only box is checked.
        /// </summary>
        private System.Windows.Forms.Panel pnlOnlyAllowed;
        private DotNetSkin.SkinControls.SkinButton btnExport;
        private System.Windows.Forms.SaveFileDialog saveExportTextFile;
        private Label lblAllowedWebSites;
        private Label lblForbiddenWebSites;
        private Label lblForbiddenWords;
        private GroupBox grpWhenForbidden;
        private SkinRadioButton rdbRedirectPageNew;
        private SkinRadioButton rdbNativeErrorNew;
        private SkinButton btnAddRestrictedKeywords;
        private SkinButton btnNetUpdateSites;
        /// <summary>
        /// Its Image doubles as the unsaved-changes marker read by IsSettingsDirty.
        /// </summary>
        private SkinButton btnApplyChanges;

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
            this.balloonToolTip1 = new CustomTooltip.BalloonToolTip();
            this.chkEnabledUrls = new DotNetSkin.SkinControls.SkinCheckBox();
            this.lstAllowedSites = new System.Windows.Forms.ListBox();
            this.lblAllowedWebSites = new System.Windows.Forms.Label();
            this.lblForbiddenWebSites = new System.Windows.Forms.Label();
            this.lstRestrictedSites = new System.Windows.Forms.ListBox();
            this.lblForbiddenWords = new System.Windows.Forms.Label();
            this.lstBlackList = new System.Windows.Forms.ListBox();
            this.btnAddEnabledSites = new DotNetSkin.SkinControls.SkinButton();
            this.btnRemoveEnabledSites = new DotNetSkin.SkinControls.SkinButton();
            this.btnRemoveRestrictedSites = new DotNetSkin.SkinControls.SkinButton();
            this.btnAddRestrictedSites = new DotNetSkin.SkinControls.SkinButton();
            this.btnRemoveKeywords = new DotNetSkin.SkinControls.SkinButton();
            this.btnAddRestrictedKeywords = new DotNetSkin.SkinControls.SkinButton();
            this.label5 = new System.Windows.Forms.Label();
            this.grpWhenForbidden = new System.Windows.Forms.GroupBox();
            this.rdbRedirectPageNew = new DotNetSkin.SkinControls.SkinRadioButton();
            this.txtUrl = new System.Windows.Forms.TextBox();
            this.rdbNativeErrorNew = new DotNetSkin.SkinControls.SkinRadioButton();
            this.skinRadioButton4 = new DotNetSkin.SkinControls.SkinRadioButton();
            this.btnImport = new DotNetSkin.SkinControls.SkinButton();
            this.btnNetUpdate = new DotNetSkin.SkinControls.SkinButton();
            this.pnlOnlyAllowed = new System.Windows.Forms.Panel();
            this.btnNetUpdateSites = new DotNetSkin.SkinControls.SkinButton();
            this.btnExport = new DotNetSkin.SkinControls.SkinButton();
            this.btnApplyChanges = new DotNetSkin.SkinControls.SkinButton();
            this.openImportTextFile = new System.Windows.Forms.OpenFileDialog();
            this.saveExportTextFile = new System.Windows.Forms.SaveFileDialog();
            this.grpWhenForbidden.SuspendLayout();
            this.pnlOnlyAllowed.SuspendLayout();
            this.SuspendLayout();
            // 
            // balloonToolTip1
            // 
            this.balloonToolTip1.BackColor = System.Drawing.SystemColors.Info;
            this.balloonToolTip1.ForeColor = System.Drawing.SystemColors.InfoText;
            this.balloonToolTip1.Title = "";
            // 
            // chkEnabledUrls
            // 
            this.chkEnabledUrls.BackColor = System.Drawing.Color.Transparent;
            this.balloonToolTip1.SetBalloonText(this.chkEnabledUrls, null);
            this.chkEnabledUrls.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.chkEnabledUrls.ForeColor = System.Drawing.Color.Black;
            this.chkEnabledUrls.Location = new System.Drawing.Point(24, 344);
            this.chkEnabledUrls.Name = "chkEnabledUrls";
            this.chkEnabledUrls.Size = new System.Drawing.Size(216, 32);
            this.chkEnabledUrls.TabIndex = 0;
            this.chkEnabledUrls.Text = "Access to allowed sites only";
            this.chkEnabledUrls.CheckedChanged += new System.EventHandler(this.chkEnabledUrls_CheckedChanged);
            // 
            // lstAllowedSites
            // 
            this.balloonToolTip1.SetBalloonText(this.lstAllowedSites, null);
            this.lstAllowedSites.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.lstAllowedSites.Location = new System.Drawing.Point(24, 32);
            this.lstAllowedSites.Name = "lstAllowedSites";
            this.lstAllowedSites.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.lstAllowedSites.Size = new System.Drawing.Size(208, 264);
            this.lstAllowedSites.TabIndex = 1;
            // 
            // lblAllowedWebSites
            // 
            this.balloonToolTip1.SetBalloonText(this.lblAllowedWebSites, null);
            this.lblAllowedWebSites.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.lblAllowedWebSites.ForeColor = System.Drawing.Color.Black;
            this.lblAllowedWebSites.Location = new System.Drawing.Point(24, 16);
            this.lblAllowedWebSites.Name = "lblAllowedWebSites";
            this.lblAllowedWebSites.Size = new System.Drawing.Size(208, 16);
            this.lblAllowedWebSites.TabIndex = 2;
            this.lblAllowedWebSites.Text = "Allowed Web Sites";
            this.lblAllowedWebSites.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblForbiddenWebSites
            // 
            this.balloonToolTip1.SetBalloonText(this.lblForbiddenWebSites, null);
            this.lblForbiddenWebSites.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.lblForbiddenWebSites.ForeColor = System.Drawing.Color.Black;
            this.lblForbiddenWebSites.Location = new System.Drawing.Point(240, 8);
            this.lblForbiddenWebSites.Name = "lblForbiddenWebSites";
            this.lblForbiddenWebSites.Size = new System.Drawing.Size(208, 16);
            this.lblForbiddenWebSites.TabIndex = 4;
            this.lblForbiddenWebSites.Text = "Forbidden Web Sites";
            this.lblForbiddenWebSites.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lstRestrictedSites
            // 
            this.balloonToolTip1.SetBalloonText(this.lstRestrictedSites, null);
            this.lstRestrictedSites.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.lstRestrictedSites.Location = new System.Drawing.Point(240, 24);
            this.lstRestrictedSites.Name = "lstRestrictedSites";
            this.lstRestrictedSites.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.lstRestrictedSites.Size = new System.Drawing.Size(208, 264);
            this.lstRestrictedSites.TabIndex = 3;
            // 
            // lblForbiddenWords
            // 
            this.balloonToolTip1.SetBalloonText(this.lblForbiddenWords, null);
            this.lblForbiddenWords.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.lblForbiddenWords.ForeColor = System.Drawing.Color.Black;
            this.lblForbiddenWords.Location = new System.Drawing.Point(464, 8);
            this.lblForbiddenWords.Name = "lblForbiddenWords";
            this.lblForbiddenWords.Size = new System.Drawing.Size(208, 16);
            this.lblForbiddenWords.TabIndex = 6;
            this.lblForbiddenWords.Text = "Forbidden Words";
            this.lblForbiddenWords.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lstBlackList
            // 
            this.balloonToolTip1.SetBalloonText(this.lstBlackList, null);
            this.lstBlackList.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.lstBlackList.Location = new System.Drawing.Point(464, 24);
            this.lstBlackList.Name = "lstBlackList";
            this.lstBlackList.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.lstBlackList.Size = new System.Drawing.Size(208, 264);
            this.lstBlackList.TabIndex = 5;
            // 
            // btnAddEnabledSites
            // 
            this.balloonToolTip1.SetBalloonText(this.btnAddEnabledSites, null);
            this.btnAddEnabledSites.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.btnAddEnabledSites.Location = new System.Drawing.Point(24, 304);
            this.btnAddEnabledSites.Name = "btnAddEnabledSites";
            this.btnAddEnabledSites.Size = new System.Drawing.Size(75, 32);
            this.btnAddEnabledSites.TabIndex = 7;
            this.btnAddEnabledSites.Text = "Add";
            this.btnAddEnabledSites.Click += new System.EventHandler(this.btnAddEnabledSites_Click);
            // 
            // btnRemoveEnabledSites
            // 
            this.balloonToolTip1.SetBalloonText(this.btnRemoveEnabledSites, null);
            this.btnRemoveEnabledSites.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.btnRemoveEnabledSites.Location = new System.Drawing.Point(152, 304);
            this.btnRemoveEnabledSites.Name = "btnRemoveEnabledSites";
            this.btnRemoveEnabledSites.Size = new System.Drawing.Size(75, 32);
            this.btnRemoveEnabledSites.TabIndex = 8;
            this.btnRemoveEnabledSites.Text = "Remove";
            this.btnRemoveEnabledSites.Click += new System.EventHandler(this.btnRemoveEnabledSites_Click);
            // 
            // btnRemoveRestrictedSites
            // 
            this.balloonToolTip1.SetBalloonText(this.btnRemoveRestrictedSites, null);
            this.btnRemoveRestrictedSites.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.btnRemoveRestrictedSites.Location = new System.Drawing.Point(368, 296);
            this.btnRemoveRestrictedSites.Name = "btnRemoveRestrictedSites";
            this.btnRemoveRestrictedSites.Size = new System.Drawing.Size(75, 32);
            this.btnRemoveRestrictedSites.TabIndex = 10;
            this.btnRemoveRestrictedSites.Text = "Remove";
            this.btnRemoveRestrictedSites.Click += new System.EventHandler(this.btnRemoveRestrictedSites_Click);
            // 
            // btnAddRestrictedSites
            // 
            this.balloonToolTip1.SetBalloonText(this.btnAddRestrictedSites, null);
            this.btnAddRestrictedSites.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.btnAddRestrictedSites.Location = new System.Drawing.Point(248, 296);
            this.btnAddRestrictedSites.Name = "btnAddRestrictedSites";
            this.btnAddRestrictedSites.Size = new System.Drawing.Size(75, 32);
            this.btnAddRestrictedSites.TabIndex = 9;
            this.btnAddRestrictedSites.Text = "Add";
            this.btnAddRestrictedSites.Click += new System.EventHandler(this.btnAddRestrictedSites_Click);
            // 
            // btnRemoveKeywords
            // 
            this.balloonToolTip1.SetBalloonText(this.btnRemoveKeywords, null);
            this.btnRemoveKeywords.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.btnRemoveKeywords.Location = new System.Drawing.Point(592, 296);
            this.btnRemoveKeywords.Name = "btnRemoveKeywords";
            this.btnRemoveKeywords.Size = new System.Drawing.Size(75, 32);
            this.btnRemoveKeywords.TabIndex = 12;
            this.btnRemoveKeywords.Text = "Remove";
            this.btnRemoveKeywords.Click += new System.EventHandler(this.btnRemoveKeywords_Click);
            // 
            // btnAddRestrictedKeywords
            // 
            this.balloonToolTip1.SetBalloonText(this.btnAddRestrictedKeywords, null);
            this.btnAddRestrictedKeywords.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.btnAddRestrictedKeywords.Location = new System.Drawing.Point(464, 296);
            this.btnAddRestrictedKeywords.Name = "btnAddRestrictedKeywords";
            this.btnAddRestrictedKeywords.Size = new System.Drawing.Size(75, 32);
            this.btnAddRestrictedKeywords.TabIndex = 11;
            this.btnAddRestrictedKeywords.Text = "Add";
            this.btnAddRestrictedKeywords.Click += new System.EventHandler(this.btnAddRestrictedKeywords_Click);
            // 
            // label5
            // 
            this.balloonToolTip1.SetBalloonText(this.label5, null);
            this.label5.Location = new System.Drawing.Point(400, 26);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(100, 14);
            this.label5.TabIndex = 18;
            this.label5.Text = "sitesine yönlendir";
            // 
            // grpWhenForbidden
            // 
            this.balloonToolTip1.SetBalloonText(this.grpWhenForbidden, null);
            this.grpWhenForbidden.Controls.Add(this.rdbRedirectPageNew);
            this.grpWhenForbidden.Controls.Add(this.txtUrl);
            this.grpWhenForbidden.Controls.Add(this.rdbNativeErrorNew);
            this.grpWhenForbidden.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.grpWhenForbidden.Location = new System.Drawing.Point(16, 488);
            this.grpWhenForbidden.Name = "grpWhenForbidden";
            this.grpWhenForbidden.Size = new System.Drawing.Size(448, 80);
            this.grpWhenForbidden.TabIndex = 0;
            this.grpWhenForbidden.TabStop = false;
            this.grpWhenForbidden.Text = "When forbidden web site access is attempted";
            // 
            // rdbRedirectPageNew
            // 
            this.rdbRedirectPageNew.BackColor = System.Drawing.Color.Transparent;
            this.balloonToolTip1.SetBalloonText(this.rdbRedirectPageNew, null);
            this.rdbRedirectPageNew.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.rdbRedirectPageNew.Location = new System.Drawing.Point(8, 27);
            this.rdbRedirectPageNew.Name = "rdbRedirectPageNew";
            this.rdbRedirectPageNew.Size = new System.Drawing.Size(208, 24);
            this.rdbRedirectPageNew.TabIndex = 24;
            this.rdbRedirectPageNew.Text = "Redirect to web site";
            this.rdbRedirectPageNew.CheckedChanged += new System.EventHandler(this.rdRedirectPage_CheckedChanged);
            // 
            // txtUrl
            // 
            this.balloonToolTip1.SetBalloonText(this.txtUrl, null);
            this.txtUrl.Location = new System.Drawing.Point(216, 32);
            this.txtUrl.Name = "txtUrl";
            this.txtUrl.Size = new System.Drawing.Size(204, 22);
            this.txtUrl.TabIndex = 21;
            this.txtUrl.Text = "";
            this.txtUrl.TextChanged += new System.EventHandler(this.txtUrl_TextChanged);
            // 
            // rdbNativeErrorNew
            // 
            this.rdbNativeErrorNew.BackColor = System.Drawing.Color.Transparent;
            this.balloonToolTip1.SetBalloonText(this.rdbNativeErrorNew, null);
            this.rdbNativeErrorNew.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.rdbNativeErrorNew.Location = new System.Drawing.Point(8, 56);
            this.rdbNativeErrorNew.Name = "rdbNativeErrorNew";
            this.rdbNativeErrorNew.Size = new System.Drawing.Size(224, 16);
            this.rdbNativeErrorNew.TabIndex = 20;
            this.rdbNativeErrorNew.Text = "Display error page on forbidden sites.";
            this.rdbNativeErrorNew.CheckedChanged += new System.EventHandler(this.rdNativeError_CheckedChanged);
            // 
            // skinRadioButton4
            // 
            this.skinRadioButton4.BackColor = System.Drawing.Color.Transparent;
            this.balloonToolTip1.SetBalloonText(this.skinRadioButton4, null);
            this.skinRadioButton4.Location = new System.Drawing.Point(0, 0);
            this.skinRadioButton4.Name = "skinRadioButton4";
            this.skinRadioButton4.TabIndex = 0;
            this.skinRadioButton4.CheckedChanged += new System.EventHandler(this.rdRedirectPage_CheckedChanged);
            // 
            // btnImport
            // 
            this.balloonToolTip1.SetBalloonText(this.btnImport, null);
            this.btnImport.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.btnImport.Location = new System.Drawing.Point(464, 424);
            this.btnImport.Name = "btnImport";
            this.btnImport.Size = new System.Drawing.Size(208, 32);
            this.btnImport.TabIndex = 22;
            this.btnImport.Text = "Import word list from file...";
            this.btnImport.Click += new System.EventHandler(this.btnImport_Click);
            // 
            // btnNetUpdate
            // 
            this.balloonToolTip1.SetBalloonText(this.btnNetUpdate, null);
            this.btnNetUpdate.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.btnNetUpdate.Location = new System.Drawing.Point(464, 344);
            this.btnNetUpdate.Name = "btnNetUpdate";
            this.btnNetUpdate.Size = new System.Drawing.Size(208, 32);
            this.btnNetUpdate.TabIndex = 23;
            this.btnNetUpdate.Text = "Download forbidden words";
            this.btnNetUpdate.Click += new System.EventHandler(this.btnNetUpdate_Click);
            // 
            // pnlOnlyAllowed
            // 
            this.balloonToolTip1.SetBalloonText(this.pnlOnlyAllowed, null);
            this.pnlOnlyAllowed.Controls.Add(this.btnNetUpdateSites);
            this.pnlOnlyAllowed.Controls.Add(this.btnExport);
            this.pnlOnlyAllowed.Controls.Add(this.lblForbiddenWebSites);
            this.pnlOnlyAllowed.Controls.Add(this.lstRestrictedSites);
            this.pnlOnlyAllowed.Controls.Add(this.lblForbiddenWords);
            this.pnlOnlyAllowed.Controls.Add(this.lstBlackList);
            this.pnlOnlyAllowed.Controls.Add(this.btnNetUpdate);
            this.pnlOnlyAllowed.Controls.Add(this.btnRemoveRestrictedSites);
            this.pnlOnlyAllowed.Controls.Add(this.btnAddRestrictedSites);
            this.pnlOnlyAllowed.Controls.Add(this.btnRemoveKeywords);
            this.pnlOnlyAllowed.Controls.Add(this.btnAddRestrictedKeywords);
            this.pnlOnlyAllowed.Controls.Add(this.btnImport);
            this.pnlOnlyAllowed.Location = new System.Drawing.Point(8, 8);
            this.pnlOnlyAllowed.Name = "pnlOnlyAllowed";
            this.pnlOnlyAllowed.Size = new System.Drawing.Size(704, 464);
            this.pnlOnlyAllowed.TabIndex = 24;
            // 
            // btnNetUpdateSites
            // 
            this.balloonToolTip1.SetBalloonText(this.btnNetUpdateSites, null);
            this.btnNetUpdateSites.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.btnNetUpdateSites.Location = new System.Drawing.Point(248, 344);
            this.btnNetUpdateSites.Name = "btnNetUpdateSites";
            this.btnNetUpdateSites.Size = new System.Drawing.Size(208, 32);
            this.btnNetUpdateSites.TabIndex = 26;
            this.btnNetUpdateSites.Text = "Download forbidden sites";
            this.btnNetUpdateSites.Click += new System.EventHandler(this.btnNetUpdateSites_Click);
            // 
            // btnExport
            // 
            this.balloonToolTip1.SetBalloonText(this.btnExport, null);
            this.btnExport.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.btnExport.Location = new System.Drawing.Point(464, 384);
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new System.Drawing.Size(208, 32);
            this.btnExport.TabIndex = 24;
            this.btnExport.Text = "Export word list to file...";
            this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
            // 
            // btnApplyChanges
            // 
            this.balloonToolTip1.SetBalloonText(this.btnApplyChanges, null);
            this.btnApplyChanges.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.btnApplyChanges.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnApplyChanges.Location = new System.Drawing.Point(472, 496);
            this.btnApplyChanges.Name = "btnApplyChanges";
            this.btnApplyChanges.Size = new System.Drawing.Size(240, 72);
            this.btnApplyChanges.TabIndex = 25;
            this.btnApplyChanges.Text = "Apply Changes";
            this.btnApplyChanges.Click += new System.EventHandler(this.btnApplyChanges_Click);
            // 
            // openImportTextFile
            // 
            this.openImportTextFile.Filter = "(*.txt)|*.txt";
            // 
            // saveExportTextFile
            // 
            this.saveExportTextFile.Filter = "(*.txt)|*.txt";
            // 
            // InternetSettings
            // 
            this.BackColor = System.Drawing.Color.LightGray;
            this.balloonToolTip1.SetBalloonText(this, null);
            this.Controls.Add(this.btnApplyChanges);
            this.Controls.Add(this.chkEnabledUrls);
            this.Controls.Add(this.grpWhenForbidden);
            this.Controls.Add(this.btnRemoveEnabledSites);
            this.Controls.Add(this.btnAddEnabledSites);
            this.Controls.Add(this.lblAllowedWebSites);
            this.Controls.Add(this.lstAllowedSites);
            this.Controls.Add(this.pnlOnlyAllowed);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.Name = "InternetSettings";
            this.Size = new System.Drawing.Size(724, 584);
            this.grpWhenForbidden.ResumeLayout(false);
            this.pnlOnlyAllowed.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

		private System.ComponentModel.Container components = null;
		
		/// <summary>
		/// InitializeComponent must run first, because SetParameters sets controls whose
		/// CheckedChanged and TextChanged handlers are wired there. Those handlers therefore run
		/// during construction.
		/// </summary>
		public InternetSettings()
		{
			InitializeComponent();
			SetParameters();
		}

		/// <summary>
		/// Setting this raises txtUrl_TextChanged, so assigning a URL from outside marks the
		/// settings dirty.
		/// </summary>
		public string NavigateUrl
		{
			get {return txtUrl.Text;}	
			set 
            { 
                txtUrl.Text = value;
            }
		}

        /// <summary>
        /// True from any ToggleApplyChangesIcon(true) until a later ToggleApplyChangesIcon(false),
        /// which comes from LoadRedirectUrl or from a confirmed window close.
        /// </summary>
        public bool IsSettingsDirty { get { return btnApplyChanges.Image != null; } }

        /// <summary>
        /// Balloon texts are assigned before Localization.Localize is handed the control.
        /// </summary>
        public void Localize()
        {
            this.SetToolTips();

            Localization.Localize(this);    
        }

        // set the tooltip texts using resource strings.
        private void SetToolTips()
        {
            // The designer gave every control a null balloon text; the real texts are looked up
            // here through Resource.Get each time Localize runs.
            balloonToolTip1.SetBalloonText(this.btnApplyChanges, Resource.Get("ToolTip.ApplyChanges"));
            balloonToolTip1.SetBalloonText(this.chkEnabledUrls, Resource.Get("ToolTip.AllowedSitesOnly"));
            balloonToolTip1.SetBalloonText(this.lstAllowedSites, Resource.Get("ToolTip.AllowedWebSites"));
            balloonToolTip1.SetBalloonText(this.lstRestrictedSites, Resource.Get("ToolTip.ForbiddenWebSites"));
            balloonToolTip1.SetBalloonText(this.lstBlackList, Resource.Get("ToolTip.ForbiddenWords"));
            balloonToolTip1.SetBalloonText(this.txtUrl, Resource.Get("ToolTip.RedirectUrl"));
            balloonToolTip1.SetBalloonText(this.rdbRedirectPageNew, Resource.Get("ToolTip.RedirectDescription"));
            balloonToolTip1.SetBalloonText(this.rdbNativeErrorNew, Resource.Get("ToolTip.ErrorDescription"));
            balloonToolTip1.SetBalloonText(this.btnAddEnabledSites, Resource.Get("ToolTip.AddAllowedSite"));
            balloonToolTip1.SetBalloonText(this.btnRemoveEnabledSites, Resource.Get("ToolTip.RemoveAllowedSite"));
            balloonToolTip1.SetBalloonText(this.btnAddRestrictedSites, Resource.Get("ToolTip.AddForbiddenSite"));
            balloonToolTip1.SetBalloonText(this.btnRemoveRestrictedSites, Resource.Get("ToolTip.RemoveForbiddenSite"));
            balloonToolTip1.SetBalloonText(this.btnAddRestrictedKeywords, Resource.Get("ToolTip.AddForbiddenWord"));
            balloonToolTip1.SetBalloonText(this.btnRemoveKeywords, Resource.Get("ToolTip.RemoveForbiddenWord"));
            balloonToolTip1.SetBalloonText(this.btnNetUpdate, Resource.Get("ToolTip.DownloadForbiddenWordUpdate"));
            balloonToolTip1.SetBalloonText(this.btnNetUpdateSites, Resource.Get("ToolTip.DownloadForbiddenSiteUpdate"));
            balloonToolTip1.SetBalloonText(this.btnExport, Resource.Get("ToolTip.ExportWordList"));
            balloonToolTip1.SetBalloonText(this.btnImport, Resource.Get("ToolTip.ImportWordList"));
        }

		// get the previous selections by the user, and set them in the gui
		private void SetParameters()
		{
			// Set Checkbox
			chkEnabledUrls.Checked = (Configuration.GetParameterValue("AllowedSitesOnly") == "True");
            
			// Set Radio
			rdbRedirectPageNew.Checked = (Configuration.GetParameterValue("RedirectToPage") == "True");
			// Both radios are set from the same parameter, so a value other than "True" or "False"
			// leaves both unchecked. A change of Checked raises the handlers, which write the same
			// value back.
			rdbNativeErrorNew.Checked = (Configuration.GetParameterValue("RedirectToPage") == "False");

			// The redirect URL is loaded last; see LoadRedirectUrl for why its icon reset must
			// follow the text assignment.
			LoadBlackList();
			LoadAllowedList();
			LoadRestrictedList();
			LoadRedirectUrl();
		}

		// adds the restricted url list to the list box
		public void LoadRestrictedList()
		{
			// Expects a UrlList root with Url children, and shows one list-box entry per node in
			// file order. On any failure the message is shown and the box keeps whatever was added
			// before the error.
			try
			{
				lstRestrictedSites.Items.Clear();
                XmlDocument xmlDoc = Configuration.LoadConfigurationXmlDocument(ConfigurationFile.ForbiddenSites);
                XmlNodeList XMLUrlList = xmlDoc.SelectNodes("UrlList/Url");
                foreach (XmlNode UrlName in XMLUrlList) { lstRestrictedSites.Items.Add(UrlName.InnerText); }
			}
			catch (Exception e) 
			{ MessageBox.Show(e.Message);} 
		}

		// adds the allowed list to the listbox
		public void LoadAllowedList()
		{
			// Same shape as LoadRestrictedList, but reads the allowed-sites file.
			try
			{
				lstAllowedSites.Items.Clear();
                XmlDocument xmlDoc = Configuration.LoadConfigurationXmlDocument(ConfigurationFile.AllowedSites);
                XmlNodeList XMLUrlList = xmlDoc.SelectNodes("UrlList/Url");
			    foreach (XmlNode UrlName in XMLUrlList) { lstAllowedSites.Items.Add(UrlName.InnerText); }
			}
			catch(Exception e) { MessageBox.Show(e.Message); } 
		}

		// adds the black list to the list box
		private void LoadBlackList()
		{
			// Reads BlackList/Keyword nodes. It also refreshes the box after removals and
			// downloads.
			try
			{
				lstBlackList.Items.Clear();
                XmlDocument xmlDoc = Configuration.LoadConfigurationXmlDocument(ConfigurationFile.ForbiddenWords);
			    XmlNodeList XMLKeywordList = xmlDoc.SelectNodes("BlackList/Keyword");
			    foreach (XmlNode WebBlackListKeyword in XMLKeywordList) { lstBlackList.Items.Add(WebBlackListKeyword.InnerText); }
			}
			catch (Exception e) { MessageBox.Show(e.Message); } 
		}

		// set the redirect url from the saved parameters
		private void LoadRedirectUrl()
		{
			try
			{
                XmlDocument xmlDoc = Configuration.LoadConfigurationXmlDocument(ConfigurationFile.RedirectionUrl);
				// A missing Navigate/URL node makes SelectSingleNode return null, and the property
				// access then throws into the catch below.
				txtUrl.Text = xmlDoc.SelectSingleNode("Navigate/URL").InnerText;
                // Assigning txtUrl.Text above raised txtUrl_TextChanged, which turned the warning
                // icon on. Clearing it here keeps a freshly loaded URL from looking like an
                // unsaved edit.
                ToggleApplyChangesIcon(false);
			}
			catch(Exception e){MessageBox.Show(e.Message); }
		}

        /// <summary>
        /// Returns true only when the URL in the text box was written to the redirection file. A
        /// forbidden match or any exception returns false after a message.
        /// </summary>
        private bool SetRedirectUrl()
        {
            //Check each forbidden site to see that new redirect url is not in the forbidden list.
            try
            {
                foreach (string url in lstRestrictedSites.Items)
                {
                    if (txtUrl.Text.IndexOf(url) > -1)
                    {
                        MessageBox.Show(Resource.Get("Message.RedirectUrlRestricted"), Resource.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        // Puts the saved URL back into the box. As a side effect the warning icon
                        // is cleared.
                        LoadRedirectUrl();
                        return false;
                    }
                }
                XmlDocument xmlDoc = Configuration.LoadConfigurationXmlDocument(ConfigurationFile.RedirectionUrl);
                xmlDoc.SelectSingleNode("Navigate/URL").InnerText = txtUrl.Text;    

                // Only the URL text changes; the rest of the loaded document is saved back as it
                // was read.
                Configuration.SaveConfigurationXmlDocument(ConfigurationFile.RedirectionUrl, xmlDoc);
            }
            catch (Exception ex) { MessageBox.Show(ex.Message); return false; }
            return true;
        }

        /// <summary>
        /// Logs a blocked visit with no keyword, passing string.Empty for the keyword column.
        /// </summary>
        public void AddToBlockedList(InternetExplorer browser)
        {
            AddToBlockedList(browser, string.Empty);
        }

        // write the blocked information to the database
		public void AddToBlockedList(InternetExplorer browser, string blackKeyword)
		{
			try 
			{
				// The IP column is always written as an empty string here.
				string blockedIp = "";
				DbManager oMan = new DbManager();
				oMan.SetupConnection(Configuration.ConfigPath);
				// The four addParameters calls below follow the column order of the ? markers in
				// this statement.
				string insSQL = "insert into TBL_BLOCKEDINTERNETACTIVITIES (BLOCKEDURL,BLOCKEDIP,BLOCKDATE,BLACKKEYWORD) VALUES(?,?,?,?)";

				oMan.addParameters("@BLOCKEDURL", browser.LocationURL);
				oMan.addParameters("@BLOCKEDIP", blockedIp);
				oMan.addParameters("@BLOCKDATE", System.Data.DbType.Date, 0, System.DateTime.Now);
				oMan.addParameters("@BLACKKEYWORD", blackKeyword);

				// Any failure in setting up the connection or in the insert ends in the empty
				// catch, so callers never see an error from logging.
				oMan.ExecuteNonQuery(insSQL);
			}
			catch { /* leave empty */ }
        }

		// tells whether the parent already holds a child element with the given text
		private static bool ContainsChild(XmlNode parent, string name, string text)
		{
			// Compares whole InnerText with ordinal, case-sensitive equality: "Example.com" does
			// not match "example.com". The children are re-selected on every call.
			foreach (XmlNode child in parent.SelectNodes(name))
			{
				if (child.InnerText == text) return true;
			}
			return false;
		}

		// merge the downloaded forbidden sites into the local list
		private void DownloadForbiddenSiteUpdate()
		{
			try                    
			{
				XmlDocument xmlNet = Helper.GetTorlevelForbiddenSiteUpdate();
                XmlDocument xmlDoc = Configuration.LoadConfigurationXmlDocument(ConfigurationFile.ForbiddenSites);
				// Every child of the downloaded root is taken, whatever its element name, and
				// stored locally as a Url element.
				foreach(XmlNode siteNode in xmlNet.DocumentElement.ChildNodes)
				{
					string site = siteNode.InnerText;
					// Nodes appended on earlier passes are found by ContainsChild, so a site
					// listed twice in the download is added only once.
					if(!ContainsChild(xmlDoc.DocumentElement, "Url", site))
					{
						XmlNode newSite = xmlDoc.CreateElement("Url");
						newSite.InnerText = site;
						xmlDoc.DocumentElement.AppendChild(newSite);
					}
                }

                // The file is saved before the list is refilled, because LoadRestrictedList reads
                // from the file and not from this document.
                Configuration.SaveConfigurationXmlDocument(ConfigurationFile.ForbiddenSites, xmlDoc);

                LoadRestrictedList();
				MessageBox.Show(Resource.Get("Message.ForbiddenSitesDownloaded"), Resource.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);

                // A download or parse failure goes to the catch before this point. In that case
                // nothing is saved and the icon is unchanged.
                ToggleApplyChangesIcon(true);
			}
			catch{MessageBox.Show(Resource.Get("Message.CheckInternetConnection"));}
        }

		// merge the downloaded forbidden words into the local list
		private void DownloadForbiddenWordUpdate()
		{
			try                    
			{
                // The local file is loaded before the download here, the reverse of the site
                // update. A failure in either step leaves the file untouched.
                XmlDocument xmlDoc = Configuration.LoadConfigurationXmlDocument(ConfigurationFile.ForbiddenWords);
				XmlDocument xmlNet = Helper.GetTorlevelForbiddenKeywordUpdate();

                foreach (XmlNode keyNode in xmlNet.DocumentElement.ChildNodes)
                {
                    string key = keyNode.InnerText;
                    if (!ContainsChild(xmlDoc.DocumentElement, "Keyword", key))
                    {
                        XmlNode newKeyword = xmlDoc.CreateElement("Keyword");
                        newKeyword.InnerText = key;
                        xmlDoc.DocumentElement.AppendChild(newKeyword);
                    }
                }
                Configuration.SaveConfigurationXmlDocument(ConfigurationFile.ForbiddenWords, xmlDoc);

                LoadBlackList();
				MessageBox.Show(Resource.Get("Message.ForbiddenWordsDownloaded"), Resource.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);

                ToggleApplyChangesIcon(true);
			}
			catch{MessageBox.Show(Resource.Get("Message.CheckInternetConnection"));}
		}

		// ask the user, then close all the existing ie instances
		private bool CloseAllInternetExplorerWindows()
		{
			// Returns true only when the user answered Yes. Only then are the windows closed and
			// the warning icon cleared.
			if(MessageBox.Show(Resource.Get("Message.CloseAllExplorerWindows"),Resource.MessageBoxTitle,MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) 
            {
                Helper.CloseAllExplorerWindows();
				ToggleApplyChangesIcon(false);
                return true;
            }
            else
            {
                return false;
            }
		}

		#region Event Handlers
		private void btnAddRestrictedKeywords_Click(object sender, System.EventArgs e) 
		{
			// The dialog reports entries through the event, and the handler saves each one as it
			// arrives.
			InputBlackListForm oform = new InputBlackListForm(InputBlackListForm.InputType.BlackKeyword);
			//subscribe to the event
			oform.KeywordAdded += new InputBlackListForm.KeywordAddedEvent(formBW_KeywordAdded);
			oform.ShowDialog();
			// Disposed at once: under Mono, once it has shown a message box, the finalizers lay it
			// out again after its font is freed, which ends the program.
			oform.Dispose();
		}

		private void btnRemoveKeywords_Click(object sender, System.EventArgs e) 
		{
			// SelectedIndex is -1 exactly when nothing is selected. With MultiExtended it is the
			// first selected index.
			if (lstBlackList.SelectedIndex > -1)
			{
				if(MessageBox.Show(Resource.Get("Message.ConfirmForbiddenWordRemove"), Resource.MessageBoxTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) return;
				// Selected texts are copied out first, because LoadBlackList clears the box later
				// in this method.
				ArrayList words = new ArrayList();
				
				for(int i = 0; i < lstBlackList.SelectedItems.Count; i ++)
				{
					words.Add(lstBlackList.SelectedItems[i].ToString()); 
				}

                XmlDocument xmlDoc = Configuration.LoadConfigurationXmlDocument(ConfigurationFile.ForbiddenWords);
                XmlNodeList XMLKeywordList = xmlDoc.SelectNodes("BlackList/Keyword");
				// Walked from the end, so removing a node leaves the ones still to visit in place.
				for(int i = XMLKeywordList.Count - 1; i >= 0; i--)
				{
					XmlNode WebBlackListKeyword = XMLKeywordList[i];
					// Every node whose text equals a selected word is removed, including
					// duplicates present in the file.
					if(words.Contains(WebBlackListKeyword.InnerText))
					{
						xmlDoc.DocumentElement.RemoveChild(WebBlackListKeyword);
					}
				}
                Configuration.SaveConfigurationXmlDocument(ConfigurationFile.ForbiddenWords, xmlDoc);           

				// Refilled from the saved file, so the box shows exactly what was kept.
				this.LoadBlackList();
                ToggleApplyChangesIcon(true);
			}
			else
			{
				MessageBox.Show(Resource.Get("Message.ForbiddenWordNotSelected"), "Torlevel Parental Control", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void btnAddEnabledSites_Click(object sender, System.EventArgs e) 
		{
			InputBlackListForm oform = new InputBlackListForm(InputBlackListForm.InputType.AllowedSites);
			oform.AllowedSitesAdded += new InputBlackListForm.AllowedSitesAddedEvent(formBW_AllowedSitesAdded);
			oform.ShowDialog();
			// Disposed at once: under Mono, once it has shown a message box, the finalizers lay it
			// out again after its font is freed, which ends the program.
			oform.Dispose();
		}

		private void btnRemoveEnabledSites_Click(object sender, System.EventArgs e) 
		{
			if (lstAllowedSites.SelectedIndex > -1)
			{
				// Same steps as btnRemoveKeywords_Click, applied to the allowed-sites file.
				if(MessageBox.Show(Resource.Get("Message.ConfirmAllowedWebSiteRemove"), Resource.MessageBoxTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) return;
				ArrayList sites = new ArrayList();
				
				for(int i = 0; i < lstAllowedSites.SelectedItems.Count; i ++)
				{
					sites.Add(lstAllowedSites.SelectedItems[i].ToString()); 
				}

                XmlDocument xmlDoc = Configuration.LoadConfigurationXmlDocument(ConfigurationFile.AllowedSites);
				XmlNodeList XMLEnabledUrlList = xmlDoc.SelectNodes("UrlList/Url");
				// Walked from the end, so removing a node leaves the ones still to visit in place.
				for(int i = XMLEnabledUrlList.Count - 1; i >= 0; i--)
				{
					XmlNode UrlName = XMLEnabledUrlList[i];
					if(sites.Contains(UrlName.InnerText))
					{
						xmlDoc.DocumentElement.RemoveChild(UrlName);
					}
				}
                Configuration.SaveConfigurationXmlDocument(ConfigurationFile.AllowedSites, xmlDoc);           
			
				this.LoadAllowedList();
                ToggleApplyChangesIcon(true);
			}
			else
			{
				MessageBox.Show(Resource.Get("Message.AllowedWebSiteNotSelected"), Resource.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void btnAddRestrictedSites_Click(object sender, System.EventArgs e) 
		{
			InputBlackListForm oform = new InputBlackListForm(InputBlackListForm.InputType.RestrictedSites);
			oform.RestrictedSitesAdded += new InputBlackListForm.RestrictedSitesAddedEvent(formBW_RestrictedSitesAdded);
			oform.ShowDialog();
			// Disposed at once: under Mono, once it has shown a message box, the finalizers lay it
			// out again after its font is freed, which ends the program.
			oform.Dispose();
		}

		private void btnRemoveRestrictedSites_Click(object sender, System.EventArgs e) 
		{
			if (lstRestrictedSites.SelectedIndex > -1)
			{
				// Same steps as btnRemoveKeywords_Click, applied to the forbidden-sites file.
				if(MessageBox.Show(Resource.Get("Message.ConfirmForbiddenWebSiteRemove"), Resource.MessageBoxTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) return;
				ArrayList sites = new ArrayList();
				
				for(int i = 0; i < lstRestrictedSites.SelectedItems.Count; i ++)
				{
					sites.Add(lstRestrictedSites.SelectedItems[i].ToString()); 
				}

                XmlDocument xmlDoc = Configuration.LoadConfigurationXmlDocument(ConfigurationFile.ForbiddenSites);
				XmlNodeList XMLUrlList = xmlDoc.SelectNodes("UrlList/Url");
				// Walked from the end, so removing a node leaves the ones still to visit in place.
				for(int i = XMLUrlList.Count - 1; i >= 0; i--)
				{
					XmlNode UrlName = XMLUrlList[i];
					if(sites.Contains(UrlName.InnerText))
					{
						xmlDoc.DocumentElement.RemoveChild(UrlName);
					}
				}
                Configuration.SaveConfigurationXmlDocument(ConfigurationFile.ForbiddenSites, xmlDoc);           
			
				this.LoadRestrictedList();
                ToggleApplyChangesIcon(true);
			}
			else
			{
				MessageBox.Show(Resource.Get("Message.ForbiddenWebSiteNotSelected"), Resource.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		/// <summary>
		/// CheckedChanged fires on both check and uncheck. The Checked test makes only the newly
		/// selected radio write the parameter. skinRadioButton4 is wired here as well and also
		/// writes through this same test.
		/// </summary>
		private void rdRedirectPage_CheckedChanged(object sender, System.EventArgs e)
		{
			if(rdbRedirectPageNew.Checked) Configuration.SetParameterValue("RedirectToPage", "True");
		}
		private void rdNativeError_CheckedChanged(object sender, System.EventArgs e)
		{
			// Mirror of rdRedirectPage_CheckedChanged, writing "False".
			if(rdbNativeErrorNew.Checked) Configuration.SetParameterValue("RedirectToPage", "False");
		}

		private void chkEnabledUrls_CheckedChanged(object sender, System.EventArgs e)
		{
			// Saved immediately, not on Apply Changes, and without touching the warning icon.
			Configuration.SetParameterValue("AllowedSitesOnly", chkEnabledUrls.Checked ? "True" : "False");
			// With allowed-sites-only on, the forbidden lists are hidden because only the allowed
			// list matters in that mode.
			pnlOnlyAllowed.Visible = !chkEnabledUrls.Checked;
		}

		private void btnImport_Click(object sender, System.EventArgs e)
		{
			try
			{
				if(openImportTextFile.ShowDialog() == DialogResult.OK)
				
				{
					//collect existing keywords to skip duplicates
					ArrayList existingKeywords = new ArrayList();
                    XmlDocument xmlDoc = Configuration.LoadConfigurationXmlDocument(ConfigurationFile.ForbiddenWords);

                    XmlNodeList XMLKeywordList = xmlDoc.SelectNodes("BlackList/Keyword");
					foreach(XmlNode WebBlackListKeyword in XMLKeywordList)
					{
						// Known keywords are collected once from the saved file. Each line read from
						// the import is compared against this list and then joins it.
						if(!existingKeywords.Contains(WebBlackListKeyword.InnerText)) existingKeywords.Add(WebBlackListKeyword.InnerText);
					}
					
					//read from file
					StreamReader objReader = new StreamReader(openImportTextFile.FileName, Encoding.Default);
					// Each line is read raw without trimming, so an empty line becomes an empty
					// keyword, which is added at most once.
					string sLine = string.Empty;

					//search and add unique keywords
					while(objReader.Peek() >= 0)
					{
						sLine = objReader.ReadLine();
						// Example: with saved words "a" and "x", the lines "a", "b", "b" add only
						// "b". The first "b" joins existingKeywords, so the second is skipped.
						if(!existingKeywords.Contains(sLine))
						{
							XmlNode newKeyword = xmlDoc.CreateElement("Keyword");
							newKeyword.InnerText = sLine;
							xmlDoc.DocumentElement.AppendChild(newKeyword);

							// The box is appended to directly rather than reloaded, so it matches
							// the saved document.
							lstBlackList.Items.Add(sLine);
							existingKeywords.Add(sLine);
						}
					}

					objReader.Close();
                    
                    // Nothing is written until the whole file has been read, so a read error
                    // leaves the saved list unchanged.
                    Configuration.SaveConfigurationXmlDocument(ConfigurationFile.ForbiddenWords, xmlDoc);

					MessageBox.Show(Resource.Get("Message.ForbiddenWordsImported"), Resource.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);                    
                    ToggleApplyChangesIcon(true);
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(Resource.Get("Message.Exception") + ex.Message);
			}
		}

		private void btnExport_Click(object sender, System.EventArgs e)
		{
			try
			{
				if(saveExportTextFile.ShowDialog() == DialogResult.OK)
				{
					// Normal attributes are set before deleting, because File.Delete throws on a
					// read-only file.
					if (File.Exists(saveExportTextFile.FileName))
					{
						File.SetAttributes(saveExportTextFile.FileName, FileAttributes.Normal);
						File.Delete(saveExportTextFile.FileName);
					}
					FileStream fs = File.Create(saveExportTextFile.FileName);

					//write to file using StreamWriter
					StreamWriter objWriter = new StreamWriter(fs, Encoding.Default);
					// Exports the list box contents, one item per line in display order, in the
					// system default encoding used by Import.
					for(int i = 0; i < lstBlackList.Items.Count; i ++)
					{
						objWriter.WriteLine(lstBlackList.Items[i].ToString());
					}
					objWriter.Close();

					MessageBox.Show(Resource.Get("Message.ForbiddenWordsExported"), Resource.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(Resource.Get("Message.Exception") + ex.Message);
			}
		}

		/// <summary>
		/// The work, messages and error handling are all in DownloadForbiddenWordUpdate.
		/// </summary>
		private void btnNetUpdate_Click(object sender, System.EventArgs e)
		{
            DownloadForbiddenWordUpdate();
		}

		/// <summary>
		/// The work, messages and error handling are all in DownloadForbiddenSiteUpdate.
		/// </summary>
		private void btnNetUpdateSites_Click(object sender, System.EventArgs e)
		{
            DownloadForbiddenSiteUpdate();
        }

		//Add EnabledSites
		private void formBW_AllowedSitesAdded(string keyword)
		{
			try
			{
				// ListBox.Items.Contains uses string equality, so an exact repeat is ignored
				// silently, with no message and no icon change.
				if(lstAllowedSites.Items.Contains(keyword)) return;

				//check for conflict with restricted sites
				if(lstRestrictedSites.Items.Contains(keyword))
				{
					MessageBox.Show(Resource.Get("Message.AllowedRestricedConflict"), Resource.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}

				lstAllowedSites.Items.Add(keyword);
                XmlDocument xmlDoc = Configuration.LoadConfigurationXmlDocument(ConfigurationFile.AllowedSites);
                XmlNode newUrl = xmlDoc.CreateElement("Url");
                newUrl.InnerText = keyword;
                xmlDoc.DocumentElement.AppendChild(newUrl);

                Configuration.SaveConfigurationXmlDocument(ConfigurationFile.AllowedSites, xmlDoc);
                // The file is reloaded, extended by one Url and saved for each added site.
                ToggleApplyChangesIcon(true);
			}
			catch(Exception ex)
			{
				MessageBox.Show(Resource.Get("Message.Exception") + ex.Message);			
			}
		}

		//Add KeyWord
		private void formBW_KeywordAdded(string keyword)
		{
			try
			{
				// Exact duplicates are dropped without a message; unlike sites, words have no
				// conflict checks.
				if(lstBlackList.Items.Contains(keyword)) return;
				lstBlackList.Items.Add(keyword);

                XmlDocument xmlDoc = Configuration.LoadConfigurationXmlDocument(ConfigurationFile.ForbiddenWords);

				XmlNode newKeyword = xmlDoc.CreateElement("Keyword");
				newKeyword.InnerText = keyword;
				xmlDoc.DocumentElement.AppendChild(newKeyword);

                Configuration.SaveConfigurationXmlDocument(ConfigurationFile.ForbiddenWords, xmlDoc);
                ToggleApplyChangesIcon(true);
			}
			catch(Exception ex)
			{
				MessageBox.Show(Resource.Get("Message.Exception") + ex.Message);
			}
		}

		//Adds the restricted sites
		private void formBW_RestrictedSitesAdded(string keyword)
		{
			try
			{
				// The forbidden-site list is checked first, then the allowed-site list, then the
				// redirect URL; the first match stops the add.
				if(lstRestrictedSites.Items.Contains(keyword)) return;

				//check for conflict with allowed sites
				if(lstAllowedSites.Items.Contains(keyword))
				{
					MessageBox.Show(Resource.Get("Message.AllowedRestricedConflict"), Resource.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}

				//check for conflict with redirect url site
				if(txtUrl.Text.IndexOf(keyword) > -1)
				{
					MessageBox.Show(Resource.Get("Message.RedirectUrlRestricted"), Resource.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}

				lstRestrictedSites.Items.Add(keyword);

                XmlDocument xmlDoc = Configuration.LoadConfigurationXmlDocument(ConfigurationFile.ForbiddenSites);  
                XmlNode newUrl = xmlDoc.CreateElement("Url");
                newUrl.InnerText = keyword;
                xmlDoc.DocumentElement.AppendChild(newUrl);

                Configuration.SaveConfigurationXmlDocument(ConfigurationFile.ForbiddenSites, xmlDoc);
                ToggleApplyChangesIcon(true);
			}
			catch(Exception ex)
			{
				MessageBox.Show(Resource.Get("Message.Exception") + ex.Message);			
			}
		}
        public void ApplyChanges()
        {
            // The redirect URL is saved before the prompt, so it is stored even when the user
            // declines to close the browser windows. In that case the warning icon stays on. A
            // rejected URL has been reported, so the windows still close for the lists but no
            // success follows.
            bool redirectUrlSaved = this.SetRedirectUrl();
            // The && evaluates the prompt first, so the user is asked even when the URL was
            // rejected. Swapping the operands would skip the prompt in that case.
            if (CloseAllInternetExplorerWindows() && redirectUrlSaved) MessageBox.Show(Resource.Get("Message.SaveSuccessfull"), Resource.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
		private void btnApplyChanges_Click(object sender, System.EventArgs e)
		{
            // The public ApplyChanges performs the same steps when called from outside.
            ApplyChanges();
        }
        private void ToggleApplyChangesIcon(bool displayIcon)
        {
            // The previous image is held so it can be disposed only after the button no longer
            // refers to it.
            Image oldImage = this.btnApplyChanges.Image;
            if (!displayIcon)
            {
                this.btnApplyChanges.Image = null;
            }
            else
            {
                // A fresh image is read from the images folder under the startup path on every
                // call. If the file is missing, Image.FromFile throws to the caller.
                Image redFlag = Image.FromFile(Path.Combine(Application.StartupPath, "images", "warning.gif"));
                this.btnApplyChanges.Image = redFlag; // display a warning flag
            }
            // Each call replaces the image, including with a new copy of the same file, so
            // disposing the old one keeps image handles from piling up.
            if (oldImage != null) oldImage.Dispose();
        }
        #endregion

        /// <summary>
        /// Runs for typing and for every assignment from code, such as NavigateUrl and
        /// LoadRedirectUrl.
        /// </summary>
        private void txtUrl_TextChanged(object sender, EventArgs e)
        {
            ToggleApplyChangesIcon(true);
        }
    }
}
