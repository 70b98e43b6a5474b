/*
 * A settings panel for a parental control program ties checkboxes to per-user Windows policy
 * values and saved parameters, and switches the display language. SetCheckBoxes loads the saved
 * parameters into the checkboxes and replays their handlers so the registry matches them. The
 * Find, Run, drives and home page handlers write a policy value under HKEY_CURRENT_USER, broadcast
 * WM_WININICHANGE, then record the choice. The waiting form appears only after Localize has run.
 * Changing the language stores the locale and asks the hosting frmMain to relocalize.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Configuration;
using Microsoft.Win32;
using DotNetSkin.SkinControls;
using CustomTooltip;
using Torlevel.Gozcu.Common;
using System.Globalization;

namespace Torlevel.Gozcu
{
	/// <summary>
	/// Summary description for SystemSetup.
	/// </summary>
	public class SystemSetup : System.Windows.Forms.UserControl
	{
		private DotNetSkin.SkinControls.SkinCheckBox chkFindEnabled;
		private DotNetSkin.SkinControls.SkinCheckBox chkRunEnabled;
		private DotNetSkin.SkinControls.SkinCheckBox chkShowDrives;
		private DotNetSkin.SkinControls.SkinCheckBox chkApplicationSetup;
		private DotNetSkin.SkinControls.SkinCheckBox chkChangeHomePage;
		private DotNetSkin.SkinControls.SkinButton btnCheckForUpdates;
		private DotNetSkin.SkinControls.SkinButton btnRegisterOnline;
		private CustomTooltip.BalloonToolTip balloonToolTip1;
		private System.Windows.Forms.Label lblGozcuLanguage;
		private System.Windows.Forms.ComboBox cboLanguage;
		private DotNetSkin.SkinControls.SkinCheckBox chkTimeSync;
		private DotNetSkin.SkinControls.SkinButton btnTechnicalSupport;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Shown during registry writes; it stays null until Localize runs, so writes made before
		/// that show no waiting form.
		/// </summary>
		private Waiting frmWaiting = null;

		public SystemSetup()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// Runs after InitializeComponent because it fills cboLanguage. The SelectedIndex
			// changes it makes raise cboLanguage_SelectedIndexChanged, which does nothing here
			// because the control has no parent form yet.
			FillLanguageDropDown();
		}

		private void SetToolTips()
		{
			this.balloonToolTip1.SetBalloonText(this.chkTimeSync, Resource.Get("ToolTip.TimeSync"));
			this.balloonToolTip1.SetBalloonText(this.chkApplicationSetup, Resource.Get("ToolTip.ApplicationSetup"));
			this.balloonToolTip1.SetBalloonText(this.chkChangeHomePage, Resource.Get("ToolTip.ChangeHomePage"));
			this.balloonToolTip1.SetBalloonText(this.chkFindEnabled, Resource.Get("ToolTip.FindEnabled"));
			this.balloonToolTip1.SetBalloonText(this.chkRunEnabled, Resource.Get("ToolTip.RunEnabled"));
			this.balloonToolTip1.SetBalloonText(this.chkShowDrives, Resource.Get("ToolTip.ShowDrives"));
			this.balloonToolTip1.SetBalloonText(this.btnCheckForUpdates, Resource.Get("ToolTip.CheckForUpdates"));
			this.balloonToolTip1.SetBalloonText(this.btnRegisterOnline, Resource.Get("ToolTip.Register"));
		}

		private void FillLanguageDropDown()
		{
			LanguageItem tr = new LanguageItem(new CultureInfo("tr-TR"));
			cboLanguage.Items.Add(tr);

			LanguageItem us = new LanguageItem(new CultureInfo("en-US"));
			cboLanguage.Items.Add(us);

			// Defaults to the first entry, Turkish, so a saved locale matching neither item still
			// leaves a selection.
			cboLanguage.SelectedIndex = 0;

			// The locale the program runs in (en-US while none is saved) is the one shown.
			string LocaleValue = Common.Configuration.GetLocale();

			for (int i = 0; i < cboLanguage.Items.Count; i++)
			{
				LanguageItem item = (LanguageItem)cboLanguage.Items[i];
				// Exact, case-sensitive match of the culture name, e.g. "en-US", against the
				// stored string.
				if (item.Culture.ToString() == LocaleValue)
				{
					cboLanguage.SelectedIndex = i;
				}
			}
		}

		public void Localize()
		{
			SetToolTips();
			// A new waiting form is made on each call; from here on, registry writes show it.
			frmWaiting = new Waiting();
			Localization.Localize(this);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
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
			this.chkFindEnabled = new DotNetSkin.SkinControls.SkinCheckBox();
			this.chkRunEnabled = new DotNetSkin.SkinControls.SkinCheckBox();
			this.chkShowDrives = new DotNetSkin.SkinControls.SkinCheckBox();
			this.chkApplicationSetup = new DotNetSkin.SkinControls.SkinCheckBox();
			this.btnCheckForUpdates = new DotNetSkin.SkinControls.SkinButton();
			this.btnRegisterOnline = new DotNetSkin.SkinControls.SkinButton();
			this.chkChangeHomePage = new DotNetSkin.SkinControls.SkinCheckBox();
			this.balloonToolTip1 = new CustomTooltip.BalloonToolTip();
			this.lblGozcuLanguage = new System.Windows.Forms.Label();
			this.cboLanguage = new System.Windows.Forms.ComboBox();
			this.chkTimeSync = new DotNetSkin.SkinControls.SkinCheckBox();
			this.btnTechnicalSupport = new DotNetSkin.SkinControls.SkinButton();
			this.SuspendLayout();
			// 
			// chkFindEnabled
			// 
			this.chkFindEnabled.BackColor = System.Drawing.Color.Transparent;
			this.balloonToolTip1.SetBalloonText(this.chkFindEnabled, null);
			this.chkFindEnabled.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(162)));
			this.chkFindEnabled.Location = new System.Drawing.Point(104, 200);
			this.chkFindEnabled.Name = "chkFindEnabled";
			this.chkFindEnabled.Size = new System.Drawing.Size(552, 24);
			this.chkFindEnabled.TabIndex = 0;
			this.chkFindEnabled.Text = "Search Enabled";
			this.chkFindEnabled.CheckedChanged += new System.EventHandler(this.chkFindEnabled_CheckedChanged);
			// 
			// chkRunEnabled
			// 
			this.chkRunEnabled.BackColor = System.Drawing.Color.Transparent;
			this.balloonToolTip1.SetBalloonText(this.chkRunEnabled, null);
			this.chkRunEnabled.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(162)));
			this.chkRunEnabled.Location = new System.Drawing.Point(104, 240);
			this.chkRunEnabled.Name = "chkRunEnabled";
			this.chkRunEnabled.Size = new System.Drawing.Size(552, 24);
			this.chkRunEnabled.TabIndex = 1;
			this.chkRunEnabled.Text = "Start -> Run Enabled";
			this.chkRunEnabled.CheckedChanged += new System.EventHandler(this.chkRunEnabled_CheckedChanged);
			// 
			// chkShowDrives
			// 
			this.chkShowDrives.BackColor = System.Drawing.Color.Transparent;
			this.balloonToolTip1.SetBalloonText(this.chkShowDrives, null);
			this.chkShowDrives.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(162)));
			this.chkShowDrives.Location = new System.Drawing.Point(104, 280);
			this.chkShowDrives.Name = "chkShowDrives";
			this.chkShowDrives.Size = new System.Drawing.Size(552, 24);
			this.chkShowDrives.TabIndex = 3;
			this.chkShowDrives.Text = "Disk Drives Enabled";
			this.chkShowDrives.CheckedChanged += new System.EventHandler(this.chkShowDrives_CheckedChanged);
			// 
			// chkApplicationSetup
			// 
			this.chkApplicationSetup.BackColor = System.Drawing.Color.Transparent;
			this.balloonToolTip1.SetBalloonText(this.chkApplicationSetup, null);
			this.chkApplicationSetup.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(162)));
			this.chkApplicationSetup.Location = new System.Drawing.Point(104, 40);
			this.chkApplicationSetup.Name = "chkApplicationSetup";
			this.chkApplicationSetup.Size = new System.Drawing.Size(552, 24);
			this.chkApplicationSetup.TabIndex = 8;
			this.chkApplicationSetup.Text = "Application Setup Enabled";
			this.chkApplicationSetup.Visible = false;
			this.chkApplicationSetup.CheckedChanged += new System.EventHandler(this.chkApplicationSetup_CheckedChanged);
			// 
			// btnCheckForUpdates
			// 
			this.balloonToolTip1.SetBalloonText(this.btnCheckForUpdates, null);
			this.btnCheckForUpdates.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(162)));
			this.btnCheckForUpdates.Location = new System.Drawing.Point(464, 504);
			this.btnCheckForUpdates.Name = "btnCheckForUpdates";
			this.btnCheckForUpdates.Size = new System.Drawing.Size(232, 32);
			this.btnCheckForUpdates.TabIndex = 9;
			this.btnCheckForUpdates.Text = "Check for Updates";
			this.btnCheckForUpdates.Click += new System.EventHandler(this.btnCheckForUpdates_Click);
			// 
			// btnRegisterOnline
			// 
			this.balloonToolTip1.SetBalloonText(this.btnRegisterOnline, null);
			this.btnRegisterOnline.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(162)));
			this.btnRegisterOnline.Location = new System.Drawing.Point(464, 544);
			this.btnRegisterOnline.Name = "btnRegisterOnline";
			this.btnRegisterOnline.Size = new System.Drawing.Size(232, 32);
			this.btnRegisterOnline.TabIndex = 10;
			this.btnRegisterOnline.Text = "Register Online";
			this.btnRegisterOnline.Click += new System.EventHandler(this.btnRegisterOnline_Click);
			// 
			// chkChangeHomePage
			// 
			this.chkChangeHomePage.BackColor = System.Drawing.Color.Transparent;
			this.balloonToolTip1.SetBalloonText(this.chkChangeHomePage, null);
			this.chkChangeHomePage.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(162)));
			this.chkChangeHomePage.Location = new System.Drawing.Point(104, 72);
			this.chkChangeHomePage.Name = "chkChangeHomePage";
			this.chkChangeHomePage.Size = new System.Drawing.Size(552, 24);
			this.chkChangeHomePage.TabIndex = 11;
			this.chkChangeHomePage.Text = "Home Page Selection Enabled";
			this.chkChangeHomePage.Visible = false;
			this.chkChangeHomePage.CheckedChanged += new System.EventHandler(this.chkChangeHomePage_CheckedChanged);
			// 
			// balloonToolTip1
			// 
			this.balloonToolTip1.BackColor = System.Drawing.SystemColors.Info;
			this.balloonToolTip1.ForeColor = System.Drawing.SystemColors.InfoText;
			this.balloonToolTip1.Title = "";
			// 
			// lblGozcuLanguage
			// 
			this.balloonToolTip1.SetBalloonText(this.lblGozcuLanguage, null);
			this.lblGozcuLanguage.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(162)));
			this.lblGozcuLanguage.Location = new System.Drawing.Point(104, 336);
			this.lblGozcuLanguage.Name = "lblGozcuLanguage";
			this.lblGozcuLanguage.Size = new System.Drawing.Size(552, 23);
			this.lblGozcuLanguage.TabIndex = 12;
			this.lblGozcuLanguage.Text = "Torlevel Parental Control Language";
			// 
			// cboLanguage
			// 
			this.balloonToolTip1.SetBalloonText(this.cboLanguage, null);
			this.cboLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboLanguage.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(162)));
			this.cboLanguage.Location = new System.Drawing.Point(112, 368);
			this.cboLanguage.Name = "cboLanguage";
			this.cboLanguage.Size = new System.Drawing.Size(328, 31);
			this.cboLanguage.TabIndex = 13;
			this.cboLanguage.SelectedIndexChanged += new System.EventHandler(this.cboLanguage_SelectedIndexChanged);
			// 
			// chkTimeSync
			// 
			this.chkTimeSync.BackColor = System.Drawing.Color.Transparent;
			this.balloonToolTip1.SetBalloonText(this.chkTimeSync, null);
			this.chkTimeSync.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(162)));
			this.chkTimeSync.Location = new System.Drawing.Point(104, 160);
			this.chkTimeSync.Name = "chkTimeSync";
			this.chkTimeSync.Size = new System.Drawing.Size(552, 24);
			this.chkTimeSync.TabIndex = 14;
			this.chkTimeSync.Text = "Time Synchronization Enabled";
			this.chkTimeSync.CheckedChanged += new System.EventHandler(this.chkTimeSync_CheckedChanged);
			// 
			// btnTechnicalSupport
			// 
			this.balloonToolTip1.SetBalloonText(this.btnTechnicalSupport, null);
			this.btnTechnicalSupport.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(162)));
			this.btnTechnicalSupport.Location = new System.Drawing.Point(464, 464);
			this.btnTechnicalSupport.Name = "btnTechnicalSupport";
			this.btnTechnicalSupport.Size = new System.Drawing.Size(232, 32);
			this.btnTechnicalSupport.TabIndex = 15;
			this.btnTechnicalSupport.Text = "Technical Support";
			this.btnTechnicalSupport.Click += new System.EventHandler(this.btnTechnicalSupport_Click);
			// 
			// SystemSetup
			// 
			this.BackColor = System.Drawing.Color.LightGray;
			this.balloonToolTip1.SetBalloonText(this, null);
			this.Controls.Add(this.btnTechnicalSupport);
			this.Controls.Add(this.chkTimeSync);
			this.Controls.Add(this.cboLanguage);
			this.Controls.Add(this.lblGozcuLanguage);
			this.Controls.Add(this.chkChangeHomePage);
			this.Controls.Add(this.btnRegisterOnline);
			this.Controls.Add(this.btnCheckForUpdates);
			this.Controls.Add(this.chkApplicationSetup);
			this.Controls.Add(this.chkShowDrives);
			this.Controls.Add(this.chkRunEnabled);
			this.Controls.Add(this.chkFindEnabled);
			this.Name = "SystemSetup";
			this.Size = new System.Drawing.Size(724, 640);
			this.ResumeLayout(false);

		}
		#endregion

		public void SetCheckBoxes()
		{
			// Only "True" counts as checked; a missing or other value gives unchecked. TimeSync
			// gets no replayed handler, since its handler only saves the parameter back.
			chkTimeSync.Checked =
				(Common.Configuration.GetParameterValue("TimeSync") == "True");

			chkFindEnabled.Checked =
				(Common.Configuration.GetParameterValue("FindEnabled") == "True");
			// Setting Checked raises CheckedChanged only when the value changes. The handler is
			// called directly so the policy is rewritten from the saved value even when the box
			// was already in that state; when it did change, the handler runs twice.
			chkFindEnabled_CheckedChanged(null, EventArgs.Empty);

			chkRunEnabled.Checked =
				(Common.Configuration.GetParameterValue("RunEnabled") == "True");
			chkRunEnabled_CheckedChanged(null, EventArgs.Empty);

			chkShowDrives.Checked =
				(Common.Configuration.GetParameterValue("ShowDrives") == "True");
			chkShowDrives_CheckedChanged(null, EventArgs.Empty);
		}

		/// <summary>
		/// Value checked ise 0; Value checked degilse 1 ekler.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="valueChecked"></param>
		/// <param name="registryPath"></param>
		/// <returns>False when the write failed; the caller then leaves the setting unsaved, as for the drives.</returns>
		private bool SetRegistryValue(string key, bool valueChecked, string registryPath)
		{
			try
			{
				if (frmWaiting != null)
				{
					frmWaiting.Show();
					frmWaiting.Refresh();
				}

				// Created when missing: a new profile has no policy keys yet.
				RegistryKey rp = Registry.CurrentUser.CreateSubKey(registryPath);
				// Inverse mapping: a checked box clears the restriction. For example,
				// chkRunEnabled checked writes NoRun = 0, and unchecked writes NoRun = 1.
				if (valueChecked == true)
				{
					rp.SetValue(key, 0);  // kaldirir
				}
				else
				{
					rp.SetValue(key, 1);  // ekler
				}
				rp.Close();

				IntPtr REFRESH_PARAM = new IntPtr(0);
				IntPtr HWND_BROADCAST = new IntPtr(0xFFFF);
				// Broadcasting WM_WININICHANGE to all top-level windows lets running programs
				// reread the changed settings.
				Helper.SendMessage(HWND_BROADCAST, Helper.WM_WININICHANGE, 0, REFRESH_PARAM);

				if (frmWaiting != null)
				{
					frmWaiting.Hide();
				}
			}
			catch (Exception ex)
			{
				// Any failure, including creating the key, hides the waiting form and reports the
				// message. The false return stops the caller before it saves the parameter.
				if (frmWaiting != null) frmWaiting.Hide();
				MessageBox.Show(Resource.Get("Message.Exception") + ex.Message);
				return false;
			}
			return true;
		}

		private void chkFindEnabled_CheckedChanged(object sender, System.EventArgs e)
		{
			// The parameter is saved only after the policy write succeeds, so the saved setting
			// and the registry stay in step.
			if (!SetRegistryValue("NoFind", chkFindEnabled.Checked, "Software\\Microsoft\\Windows\\CurrentVersion\\Policies\\Explorer")) return;
			string booleanToString = (chkFindEnabled.Checked == true) ? "True" : "False";
			Common.Configuration.SetParameterValue("FindEnabled", booleanToString);
		}

		private void chkRunEnabled_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!SetRegistryValue("NoRun", chkRunEnabled.Checked, "Software\\Microsoft\\Windows\\CurrentVersion\\Policies\\Explorer")) return;
			string booleanToString = (chkRunEnabled.Checked == true) ? "True" : "False";
			Common.Configuration.SetParameterValue("RunEnabled", booleanToString);
		}

		/// <summary>
		/// Repeats SetRegistryValue's steps inline with a different restriction value. Unlike the
		/// other handlers, it saves the parameter before the broadcast, so a failed broadcast still
		/// leaves the parameter saved.
		/// </summary>
		private void chkShowDrives_CheckedChanged(object sender, System.EventArgs e)
		{
			try
			{
				if (frmWaiting != null)
				{
					frmWaiting.Show();
					frmWaiting.Refresh();
				}

				RegistryKey rp = Registry.CurrentUser.CreateSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Policies\\Explorer");
				if (chkShowDrives.Checked == true)
				{
					rp.SetValue("NoDrives", 0);	// kaldirir
				}
				else
				{
					rp.SetValue("NoDrives", 67108863);	// ekler
				}
				rp.Close();

				string booleanToString = (chkShowDrives.Checked == true) ? "True" : "False";
				Common.Configuration.SetParameterValue("ShowDrives", booleanToString);

				IntPtr REFRESH_PARAM = new IntPtr(0);
				IntPtr HWND_BROADCAST = new IntPtr(0xFFFF);
				Helper.SendMessage(HWND_BROADCAST, Helper.WM_WININICHANGE, 0, REFRESH_PARAM);

				if (frmWaiting != null)
				{
					frmWaiting.Hide();
				}
			}
			catch (Exception ex)
			{
				if (frmWaiting != null) frmWaiting.Hide();
				MessageBox.Show(Resource.Get("Message.Exception") + ex.Message);
			}
		}

		/// <summary>
		/// No registry value is written; only the parameter is saved. InitializeComponent hides
		/// this box, so the handler runs only if the box is shown or set in code.
		/// </summary>
		private void chkApplicationSetup_CheckedChanged(object sender, System.EventArgs e)
		{
			string booleanToString = (chkApplicationSetup.Checked == true) ? "True" : "False";
			Common.Configuration.SetParameterValue("SetupProgram", booleanToString);
		}

		private void chkChangeHomePage_CheckedChanged(object sender, System.EventArgs e)
		{
			// Opened read-only just to test whether the Internet Explorer policy key exists.
			RegistryKey rp = Registry.CurrentUser.OpenSubKey("Software\\Policies\\Microsoft\\Internet Explorer");
			if (rp == null)
			{
				// When the key is missing, the parent is opened writable to create it together
				// with its Control Panel subkey, where SetRegistryValue writes HomePage.
				RegistryKey policies = Registry.CurrentUser.OpenSubKey("Software\\Policies\\Microsoft", true);
				rp = policies.CreateSubKey("Internet Explorer");
				policies.Close();
				rp.CreateSubKey("Control Panel").Close();
			}
			rp.Close();

			if (!SetRegistryValue("HomePage", chkChangeHomePage.Checked, "Software\\Policies\\Microsoft\\Internet Explorer\\Control Panel")) return;
			string booleanToString = (chkChangeHomePage.Checked == true) ? "True" : "False";
			Common.Configuration.SetParameterValue("ChangeHomePage", booleanToString);
		}

		private void btnCheckForUpdates_Click(object sender, System.EventArgs e)
		{
			frmUpdater frmUpdate = new frmUpdater();
			frmUpdate.ShowDialog();
			// ShowDialog does not dispose the form when it closes, so it is disposed here.
			frmUpdate.Dispose();
		}

		#region Language Related

		/// <summary>
		/// Combo box entry wrapping a culture: the box displays ToString, and the handlers read
		/// Culture.
		/// </summary>
		private class LanguageItem
		{
			private System.Globalization.CultureInfo _culture;

			public System.Globalization.CultureInfo Culture
			{
				get { return _culture; }
				set { _culture = value; }
			}
            
			public LanguageItem(System.Globalization.CultureInfo culture)
			{
				this.Culture = culture;
			}

			public override string ToString()
			{
				string cultureDisplayName = string.Empty;

				// Display names are fixed by two-letter language code; any other language shows as
				// an empty string.
				switch (Culture.TwoLetterISOLanguageName)
				{
					case "tr":
						cultureDisplayName = "Türkçe";
						break;
					case "en":
						cultureDisplayName = "English";
						break;					
				}

				return cultureDisplayName;
			}
		}


		private void cboLanguage_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Null while the constructor fills the list, so nothing is saved during startup.
			if (this.ParentForm != null)
			{
				// Opened writable but not created: if the Torlevel key is absent, the locale is
				// not saved, yet the parent still relocalizes.
				RegistryKey rg = Registry.CurrentUser.OpenSubKey("Software\\Torlevel", true);
				if (rg != null)
				{
					rg.SetValue("Torlevel.Gozcu.Locale", ((LanguageItem)cboLanguage.SelectedItem).Culture.ToString());
					rg.Close();
				}
				// Assumes the hosting form is frmMain and asks it to apply the newly chosen
				// language.
				frmMain parent = (frmMain)this.ParentForm;
				parent.Localize();
			}
		}
		#endregion

		/// <summary>
		/// Saves the parameter only; no policy value is written.
		/// </summary>
		private void chkTimeSync_CheckedChanged(object sender, System.EventArgs e)
		{
			string booleanToString = (chkTimeSync.Checked == true) ? "True" : "False";
			Common.Configuration.SetParameterValue("TimeSync", booleanToString);
		}

		private void btnRegisterOnline_Click(object sender, System.EventArgs e)
		{
			string currentLanguage = Common.Configuration.GetLocale();
			string registerBaseUrl = ConfigurationSettings.AppSettings.Get("Torlevel.Gozcu.Register.BaseUrl");
			string applicationId = ConfigurationSettings.AppSettings.Get("Torlevel.ApplicationID");
			// The base URL's {0} placeholder takes the locale, e.g. "tr-TR", and the application
			// id is appended as a query parameter.
			string registerFullUrl = String.Format(registerBaseUrl, currentLanguage) + "?ApplicationID=" + applicationId;
			// Opened in Internet Explorer by name rather than in the default browser.
			System.Diagnostics.Process.Start("iexplore.exe", registerFullUrl);
		}

		private void btnTechnicalSupport_Click(object sender, System.EventArgs e)
		{
			// Opens the default mail client through a mailto URI.
			System.Diagnostics.Process.Start("mailto:support@mail.example");
		}	
	}
}
