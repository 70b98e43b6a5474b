/*
 * Lets the user recover the stored password by answering the reminder question. On load it reads
 * the question from TBL_PASSWORDREMINDER into a label. OK counts the reminder rows whose answer
 * equals the typed text. If there is at least one, it reads ADMINPASSWORD from TBL_PASSWORD and
 * shows it in a message box. Cancel, an empty answer or a wrong answer only show a message or
 * close, without writing to the database.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;

namespace Torlevel.Gozcu
{
	public class RemindPassword : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblPasswordReminderQuestion;
		private System.Windows.Forms.TextBox txtPasswordReminderAnswer;
		private DotNetSkin.SkinControls.SkinButton btnOK;
		private DotNetSkin.SkinControls.SkinButton btnCancel;
		private System.Windows.Forms.Label lblReminderQuestionDescription;
		private System.Windows.Forms.Label lblReminderAnswerDescription;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Localize runs after InitializeComponent so the controls exist when they are localized.
		/// </summary>
		public RemindPassword()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			Localize();
		}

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

		private void Localize()
		{
			Localization.Localize(this);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblReminderQuestionDescription = new System.Windows.Forms.Label();
			this.lblPasswordReminderQuestion = new System.Windows.Forms.Label();
			this.lblReminderAnswerDescription = new System.Windows.Forms.Label();
			this.txtPasswordReminderAnswer = new System.Windows.Forms.TextBox();
			this.btnOK = new DotNetSkin.SkinControls.SkinButton();
			this.btnCancel = new DotNetSkin.SkinControls.SkinButton();
			this.SuspendLayout();
			// 
			// lblReminderQuestionDescription
			// 
			this.lblReminderQuestionDescription.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(162)));
			this.lblReminderQuestionDescription.Location = new System.Drawing.Point(8, 8);
			this.lblReminderQuestionDescription.Name = "lblReminderQuestionDescription";
			this.lblReminderQuestionDescription.Size = new System.Drawing.Size(200, 23);
			this.lblReminderQuestionDescription.TabIndex = 0;
			this.lblReminderQuestionDescription.Text = "Your password reminder question:";
			// 
			// lblPasswordReminderQuestion
			// 
			this.lblPasswordReminderQuestion.Location = new System.Drawing.Point(8, 40);
			this.lblPasswordReminderQuestion.Name = "lblPasswordReminderQuestion";
			this.lblPasswordReminderQuestion.Size = new System.Drawing.Size(344, 48);
			this.lblPasswordReminderQuestion.TabIndex = 1;
			// 
			// lblReminderAnswerDescription
			// 
			this.lblReminderAnswerDescription.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(162)));
			this.lblReminderAnswerDescription.Location = new System.Drawing.Point(8, 96);
			this.lblReminderAnswerDescription.Name = "lblReminderAnswerDescription";
			this.lblReminderAnswerDescription.Size = new System.Drawing.Size(240, 23);
			this.lblReminderAnswerDescription.TabIndex = 2;
			this.lblReminderAnswerDescription.Text = "Type the answer below to retireve password:";
			// 
			// txtPasswordReminderAnswer
			// 
			this.txtPasswordReminderAnswer.Location = new System.Drawing.Point(8, 128);
			this.txtPasswordReminderAnswer.Name = "txtPasswordReminderAnswer";
			this.txtPasswordReminderAnswer.Size = new System.Drawing.Size(344, 20);
			this.txtPasswordReminderAnswer.TabIndex = 3;
			this.txtPasswordReminderAnswer.Text = "";
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(192, 160);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 32);
			this.btnOK.TabIndex = 4;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(280, 160);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 32);
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// RemindPassword
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.LightGray;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(360, 197);
			this.ControlBox = false;
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.txtPasswordReminderAnswer);
			this.Controls.Add(this.lblReminderAnswerDescription);
			this.Controls.Add(this.lblPasswordReminderQuestion);
			this.Controls.Add(this.lblReminderQuestionDescription);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RemindPassword";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Remind Password";
			this.Load += new System.EventHandler(this.RemindPassword_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// An empty answer is rejected before any database access.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			if (txtPasswordReminderAnswer.Text.Length == 0)
			{
				MessageBox.Show(Torlevel.Gozcu.Common.Resource.Get("Message.PasswordReminderEmpty"),Torlevel.Gozcu.Common.Resource.MessageBoxTitle,MessageBoxButtons.OK,MessageBoxIcon.Warning);
				return;
			}

			Torlevel.Gozcu.DataLayer.DbManager m_db = new Torlevel.Gozcu.DataLayer.DbManager();
			m_db.SetupConnection(Torlevel.Gozcu.Common.Configuration.ConfigPath);
			m_db.addParameters("@REMINDERANSWER",txtPasswordReminderAnswer.Text);
			// The count(*) result is cast to int. Zero means no reminder row carries the typed
			// answer, and any positive count is accepted.
			int result = (int)m_db.ExecuteScalar("select count(*) from TBL_PASSWORDREMINDER where ReminderAnswer=@REMINDERANSWER");

			if (result == 0)
			{
				MessageBox.Show(Torlevel.Gozcu.Common.Resource.Get("Message.PasswordReminderAnswerWrong"),Torlevel.Gozcu.Common.Resource.MessageBoxTitle,MessageBoxButtons.OK,MessageBoxIcon.Warning);
				return;
			}

			m_db.SetupConnection(Torlevel.Gozcu.Common.Configuration.ConfigPath);
			// SetupConnection is called again before the second query on the same DbManager. The
			// password is shown with a fixed caption rather than Resource.MessageBoxTitle.
			string password = m_db.ExecuteScalar("select ADMINPASSWORD from TBL_PASSWORD").ToString();
			MessageBox.Show(Torlevel.Gozcu.Common.Resource.Get("Message.PasswordIs") + password,"Torlevel Parental Control",MessageBoxButtons.OK,MessageBoxIcon.Information);
			Close();
		}

		/// <summary>
		/// On load, fills the label above the answer box with the stored reminder question, so the
		/// user sees what to answer.
		/// </summary>
		private void RemindPassword_Load(object sender, System.EventArgs e)
		{
			Torlevel.Gozcu.DataLayer.DbManager m_db = new Torlevel.Gozcu.DataLayer.DbManager();
			m_db.SetupConnection(Torlevel.Gozcu.Common.Configuration.ConfigPath);
			string question = m_db.ExecuteScalar("select ReminderQuestion from TBL_PASSWORDREMINDER").ToString();
			lblPasswordReminderQuestion.Text = question;
		}
	}
}
