/*
 * Runs the password gate that sits in the system tray. Main stops if another copy is already
 * running; otherwise it runs this form, which hides itself at start and waits behind a notify
 * icon. Opening the main window and exiting both go through the same password check, with
 * passwordMode choosing the outcome. runMode keeps the Paint handler hiding the form until a user
 * action sets it to Running. A five-minute timer can set the clock from a web time service, and it
 * shows a shutdown dialog when the access check fails. Closing becomes hiding unless the session
 * is ending or the exit password was accepted.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Security.Principal;
using System.Net;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Threading;
using Microsoft.ApplicationBlocks.Updater;
using System.IO;
using Torlevel.Gozcu.Common;
using Torlevel.Gozcu.DataLayer;
using System.Globalization;
using Torlevel.Gozcu.WorldTime;
using DotNetSkin.SkinControls;

namespace Torlevel.Gozcu
{
	/// <summary>
	/// PasswordControl is the main program class. This class implements the Main function and responds
    /// to all events related to password check.
	/// </summary>
	public class PasswordControl : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblPassword;
		private System.Windows.Forms.TextBox txtPassword;

		private System.Windows.Forms.NotifyIcon notifyIconControl;
		private System.Windows.Forms.ContextMenu ctxTaskBar;
		private System.Windows.Forms.MenuItem mnuShowApplication;
		private System.Windows.Forms.MenuItem mnuChangePassword;
		private System.Windows.Forms.MenuItem mnuExit;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Fires every 300000 ms (five minutes) while enabled; it is disabled once the shutdown
		/// dialog has been shown.
		/// </summary>
		private System.Windows.Forms.Timer timerPC;
		/// <summary>
		/// Cache for TorlevelUpdater; it stays null until that property is first read.
		/// </summary>
		private static ApplicationUpdaterManager updater = null;
		private System.IO.FileSystemWatcher fileSystemWatcher;
		private SkinButton btnOK;
		private SkinButton btnCancel;
		/// <summary>
		/// Used to set new system time according to western world
		/// </summary>
		[ StructLayout(LayoutKind.Sequential) ] 
		public struct SYSTEMTIME 
		{ 
			/// <summary>
			/// Sequential layout sends these fields to SetLocalTime in declaration order, so
			/// reordering or retyping them changes what the native call receives.
			/// </summary>
			public ushort wYear; 
			public ushort wMonth; 
			public ushort wDayOfWeek; 
			public ushort wDay; 
			public ushort wHour; 
			public ushort wMinute; 
			public ushort wSecond; 
			public ushort wMilliseconds;

			public void FromDateTime(DateTime time)
			{
				wYear = (ushort)time.Year; 
				wMonth = (ushort)time.Month; 
				// DayOfWeek casts Sunday to 0 through Saturday to 6.
				wDayOfWeek = (ushort)time.DayOfWeek; 
				wDay = (ushort)time.Day; 
				wHour = (ushort)time.Hour; 
				wMinute = (ushort)time.Minute; 
				wSecond = (ushort)time.Second; 
				wMilliseconds = (ushort)time.Millisecond; 
			}

			public DateTime ToDateTime()
			{
				// wDayOfWeek is not used here, and any out-of-range field makes the DateTime
				// constructor throw.
				return new DateTime(wYear, wMonth, wDay, wHour, wMinute, wSecond, wMilliseconds); 
			}

			public static DateTime ToDateTime(SYSTEMTIME time)
			{
				return time.ToDateTime(); 
			}

			
		} 
		/// <summary>
		/// Import of SetLocalTime function
		/// </summary>
		[DllImport("kernel32.dll")]
		private static extern bool SetLocalTime([In] ref SYSTEMTIME lpLocalTime); 

		private SkinButton btnRemindPassword;
		/// <summary>
		/// Password mode enumeration types
		/// </summary>
		public enum PasswordMode {OpenForm, CloseForm} 
		public enum RunMode {Opening, Running}
	
		/// <summary>
		/// Defines how password page is used.
		/// </summary>
		public PasswordMode passwordMode=PasswordMode.OpenForm; 
		/// <summary>
		/// Used to display password forms only at the first opening
		/// </summary>
		public RunMode runMode=RunMode.Opening; 
    
		/// <summary>
		/// Created in Load with its events wired up; OpenMainForm recreates it only if it is still
		/// null.
		/// </summary>
		private frmMain MainForm=null;
    
		/// <summary>
		/// Set by WndProc when the session is ending, or by the exit path after a correct password;
		/// only then does Closing let the form close.
		/// </summary>
		private bool isSystemShuttingDown =false;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PasswordControl));
			this.lblPassword = new System.Windows.Forms.Label();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.notifyIconControl = new System.Windows.Forms.NotifyIcon(this.components);
			this.ctxTaskBar = new System.Windows.Forms.ContextMenu();
			this.mnuShowApplication = new System.Windows.Forms.MenuItem();
			this.mnuChangePassword = new System.Windows.Forms.MenuItem();
			this.mnuExit = new System.Windows.Forms.MenuItem();
			this.timerPC = new System.Windows.Forms.Timer(this.components);
			this.fileSystemWatcher = new System.IO.FileSystemWatcher();
			this.btnOK = new DotNetSkin.SkinControls.SkinButton();
			this.btnCancel = new DotNetSkin.SkinControls.SkinButton();
			this.btnRemindPassword = new DotNetSkin.SkinControls.SkinButton();
			((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher)).BeginInit();
			this.SuspendLayout();
			// 
			// lblPassword
			// 
			this.lblPassword.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
			this.lblPassword.Location = new System.Drawing.Point(8, 16);
			this.lblPassword.Name = "lblPassword";
			this.lblPassword.Size = new System.Drawing.Size(56, 16);
			this.lblPassword.TabIndex = 0;
			this.lblPassword.Text = "Password";
			// 
			// txtPassword
			// 
			this.txtPassword.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
			this.txtPassword.Location = new System.Drawing.Point(72, 16);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new System.Drawing.Size(192, 21);
			this.txtPassword.TabIndex = 1;
			this.txtPassword.Text = "";
			// 
			// notifyIconControl
			// 
			this.notifyIconControl.ContextMenu = this.ctxTaskBar;
			this.notifyIconControl.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIconControl.Icon")));
			this.notifyIconControl.Text = "Click to display application";
			this.notifyIconControl.MouseUp += new System.Windows.Forms.MouseEventHandler(this.notifyIconControl_MouseUp);
			// 
			// ctxTaskBar
			// 
			this.ctxTaskBar.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.mnuShowApplication,
																					   this.mnuChangePassword,
																					   this.mnuExit});
			// 
			// mnuShowApplication
			// 
			this.mnuShowApplication.Index = 0;
			this.mnuShowApplication.Text = "Display Application";
			this.mnuShowApplication.Click += new System.EventHandler(this.mnuShowApplication_Click);
			// 
			// mnuChangePassword
			// 
			this.mnuChangePassword.Index = 1;
			this.mnuChangePassword.Text = "Change Password";
			this.mnuChangePassword.Click += new System.EventHandler(this.mnuChangePassword_Click);
			// 
			// mnuExit
			// 
			this.mnuExit.Index = 2;
			this.mnuExit.Text = "Exit";
			this.mnuExit.Click += new System.EventHandler(this.mnuExit_Click);
			// 
			// timerPC
			// 
			this.timerPC.Enabled = true;
			this.timerPC.Interval = 300000;
			this.timerPC.Tick += new System.EventHandler(this.timerPC_Tick);
			// 
			// fileSystemWatcher
			// 
			this.fileSystemWatcher.EnableRaisingEvents = true;
			this.fileSystemWatcher.Filter = "*.dll";
			this.fileSystemWatcher.SynchronizingObject = this;
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(104, 48);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 32);
			this.btnOK.TabIndex = 4;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(184, 48);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 32);
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnRemindPassword
			// 
			this.btnRemindPassword.Location = new System.Drawing.Point(104, 88);
			this.btnRemindPassword.Name = "btnRemindPassword";
			this.btnRemindPassword.Size = new System.Drawing.Size(160, 32);
			this.btnRemindPassword.TabIndex = 6;
			this.btnRemindPassword.Text = "Remind Password";
			this.btnRemindPassword.Click += new System.EventHandler(this.btnRemindPassword_Click);
			// 
			// PasswordControl
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.LightGray;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(274, 125);
			this.ControlBox = false;
			this.Controls.Add(this.btnRemindPassword);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.txtPassword);
			this.Controls.Add(this.lblPassword);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.HelpButton = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PasswordControl";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Password Control";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.PasswordControl_Closing);
			this.Load += new System.EventHandler(this.PasswordControl_Load);
			this.Activated += new System.EventHandler(this.PasswordControl_Activated);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.PasswordControl_Paint);
			((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
        
		/// <summary>
		/// Starting point of program.
		/// Once check that another copy of this program is running, if there is no problem, show password page
		/// </summary>
		[STAThread]
		static void Main() 
		{

			try
			{
				// Makes relative paths used elsewhere resolve against the executable's folder, not
				// the folder the program was launched from.
				System.Environment.CurrentDirectory=Application.StartupPath;

				//check if another execution of this program is running
				if (Helper.IsApplicationRunning())
				{
					MessageBox.Show(Resource.Get("Message.AlreadyRunning"),Gozcu.Common.Resource.MessageBoxTitle,MessageBoxButtons.OK,MessageBoxIcon.Information);
					// No message loop is running yet, so the return that follows is what actually
					// ends the process.
					Application.Exit ();
					return;
				}
				System.Windows.Forms.Application.Run(new PasswordControl()); 	
			}
			catch (Exception ex)
			{
				// Any exception that escapes form construction or the message loop ends up here as
				// a plain message box.
				MessageBox.Show(ex.Message);
			}
			
		}
        
		/// <summary>
		/// Getting updater to be able to update Gozcu
		/// </summary>
		public static ApplicationUpdaterManager TorlevelUpdater
		{
			get
			{
				// The first read creates the updater and later reads reuse the same instance.
				if (updater==null)
				{
					updater=ApplicationUpdaterManager.GetUpdater();
				}
				return updater;
			}
		}
		/// <summary>
		/// Set icon of notify icon according to Gozcu's state
		/// </summary>
		private void SetProgramIcon()
		{
			System.Drawing.Icon oldIcon=notifyIconControl.Icon;
			// Only the exact string "True" counts as active; any other value, including a missing
			// one, shows the passive icon and text.
			if (Torlevel.Gozcu.Common.Configuration.GetParameterValue("GozcuAktif")=="True")
			{
				System.Drawing.Icon aicon=new System.Drawing.Icon(Application.StartupPath+"\\images\\secure.ico");
				notifyIconControl.Icon=aicon;
				notifyIconControl.Text=Torlevel.Gozcu.Common.Resource.Get("State.Active");
			}
			else
			{
				System.Drawing.Icon aicon=new System.Drawing.Icon(Application.StartupPath+"\\images\\unsecure.ico");
				notifyIconControl.Icon=aicon;
				notifyIconControl.Text=Torlevel.Gozcu.Common.Resource.Get("State.Passive");
			}
			// The replaced icon is disposed only after the new one is assigned, so the tray never
			// points at a disposed icon.
			if (oldIcon!=null) oldIcon.Dispose();
		}

		/// <summary>
		/// Method setting text of controls according to selected language
		/// </summary>
		public void Localize()
		{
			Localization.Localize(this);
			mnuShowApplication.Text=Torlevel.Gozcu.Common.Resource.Get("Menu.ShowApplication");
			mnuExit.Text          =Torlevel.Gozcu.Common.Resource.Get("Menu.Exit");
			mnuChangePassword.Text=Torlevel.Gozcu.Common.Resource.Get("Menu.ChangePassword");
			SetProgramIcon();
		}

		/// <summary>
		/// PasswordControl page constructor
		/// </summary>
		public PasswordControl()
		{
			// This has to run first because timerPC and notifyIconControl are used below.
			InitializeComponent();
			Helper.ShowHideTaskManager(true);
			Helper.ControlProgramPath();
			Helper.ChangeBHOPolicy(true);
			// If access is already disallowed, the timer is stopped and the modal shutdown dialog
			// blocks before the form ever shows.
			if (!Helper.IsComputerAccessAllowedNow())
			{
				//shutdown immediately
				timerPC.Enabled=false;
				ShutDownForm shutdownpage=new ShutDownForm();
				shutdownpage.ShowDialog();
			}
			SetProgramIcon();
			notifyIconControl.Visible = false;
		}

		private void mnuChangePassword_Click(object sender, EventArgs e)
		{
			ChangePassword psManager=new ChangePassword();
			psManager.ShowDialog();
			psManager.Dispose();
		}
		private void btnCancel_Click(object sender, EventArgs e)
		{	
			// Hides both windows without changing runMode or passwordMode, so the next tray action
			// sets them again.
			this.Hide();
			MainForm.Hide();
		}
		private void mnuShowApplication_Click(object sender, EventArgs e)
		{
			runMode=RunMode.Running;
			passwordMode=PasswordMode.OpenForm;
			WindowState=FormWindowState.Normal;
			ShowPasswordPage();
		}

		private void PasswordControl_Load(object sender, EventArgs e)
		{
			//start watching directory
			fileSystemWatcher.Path=Application.StartupPath;
			//do not show from password but main page
			runMode=RunMode.Opening;
			// Created hidden at load so the state-change event can update the tray icon before the
			// main window is ever opened.
			MainForm=new frmMain(this);
			MainForm.MainFormMinimized+=new frmMain.MainFormMinimizedEvent(MainForm_MainFormMinimized);
			MainForm.GozcuStateChanged+=new frmMain.GozcuStateChangedEvent(MainForm_GozcuStateChanged);
			// On first run there is no password yet, so a new one is requested and the tray icon
			// appears afterwards; otherwise it appears at once.
			if (!Helper.IsPasswordSet())
			{
				EnterNewPassword();
			}
			else notifyIconControl.Visible = true;
		}

		private void psManager_NewPasswordCreated(string password)
		{

		}

		private void PasswordControl_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (!this.isSystemShuttingDown)
			{
				// Cancelling turns a close request (for example Escape through CancelButton) into
				// hiding, which keeps the tray process alive.
				e.Cancel = true;
				this.Hide();
			}
		}
		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			int WM_QUERYENDSESSION = 0x0011;
			if (m.Msg == WM_QUERYENDSESSION)
			{
				// The flag is set before base processing so that the Closing handler, which runs
				// during the end-session sequence, sees it.
				this.isSystemShuttingDown = true;
			} 
			base.WndProc(ref m);
		}

		private void mnuExit_Click(object sender, EventArgs e)
		{
			runMode=RunMode.Running;
			// CloseForm makes a correct password in ControlPasswordAndProcessForm exit the
			// application instead of opening the main form.
			passwordMode=PasswordMode.CloseForm;
			WindowState=FormWindowState.Normal;
			this.BringToFront();
			ShowPasswordPage();
		}
		private void PasswordControl_Activated(object sender, EventArgs e)
		{
			this.BringToFront();
			this.Focus();
			txtPassword.Focus();
		}

		
		private void timerPC_Tick(object sender, System.EventArgs e)
		{
			// Only the exact value "False" skips the check, the reverse of SetProgramIcon, so a
			// missing value still lets the check run here.
			if (Torlevel.Gozcu.Common.Configuration.GetParameterValue("GozcuAktif")=="False") return;
			//if main window is being displayed, computer access check should not be performed
			if (MainForm!=null)
				if (MainForm.Visible==true) return;
			try
			{
				// Example: with a local offset of +02:00 and a service reply of 10:00 UTC, result
				// is 12:00 and the clock is set to 12:00 local time.
				if (Gozcu.Common.Configuration.GetParameterValue("TimeSync") == "True")
				{
					//set to local time
					TimeSpan ts=TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
					WebClock wc=new WebClock();
					wc.Proxy=WebProxy.GetDefaultProxy();
					if (wc.Proxy!=null) wc.Proxy.Credentials=System.Net.CredentialCache.DefaultCredentials;
					wc.Credentials=System.Net.CredentialCache.DefaultCredentials;
					String time=wc.GetTime("UTC");
					// The reply is cut at its first '<'; if none is found, Substring throws and
					// the catch skips the sync for this tick.
					int garbagepos=time.IndexOf("<");
					time=time.Substring(0,garbagepos);
					// Parsing uses the en-US culture so the reply's date format is read the same
					// way on any system locale.
					DateTime Gelenzaman=Convert.ToDateTime(time,new CultureInfo("en-US"));
					DateTime result =Gelenzaman.Add(ts);
					PasswordControl.SYSTEMTIME lpLocalTime=new PasswordControl.SYSTEMTIME(); 
					lpLocalTime.FromDateTime(result); 
					PasswordControl.SetLocalTime(ref lpLocalTime); 
				}
                

			}
			catch
			{
				//network is off
			}

			//check for closed time and computer usage
			if (!Helper.IsComputerAccessAllowedNow())
			{
				//shutdown immediately
				timerPC.Enabled=false;
				ShutDownForm shutdownpage=new ShutDownForm();
				shutdownpage.ShowDialog();
			}
		}


		private void timerInternetTime_Tick(object sender, System.EventArgs e)
		{
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			ControlPasswordAndProcessForm();
		}
		private void ControlPasswordAndProcessForm()
		{
			try
			{
				if (txtPassword.Text!=string.Empty)
				{
					DbManager dm=new DbManager();
					dm.SetupConnection(Gozcu.Common.Configuration.ConfigPath);
					dm.addParameters("@USERPASS",txtPassword.Text);
					// The password is passed as a positional parameter for '?', and any matching
					// row counts as correct.
					Object o=dm.ExecuteScalar("select count(*) from TBL_PASSWORD where ADMINPASSWORD=?");
					// A null or DBNull result shows no message and leaves the form as it is.
					if (o!=null && o!=DBNull.Value)
					{
						if (Convert.ToInt32(o)>0)
						{
							//password is correct
							if (passwordMode==PasswordMode.OpenForm)
							{
								//open main form
								OpenMainForm();
							}
							else
							{
								//close 
								Helper.ShowHideTaskManager(false);
								Helper.ChangeBHOPolicy(false);
								notifyIconControl.Visible=false;
								// Application.Exit asks every form to close; both forms refuse unless the
								// session ends, so the main form goes first and this one lets itself close.
								isSystemShuttingDown=true;
								// After this, MainForm is left disposed but not null, because the
								// process is about to exit.
								MainForm.Dispose();
								Application.Exit();
							}
							
						}
						else
						{
							MessageBox.Show(Gozcu.Common.Resource.Get("Message.PasswordWrong"),Gozcu.Common.Resource.MessageBoxTitle,MessageBoxButtons.OK,MessageBoxIcon.Error);
						}
					}
				}
				else
				{
					MessageBox.Show(Gozcu.Common.Resource.Get("Message.PasswordEmpty"),Gozcu.Common.Resource.MessageBoxTitle,MessageBoxButtons.OK,MessageBoxIcon.Error);
				}
			}
			catch (Exception ex2)
			{
				// Database or configuration failures are shown with a localized prefix and the
				// form stays open for another attempt.
				MessageBox.Show(Gozcu.Common.Resource.Get("Message.Exception")+ex2.Message);
			}
		}

		private void EnterNewPassword()
		{
			this.Hide();
			PasswordManager psManager=new PasswordManager(MainForm);
			psManager.NewPasswordCreated+=new PasswordManager.NewPasswordCreatedEvent(psManager_NewPasswordCreated);
			psManager.ShowDialog();
			// The tray icon is made visible once the dialog closes, whatever the dialog's result
			// was.
			notifyIconControl.Visible = true;
		}
		/// <summary>
		/// displays password form
		/// </summary>
		private void ShowPasswordPage()
		{
			if (Helper.IsPasswordSet())
			{
				notifyIconControl.Visible = true;
				// Clears any earlier entry so a previous password is never left in the box.
				txtPassword.Text=string.Empty;
				
				// Callers set runMode to Running before calling this; if it were still Opening,
				// the Paint handler would hide the form again right away.
				this.Show();
				this.WindowState=FormWindowState.Normal;
				this.Focus();
				// TopMost keeps the prompt above other windows when it is opened from the tray.
				this.TopMost=true;
				this.Refresh();
			}
			else
			{
				EnterNewPassword();
			}
		}
		/// <summary>
		/// open main form
		/// </summary>
		private void OpenMainForm()
		{
			this.Hide();
			if (MainForm==null)
			{
				MainForm=new frmMain(this);
			}
			MainForm.Show();
			MainForm.WindowState=FormWindowState.Normal;
			MainForm.Refresh();
		}
		private void notifyIconControl_MouseUp(object sender, MouseEventArgs e)
		{
			// Only a left click opens the password prompt; the right-click menu comes from the
			// notify icon's ContextMenu.
			if (e.Button==MouseButtons.Left)
			{
				runMode=RunMode.Running;
				passwordMode=PasswordMode.OpenForm;
				ShowPasswordPage();
			}
			// Passes the tray click on as the form's own MouseUp event.
			base.OnMouseUp (e);
		}

		private void MainForm_MainFormMinimized()
		{

		}
		
		private void MainForm_GozcuStateChanged()
		{
			
			SetProgramIcon();
		}

		private void btnRemindPassword_Click(object sender, System.EventArgs e)
		{
			RemindPassword remind=new RemindPassword();
			remind.TopMost=true;
			remind.ShowDialog(this);
			remind.Dispose();
		}

		private void PasswordControl_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// Application.Run shows the form at startup, so hiding it on paint while in Opening
			// mode keeps it in the tray until the user asks for it.
			if (runMode==RunMode.Opening) this.Hide();
		}


	}
}
