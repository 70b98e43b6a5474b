/*
 * Main window of a parental-control program. It builds five settings pages once and swaps one at a
 * time into the content panel when a menu button is clicked. The on/off flag "GozcuAktif" in
 * Configuration drives the status display, the process check on each program start, and the toggle
 * button. A one-minute timer ends processes named iexplore whenever Helper reports that internet
 * use is not allowed now. Minimizing or closing hides the window and raises MainFormMinimized, and
 * the window really closes only after a session-end message. The constructor sets the password
 * form, creates the pages and then localizes, in that order.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.Resources;
using Torlevel.Gozcu.Common;
using Torlevel.Gozcu.DataLayer;

namespace Torlevel.Gozcu
{
	public partial class frmMain : System.Windows.Forms.Form
	{
		#region [ defs ]
		public delegate void MainFormMinimizedEvent();
		public delegate void GozcuStateChangedEvent();
		#endregion

		#region [ Enums ]
		public enum ContentType
		{
			Internet,
			Programs,
			Times,
			ProgramSetups,
			TimeLimits,
			Logs
		}
		#endregion

		#region [ private variables ]

		/// <summary>
		/// Static and shared by every instance of this form.
		/// </summary>
		static private SortedList programList = new SortedList();
		/// <summary>
		/// Holds the subscription to the Started event, which runs ApplicationStarted each time a
		/// process starts.
		/// </summary>
		private ProcessInfo process;
		private System.Windows.Forms.Timer timer1;
		private CustomTooltip.BalloonToolTip balloonToolTip1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.PictureBox pictureBox1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.PictureBox pictureBox3;
		/// <summary>
		/// Offset from the cursor to the form's top-left corner, set on mouse press and added back
		/// on every drag move.
		/// </summary>
		private System.Drawing.Point mouse_pos;
		private System.Windows.Forms.Panel pnl_Left;
		private System.Windows.Forms.PictureBox logoTorlevel;
		private DotNetSkin.SkinControls.SkinButton btnTimeLimit;
		private DotNetSkin.SkinControls.SkinButton btnProgramSetup;
		private DotNetSkin.SkinControls.SkinButton btnPrograms;
		private DotNetSkin.SkinControls.SkinButton btnInternet;
		private DotNetSkin.SkinControls.SkinButton btnParentControlActive;
		private System.Windows.Forms.HelpProvider helpProvider1;
		private System.Windows.Forms.Label lblParentStatus;
		private System.Windows.Forms.Panel pnlContent;
		private DotNetSkin.SkinControls.SkinButton btnLogView;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.PictureBox pictureBox2;
		private DotNetSkin.SkinControls.SkinButton btnAbout;
		private DotNetSkin.SkinControls.SkinButton btnShowHelp;
		private TimeLimits timeLimits;
		private InternetSettings internetSettings;
		private ProgramRunControl programRunControl;
		private SystemSetup systemSetup;
		private LogViewer logViewer;
		public PasswordControl PasswordControlForm;
		/// <summary>
		/// Set by WndProc when a session-end query arrives and read by frmMain_Closing. It is never
		/// reset.
		/// </summary>
		private bool isSystemShuttingDown = false;		
		#endregion

		/// <summary>
		/// The form is borderless, so the top image strip stands in for the title bar: dragging
		/// pictureBox1 moves the window and clicking pictureBox3 hides it. timer1 is enabled here,
		/// so ticks begin as soon as the form is constructed.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmMain));
			this.balloonToolTip1 = new CustomTooltip.BalloonToolTip();
			this.panel1 = new System.Windows.Forms.Panel();
			this.pictureBox3 = new System.Windows.Forms.PictureBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.btnShowHelp = new DotNetSkin.SkinControls.SkinButton();
			this.btnParentControlActive = new DotNetSkin.SkinControls.SkinButton();
			this.pnl_Left = new System.Windows.Forms.Panel();
			this.btnAbout = new DotNetSkin.SkinControls.SkinButton();
			this.btnLogView = new DotNetSkin.SkinControls.SkinButton();
			this.btnTimeLimit = new DotNetSkin.SkinControls.SkinButton();
			this.btnProgramSetup = new DotNetSkin.SkinControls.SkinButton();
			this.btnPrograms = new DotNetSkin.SkinControls.SkinButton();
			this.btnInternet = new DotNetSkin.SkinControls.SkinButton();
			this.logoTorlevel = new System.Windows.Forms.PictureBox();
			this.lblParentStatus = new System.Windows.Forms.Label();
			this.pnlContent = new System.Windows.Forms.Panel();
			this.panel3 = new System.Windows.Forms.Panel();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.helpProvider1 = new System.Windows.Forms.HelpProvider();
			this.panel1.SuspendLayout();
			this.pnl_Left.SuspendLayout();
			this.panel3.SuspendLayout();
			this.SuspendLayout();
			// 
			// balloonToolTip1
			// 
			this.balloonToolTip1.BackColor = System.Drawing.SystemColors.Info;
			this.balloonToolTip1.ForeColor = System.Drawing.SystemColors.InfoText;
			this.balloonToolTip1.Title = "";
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.Silver;
			this.balloonToolTip1.SetBalloonText(this.panel1, null);
			this.panel1.Controls.Add(this.pictureBox3);
			this.panel1.Controls.Add(this.pictureBox1);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(1024, 30);
			this.panel1.TabIndex = 8;
			// 
			// pictureBox3
			// 
			this.balloonToolTip1.SetBalloonText(this.pictureBox3, null);
			this.pictureBox3.Dock = System.Windows.Forms.DockStyle.Right;
			this.pictureBox3.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox3.Image")));
			this.pictureBox3.Location = new System.Drawing.Point(994, 0);
			this.pictureBox3.Name = "pictureBox3";
			this.pictureBox3.Size = new System.Drawing.Size(30, 30);
			this.pictureBox3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox3.TabIndex = 6;
			this.pictureBox3.TabStop = false;
			this.pictureBox3.Click += new System.EventHandler(this.pictureBox3_Click);
			// 
			// pictureBox1
			// 
			this.balloonToolTip1.SetBalloonText(this.pictureBox1, null);
			this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(1024, 30);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			this.pictureBox1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseMove);
			this.pictureBox1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseDown);
			// 
			// btnShowHelp
			// 
			this.balloonToolTip1.SetBalloonText(this.btnShowHelp, null);
			this.btnShowHelp.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(162)));
			this.btnShowHelp.Location = new System.Drawing.Point(184, 544);
			this.btnShowHelp.Name = "btnShowHelp";
			this.btnShowHelp.Size = new System.Drawing.Size(88, 32);
			this.btnShowHelp.TabIndex = 14;
			this.btnShowHelp.Text = "Help";
			this.btnShowHelp.Click += new System.EventHandler(this.btnShowHelp_Click);
			// 
			// btnParentControlActive
			// 
			this.balloonToolTip1.SetBalloonText(this.btnParentControlActive, null);
			this.btnParentControlActive.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(162)));
			this.btnParentControlActive.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnParentControlActive.Location = new System.Drawing.Point(16, 416);
			this.btnParentControlActive.Name = "btnParentControlActive";
			this.btnParentControlActive.Size = new System.Drawing.Size(264, 72);
			this.btnParentControlActive.TabIndex = 0;
			this.btnParentControlActive.Text = "Activate";
			this.btnParentControlActive.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.btnParentControlActive.Click += new System.EventHandler(this.btnParentControlActive_Click);
			// 
			// pnl_Left
			// 
			this.pnl_Left.BackColor = System.Drawing.Color.LightGray;
			this.balloonToolTip1.SetBalloonText(this.pnl_Left, null);
			this.pnl_Left.Controls.Add(this.btnAbout);
			this.pnl_Left.Controls.Add(this.btnLogView);
			this.pnl_Left.Controls.Add(this.btnTimeLimit);
			this.pnl_Left.Controls.Add(this.btnProgramSetup);
			this.pnl_Left.Controls.Add(this.btnPrograms);
			this.pnl_Left.Controls.Add(this.btnInternet);
			this.pnl_Left.Controls.Add(this.btnParentControlActive);
			this.pnl_Left.Controls.Add(this.logoTorlevel);
			this.pnl_Left.Controls.Add(this.btnShowHelp);
			this.pnl_Left.Location = new System.Drawing.Point(0, 152);
			this.pnl_Left.Name = "pnl_Left";
			this.pnl_Left.Size = new System.Drawing.Size(300, 600);
			this.pnl_Left.TabIndex = 13;
			// 
			// btnAbout
			// 
			this.balloonToolTip1.SetBalloonText(this.btnAbout, null);
			this.btnAbout.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(162)));
			this.btnAbout.Location = new System.Drawing.Point(184, 504);
			this.btnAbout.Name = "btnAbout";
			this.btnAbout.Size = new System.Drawing.Size(88, 32);
			this.btnAbout.TabIndex = 15;
			this.btnAbout.Text = "About";
			this.btnAbout.Click += new System.EventHandler(this.btnAbout_Click);
			// 
			// btnLogView
			// 
			this.balloonToolTip1.SetBalloonText(this.btnLogView, null);
			this.btnLogView.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(162)));
			this.btnLogView.Image = ((System.Drawing.Bitmap)(resources.GetObject("btnLogView.Image")));
			this.btnLogView.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnLogView.Location = new System.Drawing.Point(16, 336);
			this.btnLogView.Name = "btnLogView";
			this.btnLogView.Size = new System.Drawing.Size(264, 72);
			this.btnLogView.TabIndex = 14;
			this.btnLogView.Text = "Usage Logs";
			this.btnLogView.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.btnLogView.Click += new System.EventHandler(this.btnLogView_Click);
			// 
			// btnTimeLimit
			// 
			this.balloonToolTip1.SetBalloonText(this.btnTimeLimit, null);
			this.btnTimeLimit.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(162)));
			this.btnTimeLimit.Image = ((System.Drawing.Bitmap)(resources.GetObject("btnTimeLimit.Image")));
			this.btnTimeLimit.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnTimeLimit.Location = new System.Drawing.Point(16, 176);
			this.btnTimeLimit.Name = "btnTimeLimit";
			this.btnTimeLimit.Size = new System.Drawing.Size(264, 72);
			this.btnTimeLimit.TabIndex = 10;
			this.btnTimeLimit.Text = "Time Limits";
			this.btnTimeLimit.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.btnTimeLimit.Click += new System.EventHandler(this.btnTimeLimit_Click);
			// 
			// btnProgramSetup
			// 
			this.balloonToolTip1.SetBalloonText(this.btnProgramSetup, null);
			this.btnProgramSetup.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(162)));
			this.btnProgramSetup.Image = ((System.Drawing.Bitmap)(resources.GetObject("btnProgramSetup.Image")));
			this.btnProgramSetup.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnProgramSetup.Location = new System.Drawing.Point(16, 256);
			this.btnProgramSetup.Name = "btnProgramSetup";
			this.btnProgramSetup.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.btnProgramSetup.Size = new System.Drawing.Size(264, 72);
			this.btnProgramSetup.TabIndex = 9;
			this.btnProgramSetup.Text = "Settings";
			this.btnProgramSetup.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.btnProgramSetup.Click += new System.EventHandler(this.btnProgramSetup_Click);
			// 
			// btnPrograms
			// 
			this.balloonToolTip1.SetBalloonText(this.btnPrograms, null);
			this.btnPrograms.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(162)));
			this.btnPrograms.Image = ((System.Drawing.Bitmap)(resources.GetObject("btnPrograms.Image")));
			this.btnPrograms.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnPrograms.Location = new System.Drawing.Point(16, 96);
			this.btnPrograms.Name = "btnPrograms";
			this.btnPrograms.Size = new System.Drawing.Size(264, 72);
			this.btnPrograms.TabIndex = 8;
			this.btnPrograms.Text = "Applications";
			this.btnPrograms.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.btnPrograms.Click += new System.EventHandler(this.btnPrograms_Click);
			// 
			// btnInternet
			// 
			this.balloonToolTip1.SetBalloonText(this.btnInternet, null);
			this.btnInternet.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(162)));
			this.btnInternet.Image = ((System.Drawing.Bitmap)(resources.GetObject("btnInternet.Image")));
			this.btnInternet.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnInternet.Location = new System.Drawing.Point(15, 16);
			this.btnInternet.Name = "btnInternet";
			this.btnInternet.Size = new System.Drawing.Size(265, 72);
			this.btnInternet.TabIndex = 7;
			this.btnInternet.Text = "Internet";
			this.btnInternet.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.btnInternet.Click += new System.EventHandler(this.btnInternet_Click);
			// 
			// logoTorlevel
			// 
			this.balloonToolTip1.SetBalloonText(this.logoTorlevel, null);
			this.logoTorlevel.Cursor = System.Windows.Forms.Cursors.Hand;
			this.logoTorlevel.Image = ((System.Drawing.Bitmap)(resources.GetObject("logoTorlevel.Image")));
			this.logoTorlevel.Location = new System.Drawing.Point(32, 512);
			this.logoTorlevel.Name = "logoTorlevel";
			this.logoTorlevel.Size = new System.Drawing.Size(120, 56);
			this.logoTorlevel.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.logoTorlevel.TabIndex = 11;
			this.logoTorlevel.TabStop = false;
			this.logoTorlevel.Click += new System.EventHandler(this.logoTorlevel_Click);
			// 
			// lblParentStatus
			// 
			this.lblParentStatus.BackColor = System.Drawing.Color.LimeGreen;
			this.balloonToolTip1.SetBalloonText(this.lblParentStatus, null);
			this.lblParentStatus.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(162)));
			this.lblParentStatus.ForeColor = System.Drawing.Color.White;
			this.lblParentStatus.Location = new System.Drawing.Point(16, 96);
			this.lblParentStatus.Name = "lblParentStatus";
			this.lblParentStatus.Size = new System.Drawing.Size(992, 24);
			this.lblParentStatus.TabIndex = 15;
			this.lblParentStatus.Text = "Torlevel Parental Control Active";
			this.lblParentStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// pnlContent
			// 
			this.pnlContent.BackColor = System.Drawing.Color.LightGray;
			this.balloonToolTip1.SetBalloonText(this.pnlContent, null);
			this.pnlContent.Location = new System.Drawing.Point(300, 152);
			this.pnlContent.Name = "pnlContent";
			this.pnlContent.Size = new System.Drawing.Size(724, 600);
			this.pnlContent.TabIndex = 18;
			// 
			// panel3
			// 
			this.panel3.BackColor = System.Drawing.Color.LightGray;
			this.balloonToolTip1.SetBalloonText(this.panel3, null);
			this.panel3.Controls.Add(this.pictureBox2);
			this.panel3.Controls.Add(this.lblParentStatus);
			this.panel3.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel3.Location = new System.Drawing.Point(0, 30);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(1024, 122);
			this.panel3.TabIndex = 19;
			// 
			// pictureBox2
			// 
			this.balloonToolTip1.SetBalloonText(this.pictureBox2, null);
			this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
			this.pictureBox2.Location = new System.Drawing.Point(16, 0);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(992, 96);
			this.pictureBox2.TabIndex = 16;
			this.pictureBox2.TabStop = false;
			// 
			// timer1
			// 
			this.timer1.Enabled = true;
			this.timer1.Interval = 60000;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// helpProvider1
			// 
			this.helpProvider1.HelpNamespace = "";
			// 
			// frmMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(1024, 750);
			this.Controls.Add(this.panel3);
			this.Controls.Add(this.pnlContent);
			this.Controls.Add(this.pnl_Left);
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.KeyPreview = true;
			this.Name = "frmMain";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Resize += new System.EventHandler(this.frmMain_Resize);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmMain_Closing);
			this.panel1.ResumeLayout(false);
			this.pnl_Left.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#region [ Ctor/Dtor ] 

		public frmMain(PasswordControl passwordControlForm)
		{
			InitializeComponent();
			// This must be set before Localize runs, because Localize calls
			// PasswordControlForm.Localize. A null argument makes that call throw.
			PasswordControlForm = passwordControlForm;
			CreateStartupObjects();
			Localize();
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

		#endregion

		#region [ menu functions ]
		private void SetToolTips()
		{
			balloonToolTip1.SetBalloonText(btnInternet, Resource.Get("ToolTip.Internet"));
			balloonToolTip1.SetBalloonText(btnPrograms, Resource.Get("ToolTip.Programs"));
			balloonToolTip1.SetBalloonText(btnProgramSetup, Resource.Get("ToolTip.ProgramSetup"));
			balloonToolTip1.SetBalloonText(btnTimeLimit, Resource.Get("ToolTip.TimeLimit"));
			balloonToolTip1.SetBalloonText(btnParentControlActive, Resource.Get("ToolTip.Active"));
			balloonToolTip1.SetBalloonText(btnLogView, Resource.Get("ToolTip.LogView"));
			balloonToolTip1.SetBalloonText(btnShowHelp, Resource.Get("ToolTip.ShowHelp"));

		}

		/// <summary>
		/// The help file name includes the configured locale, for example
		/// Torlevel.Gozcu.UserManual_{0}.chm with {0} replaced by the locale. The child pages and the
		/// password form are localized after the form itself.
		/// </summary>
		public void Localize()
		{
			// Path.Combine places the help file next to the executable. btnShowHelp_Click opens
			// whatever path is stored here.
			helpProvider1.HelpNamespace = System.IO.Path.Combine(Application.StartupPath, string.Format("Torlevel.Gozcu.UserManual_{0}.chm", Configuration.GetLocale()));
			SetToolTips();

			Localization.Localize(this);
			// The state replaces the resource texts of the status label and button. This runs before
			// the Settings page makes its waiting window, so none appears at the start.
			SetStatus();

			PasswordControlForm.Localize();

			internetSettings.Localize();
			programRunControl.Localize();
			systemSetup.Localize();
			timeLimits.Localize();
			logViewer.Localize();

		}

		private void SetPageContent(ContentType contentType)
		{
			// Clear detaches the current page without disposing it. Each page object is created
			// once, so it keeps its state between switches.
			pnlContent.Controls.Clear();
			switch (contentType)
			{

				case ContentType.Internet:
					pnlContent.Controls.Add(internetSettings);
					break;
				case ContentType.Programs:					
					pnlContent.Controls.Add(programRunControl);
					break;
				case ContentType.ProgramSetups:
					pnlContent.Controls.Add(systemSetup);
					break;
				case ContentType.TimeLimits:
					pnlContent.Controls.Add(timeLimits);
					break;
				case ContentType.Logs:
					pnlContent.Controls.Add(logViewer);
					break;
				// Any value without a case, such as Times, leaves the panel empty.
				default:
					break;
			}

		}

		/// <summary>
		/// The pages must exist before Localize calls SetStatus, because the active branch calls
		/// systemSetup.SetCheckBoxes.
		/// </summary>
		private void CreateStartupObjects()
		{

			internetSettings = new InternetSettings();
			programRunControl = new ProgramRunControl();
			systemSetup = new SystemSetup();
			timeLimits = new TimeLimits();
			logViewer = new LogViewer();
			// Reloads the internet lists whenever the log viewer adds a site.
			logViewer.SiteAddedFromLog += new LogViewer.SiteAddedFromLogEventHandler(logViewer_SiteAddedFromLog);

			process = new ProcessInfo("aa");
			process.Started += new ProcessInfo.StartedEventHandler(ApplicationStarted);
		}

		public void SetStatus()
		{
			// Only the exact text "True" counts as active. A missing value or any other text takes
			// the passive branch.
			string s_flag = Configuration.GetParameterValue("GozcuAktif");
			if (s_flag == "True")
			{
				lblParentStatus.Text = Resource.Get("State.Active");
				lblParentStatus.BackColor = Color.LimeGreen;
				btnParentControlActive.Text = Resource.Get("ParentControlDeactivate");
				// Each call loads a new image from the images folder under the startup path.
				// Image.FromFile throws if the file is missing.
				btnParentControlActive.Image = Image.FromFile(System.IO.Path.Combine(Application.StartupPath, "images", "passive.gif"));
				systemSetup.SetCheckBoxes();
			}
			else
			{
				btnParentControlActive.Text = Resource.Get("ParentControlActivate");
				btnParentControlActive.Image = Image.FromFile(System.IO.Path.Combine(Application.StartupPath, "images", "active.gif"));

				lblParentStatus.Text = Resource.Get("State.Passive");
				lblParentStatus.BackColor = Color.Red;
				// Every call in the passive state reapplies the undo step, including the first
				// call made from Localize at startup.
				Helper.UndoPolicySettings();
			}

		}

		private void KillProcess(string processName)
		{
			ProcessInfo pInfo = new ProcessInfo("");
			pInfo.KillProcess(processName);
		}

		/// <summary>
		/// Runs on each process start that ProcessInfo reports.
		/// </summary>
		private void ApplicationStarted(object sender, StartedEventArgs e)
		{
			// Only the exact text "False" skips the check. Any other value, even a missing one,
			// lets enforcement run.
			if (Configuration.GetParameterValue("GozcuAktif") == "False")
			{
				return;
			}

			if (programRunControl.RestrictedPrograms != null)
			{
				// The filter matches rows whose PATH ends with the process name, and single quotes
				// are doubled so they stay inside the literal. For example, "game.exe" matches
				// "C:\Games\game.exe". A null name gives the pattern '%', which matches every
				// non-null PATH.
				if (programRunControl.RestrictedPrograms.Select("PATH like '%" + (e.ProcessName ?? "").Replace("'", "''") + "'").Length > 0)
				{
					try
					{
						// Any exception from ending the process is swallowed, so the event handler
						// never throws.
						KillProcess(e.ProcessName);
					}
					catch
					{
					}
				}
			}

			return;
		}

		private void timer1_Tick(object sender, System.EventArgs e)
		{
			// Runs once every 60000 ms, the interval set in InitializeComponent.
			if (!Helper.IsInternetAccessAllowedNow())
			{
				KillProcess("iexplore");
			}
		}

		#endregion

		#region [ utility functions ]

		private void SetAllMenuNotSelected(Control parentControl)
		{
			for (int i = 0; i < parentControl.Controls.Count; i++)
			{
				if (parentControl.Controls[i].Name.StartsWith("lblMenu_"))
				{
					parentControl.Controls[i].BackColor = Color.White;
				}

				foreach (Control childControl in parentControl.Controls[i].Controls)
				{
					SetAllMenuNotSelected(childControl);
				}

			}
		}

		private void SetSelected(Control parentControl, string controlName)
		{
			for (int i = 0; i < parentControl.Controls.Count; i++)
			{
				if (parentControl.Controls[i].Name == controlName)
				{
					parentControl.Controls[i].BackColor = Color.Orange;
					return;
				}

				foreach (Control childControl in parentControl.Controls[i].Controls)
				{
					SetSelected(childControl, controlName);
				}

			}
		}

		#endregion

		/// <summary>
		/// Both lists are reloaded before ApplyChanges, so the applied settings include the site
		/// just added from the log.
		/// </summary>
		private void logViewer_SiteAddedFromLog()
		{
			internetSettings.LoadAllowedList();
			internetSettings.LoadRestrictedList();
			internetSettings.ApplyChanges();
		}

		private void btnLogs_Click(object sender, System.EventArgs e)
		{
			XmlDocument doc = Configuration.LoadConfigurationXmlDocument(Torlevel.Gozcu.Common.ConfigurationFile.Logging);
			MessageBox.Show(doc.InnerXml);
		}

		private void btnLogView_Click(object sender, System.EventArgs e)
		{
			// The list is refreshed before the page is shown, so the log view is current each time
			// it is opened.
			logViewer.RefreshList();
			SetPageContent(ContentType.Logs);
		}

		#region [ events ] 
		public event MainFormMinimizedEvent MainFormMinimized;

		public event GozcuStateChangedEvent GozcuStateChanged;

		#endregion

		#region [ Production Code ]
		#endregion

		#region [ Events ] 
		private void frmMain_Resize(object sender, EventArgs e)
		{
			if (WindowState == FormWindowState.Minimized)
			{
				HideToTray();
			}
		}

		/// <summary>
		/// The minimize and close boxes call this directly: under X without a window manager a
		/// minimized WindowState never takes effect and no Resize comes.
		/// </summary>
		private void HideToTray()
		{
			// Pending internet changes are applied before the window disappears. Otherwise they
			// would stay unapplied while the form is hidden.
			if (internetSettings.IsSettingsDirty)
			{
				internetSettings.ApplyChanges();
			}

			if (MainFormMinimized != null)
			{
				// Subscribers are told before the window is hidden.
				MainFormMinimized();
			}

			this.Hide();
		}

		protected override void WndProc(ref Message m)
		{
			int WM_QUERYENDSESSION = 0x0011; //log off, shutdown etc.

			if (m.Msg == WM_QUERYENDSESSION)
			{
				// The flag is set before the base handling, so any Closing raised afterwards is
				// allowed to finish.
				isSystemShuttingDown = true;
			}

			base.WndProc(ref m);
			return;
		}

		/// <summary>
		/// Closing is cancelled unless a session end was signalled, so the close box hides the window
		/// to the tray as the minimize box does.
		/// </summary>
		private void frmMain_Closing(object sender, CancelEventArgs e)
		{
			if (!isSystemShuttingDown)
			{
				e.Cancel = true;
				HideToTray();
			}

		}

		#endregion

		#region [ test buttons ] 

		#region [ panel 1 menus] 

		private void btnInternet_Click(object sender, EventArgs e)
		{
			SetPageContent(ContentType.Internet);
		}

		private void btnPrograms_Click(object sender, EventArgs e)
		{
			SetPageContent(ContentType.Programs);
		}

		private void btnProgramSetup_Click(object sender, EventArgs e)
		{
			SetPageContent(ContentType.ProgramSetups);
		}

		private void btnProgramTimes_Click(object sender, EventArgs e)
		{
			SetPageContent(ContentType.Times);
		}

		#endregion

		#endregion

		#region [ member variables ] 

		#endregion

		#region [ Pointer stuff ] 
		private void pictureBox1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// This stores the form position minus the cursor position. For example, Left 100 with
			// the cursor at X 130 gives -30.
			mouse_pos = new Point(this.Left - Control.MousePosition.X, this.Top - Control.MousePosition.Y);
		}

		private void pictureBox1_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				Point p = Control.MousePosition;
				// Adding the stored offset keeps the grab point under the cursor. With the cursor
				// moved to X 200, Left becomes 170.
				p.Offset(mouse_pos.X, mouse_pos.Y);
				this.Location = p;
			}
		}
		#endregion

		private void pictureBox3_Click(object sender, System.EventArgs e)
		{
			HideToTray();
		}
		private void btnTimeLimit_Click(object sender, System.EventArgs e)
		{
			SetPageContent(ContentType.TimeLimits);
		}
		private void btnParentControlActive_Click(object sender, System.EventArgs e)
		{
			// Toggles the flag. The Helper call runs before the new value is written.
			bool b_isactive = (Configuration.GetParameterValue("GozcuAktif") == "True");
			if (b_isactive)
			{
				Helper.ShowHideTaskManager(false);
				Configuration.SetParameterValue("GozcuAktif", "False");
			}
			else
			{
				Helper.ShowHideTaskManager(true);
				Configuration.SetParameterValue("GozcuAktif", "True");
			}

			// SetStatus repaints the label and button from the new flag and runs either
			// SetCheckBoxes or UndoPolicySettings.
			SetStatus();

			if (GozcuStateChanged != null)
			{
				// Raised only after the flag and display are updated, so subscribers read the new
				// state.
				GozcuStateChanged();
			}

		}

		private void btnShowHelp_Click(object sender, System.EventArgs e)
		{
			Help.ShowHelp(this, helpProvider1.HelpNamespace);
		}

		private void logoTorlevel_Click(object sender, System.EventArgs e)
		{
			System.Diagnostics.Process.Start("iexplore.exe", "http://www.vendor.example");
		}

		private void btnAbout_Click(object sender, System.EventArgs e)
		{
			frmAbout about = new frmAbout();
			// ShowDialog blocks until the dialog closes. A form shown modally is not disposed on
			// close, so Dispose is called here.
			about.ShowDialog();
			about.Dispose();
		}

	}
}
