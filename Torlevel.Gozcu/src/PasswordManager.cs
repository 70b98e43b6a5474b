/*
 * Runs the first-use password setup: the user types a new password twice plus a reminder question
 * and answer, and the form checks them, replaces the row in TBL_PASSWORD and adds a row to
 * TBL_PASSWORDREMINDER. After a successful save it closes itself, raises NewPasswordCreated with
 * the new password text and shows the main form given to the constructor. The constructor builds
 * the designer layout first, then sets the tool-tip texts and localizes the form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Torlevel.Gozcu
{
	public class PasswordManager : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.TextBox txtRetypePassword;
		private System.Windows.Forms.TextBox txtPasswordReminderQuestion;
		private System.Windows.Forms.TextBox txtPasswordReminderAnswer;
		private System.Windows.Forms.Label lblPasswordDefinitionDescription;
		private System.Windows.Forms.Label lblNewPassword;
		private System.Windows.Forms.Label lblNewPasswordRetype;
		private System.Windows.Forms.GroupBox grpPassword;
		private System.Windows.Forms.GroupBox grpPasswordReminder;
		private System.Windows.Forms.Label lblReminderQuestion;
		private System.Windows.Forms.Label lblReminderAnswer;
		private CustomTooltip.BalloonToolTip balloonToolTip1;
		private DotNetSkin.SkinControls.SkinButton btnOK;
		
		public delegate void NewPasswordCreatedEvent(string newPassword);
		/// <summary>
		/// Subscribers are kept in the protected _NewPasswordCreated delegate, which btnOK_Click
		/// invokes directly after the database writes succeed.
		/// </summary>
		public event NewPasswordCreatedEvent NewPasswordCreated
		{
			add
			{
				this._NewPasswordCreated += value;
			}
			remove
			{
				this._NewPasswordCreated -= value;
			}
		}
		protected NewPasswordCreatedEvent _NewPasswordCreated;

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

		private void InitializeComponent()
		{
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.lblNewPassword = new System.Windows.Forms.Label();
			this.lblPasswordDefinitionDescription = new System.Windows.Forms.Label();
			this.lblNewPasswordRetype = new System.Windows.Forms.Label();
			this.txtRetypePassword = new System.Windows.Forms.TextBox();
			this.lblReminderQuestion = new System.Windows.Forms.Label();
			this.txtPasswordReminderQuestion = new System.Windows.Forms.TextBox();
			this.lblReminderAnswer = new System.Windows.Forms.Label();
			this.txtPasswordReminderAnswer = new System.Windows.Forms.TextBox();
			this.grpPassword = new System.Windows.Forms.GroupBox();
			this.grpPasswordReminder = new System.Windows.Forms.GroupBox();
			this.balloonToolTip1 = new CustomTooltip.BalloonToolTip();
			this.btnOK = new DotNetSkin.SkinControls.SkinButton();
			this.grpPassword.SuspendLayout();
			this.grpPasswordReminder.SuspendLayout();
			this.SuspendLayout();
			// 
			// txtPassword
			// 
			this.balloonToolTip1.SetBalloonText(this.txtPassword, null);
			this.txtPassword.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(162)));
			this.txtPassword.Location = new System.Drawing.Point(176, 32);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new System.Drawing.Size(240, 21);
			this.txtPassword.TabIndex = 5;
			this.txtPassword.Text = "";
			// 
			// lblNewPassword
			// 
			this.balloonToolTip1.SetBalloonText(this.lblNewPassword, null);
			this.lblNewPassword.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(162)));
			this.lblNewPassword.Location = new System.Drawing.Point(16, 32);
			this.lblNewPassword.Name = "lblNewPassword";
			this.lblNewPassword.Size = new System.Drawing.Size(88, 16);
			this.lblNewPassword.TabIndex = 4;
			this.lblNewPassword.Text = "New Password:";
			// 
			// lblPasswordDefinitionDescription
			// 
			this.balloonToolTip1.SetBalloonText(this.lblPasswordDefinitionDescription, null);
			this.lblPasswordDefinitionDescription.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(162)));
			this.lblPasswordDefinitionDescription.Location = new System.Drawing.Point(8, 16);
			this.lblPasswordDefinitionDescription.Name = "lblPasswordDefinitionDescription";
			this.lblPasswordDefinitionDescription.Size = new System.Drawing.Size(424, 56);
			this.lblPasswordDefinitionDescription.TabIndex = 8;
			this.lblPasswordDefinitionDescription.Text = "Welcome to Torlevel Parental Control. Since this is the first time you are using th" +
				"e application a password must be specified. This password will be used to access" +
				" Torlevel Parental Control in order to change settings.";
			// 
			// lblNewPasswordRetype
			// 
			this.balloonToolTip1.SetBalloonText(this.lblNewPasswordRetype, null);
			this.lblNewPasswordRetype.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(162)));
			this.lblNewPasswordRetype.Location = new System.Drawing.Point(16, 64);
			this.lblNewPasswordRetype.Name = "lblNewPasswordRetype";
			this.lblNewPasswordRetype.Size = new System.Drawing.Size(136, 16);
			this.lblNewPasswordRetype.TabIndex = 9;
			this.lblNewPasswordRetype.Text = "Retype Password:";
			// 
			// txtRetypePassword
			// 
			this.balloonToolTip1.SetBalloonText(this.txtRetypePassword, null);
			this.txtRetypePassword.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(162)));
			this.txtRetypePassword.Location = new System.Drawing.Point(176, 64);
			this.txtRetypePassword.Name = "txtRetypePassword";
			this.txtRetypePassword.PasswordChar = '*';
			this.txtRetypePassword.Size = new System.Drawing.Size(240, 21);
			this.txtRetypePassword.TabIndex = 10;
			this.txtRetypePassword.Text = "";
			// 
			// lblReminderQuestion
			// 
			this.balloonToolTip1.SetBalloonText(this.lblReminderQuestion, null);
			this.lblReminderQuestion.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(162)));
			this.lblReminderQuestion.Location = new System.Drawing.Point(16, 24);
			this.lblReminderQuestion.Name = "lblReminderQuestion";
			this.lblReminderQuestion.Size = new System.Drawing.Size(112, 16);
			this.lblReminderQuestion.TabIndex = 11;
			this.lblReminderQuestion.Text = "Reminder Question:";
			// 
			// txtPasswordReminderQuestion
			// 
			this.balloonToolTip1.SetBalloonText(this.txtPasswordReminderQuestion, null);
			this.txtPasswordReminderQuestion.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(162)));
			this.txtPasswordReminderQuestion.Location = new System.Drawing.Point(176, 24);
			this.txtPasswordReminderQuestion.Name = "txtPasswordReminderQuestion";
			this.txtPasswordReminderQuestion.Size = new System.Drawing.Size(240, 21);
			this.txtPasswordReminderQuestion.TabIndex = 12;
			this.txtPasswordReminderQuestion.Text = "";
			// 
			// lblReminderAnswer
			// 
			this.balloonToolTip1.SetBalloonText(this.lblReminderAnswer, null);
			this.lblReminderAnswer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(162)));
			this.lblReminderAnswer.Location = new System.Drawing.Point(16, 56);
			this.lblReminderAnswer.Name = "lblReminderAnswer";
			this.lblReminderAnswer.Size = new System.Drawing.Size(104, 16);
			this.lblReminderAnswer.TabIndex = 13;
			this.lblReminderAnswer.Text = "Reminder Answer:";
			// 
			// txtPasswordReminderAnswer
			// 
			this.balloonToolTip1.SetBalloonText(this.txtPasswordReminderAnswer, null);
			this.txtPasswordReminderAnswer.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(162)));
			this.txtPasswordReminderAnswer.Location = new System.Drawing.Point(176, 56);
			this.txtPasswordReminderAnswer.Name = "txtPasswordReminderAnswer";
			this.txtPasswordReminderAnswer.Size = new System.Drawing.Size(240, 21);
			this.txtPasswordReminderAnswer.TabIndex = 14;
			this.txtPasswordReminderAnswer.Text = "";
			// 
			// grpPassword
			// 
			this.balloonToolTip1.SetBalloonText(this.grpPassword, null);
			this.grpPassword.Controls.Add(this.lblNewPasswordRetype);
			this.grpPassword.Controls.Add(this.txtPassword);
			this.grpPassword.Controls.Add(this.lblNewPassword);
			this.grpPassword.Controls.Add(this.txtRetypePassword);
			this.grpPassword.Location = new System.Drawing.Point(8, 72);
			this.grpPassword.Name = "grpPassword";
			this.grpPassword.Size = new System.Drawing.Size(432, 100);
			this.grpPassword.TabIndex = 15;
			this.grpPassword.TabStop = false;
			this.grpPassword.Text = "Password";
			// 
			// grpPasswordReminder
			// 
			this.balloonToolTip1.SetBalloonText(this.grpPasswordReminder, null);
			this.grpPasswordReminder.Controls.Add(this.lblReminderQuestion);
			this.grpPasswordReminder.Controls.Add(this.txtPasswordReminderQuestion);
			this.grpPasswordReminder.Controls.Add(this.lblReminderAnswer);
			this.grpPasswordReminder.Controls.Add(this.txtPasswordReminderAnswer);
			this.grpPasswordReminder.Location = new System.Drawing.Point(8, 184);
			this.grpPasswordReminder.Name = "grpPasswordReminder";
			this.grpPasswordReminder.Size = new System.Drawing.Size(432, 88);
			this.grpPasswordReminder.TabIndex = 16;
			this.grpPasswordReminder.TabStop = false;
			this.grpPasswordReminder.Text = "Password Reminder";
			// 
			// balloonToolTip1
			// 
			this.balloonToolTip1.BackColor = System.Drawing.SystemColors.Info;
			this.balloonToolTip1.ForeColor = System.Drawing.SystemColors.InfoText;
			this.balloonToolTip1.Title = "";
			// 
			// btnOK
			// 
			this.balloonToolTip1.SetBalloonText(this.btnOK, null);
			this.btnOK.Location = new System.Drawing.Point(360, 280);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 32);
			this.btnOK.TabIndex = 17;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// PasswordManager
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.LightGray;
			this.ClientSize = new System.Drawing.Size(450, 317);
			this.ControlBox = false;
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.grpPasswordReminder);
			this.Controls.Add(this.grpPassword);
			this.Controls.Add(this.lblPasswordDefinitionDescription);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PasswordManager";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Password Definition";
			this.grpPassword.ResumeLayout(false);
			this.grpPasswordReminder.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private Form m_MainForm = null;

		/// <summary>
		/// mainForm is kept so it can be shown once a password is saved. InitializeComponent must
		/// run before Localize, because SetToolTips sets texts on labels that InitializeComponent
		/// creates.
		/// </summary>
		public PasswordManager(Form mainForm)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			m_MainForm = mainForm;
			Localize();
		}

		/// <summary>
		/// Replaces the null balloon texts set in InitializeComponent with resource strings, but
		/// only for the four input labels.
		/// </summary>
		private void SetToolTips()
		{
			balloonToolTip1.SetBalloonText(lblNewPassword,Torlevel.Gozcu.Common.Resource.Get("ToolTip.NewPassword"));
			balloonToolTip1.SetBalloonText(lblNewPasswordRetype,Torlevel.Gozcu.Common.Resource.Get("ToolTip.NewPasswordRetype"));
			balloonToolTip1.SetBalloonText(lblReminderQuestion,Torlevel.Gozcu.Common.Resource.Get("ToolTip.PasswordReminderQuestion"));
			balloonToolTip1.SetBalloonText(lblReminderAnswer,Torlevel.Gozcu.Common.Resource.Get("ToolTip.PasswordReminderAnswer"));
		}

		private void Localize()
		{
			SetToolTips();
			Localization.Localize(this);
		}

		/// <summary>
		/// Checks run in a fixed order: the retyped password must match, then the password must not
		/// be empty, then both reminder fields must be filled. The first failing check shows a
		/// warning and returns before the database is touched. For example, two empty password
		/// boxes pass the match check but stop at the length check.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (!txtPassword.Text.Equals(txtRetypePassword.Text))
				{
					MessageBox.Show(Torlevel.Gozcu.Common.Resource.Get("Message.PasswordsDontMatch"),Torlevel.Gozcu.Common.Resource.MessageBoxTitle,MessageBoxButtons.OK,MessageBoxIcon.Warning);
					return;
				}

				if (txtPassword.Text.Length == 0)
				{
					MessageBox.Show(Torlevel.Gozcu.Common.Resource.Get("Message.PasswordEmpty"),Torlevel.Gozcu.Common.Resource.MessageBoxTitle,MessageBoxButtons.OK,MessageBoxIcon.Warning);
					return;
				}

				if ((txtPasswordReminderAnswer.Text.Length == 0)||(txtPasswordReminderQuestion.Text.Length == 0))
				{
					MessageBox.Show(Torlevel.Gozcu.Common.Resource.Get("Message.PasswordReminderEmpty"),Torlevel.Gozcu.Common.Resource.MessageBoxTitle,MessageBoxButtons.OK,MessageBoxIcon.Warning);
					return;
				}

				// The delete runs before the insert so the old password row is gone when the new
				// one is written. SetupConnection is called again before each statement.
				Torlevel.Gozcu.DataLayer.DbManager m_db = new Torlevel.Gozcu.DataLayer.DbManager();
				m_db.SetupConnection(Torlevel.Gozcu.Common.Configuration.ConfigPath);

				//delete existing password
				m_db.ExecuteNonQuery("delete from TBL_PASSWORD");

				m_db.SetupConnection(Torlevel.Gozcu.Common.Configuration.ConfigPath);
				m_db.addParameters("@USERPASS",txtPassword.Text);
				m_db.ExecuteNonQuery("insert into TBL_PASSWORD (ADMINPASSWORD) VALUES(?)");

				// A new DbManager is used for the reminder insert, so its two parameters go to a
				// new object instead of the one that already holds @USERPASS.
				m_db = new Torlevel.Gozcu.DataLayer.DbManager();
				m_db.SetupConnection(Torlevel.Gozcu.Common.Configuration.ConfigPath);
				m_db.addParameters("@REMINDERQUESTION",txtPasswordReminderQuestion.Text);
				m_db.addParameters("@REMINDERANSWER",txtPasswordReminderAnswer.Text);
				m_db.ExecuteNonQuery("insert into TBL_PASSWORDREMINDER (ReminderQuestion, ReminderAnswer) VALUES (@REMINDERQUESTION , @REMINDERANSWER)");

				MessageBox.Show(Torlevel.Gozcu.Common.Resource.Get("Message.NewPasswordCreated"),Torlevel.Gozcu.Common.Resource.MessageBoxTitle,MessageBoxButtons.OK,MessageBoxIcon.Information);
				// The form closes first. Subscribers then receive the plain password text, and the
				// main form passed to the constructor is made visible.
				Close();
				_NewPasswordCreated(txtPassword.Text);
				m_MainForm.Show();
			}
			catch (Exception ex)
			{
				// An exception thrown before Close leaves this dialog open and shows the message
				// after the localized prefix.
				MessageBox.Show(Torlevel.Gozcu.Common.Resource.Get("Message.Exception") + ex.Message);
			}
		}
	}
}
