using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Torlevel.Gozcu.Common;
using Torlevel.Gozcu.DataLayer;

namespace Torlevel.Gozcu
{
	/// <summary>
	/// Replaces the stored password after checking the current one.
	/// </summary>
	public class ChangePassword : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblCurrentPassword;
		private System.Windows.Forms.Label lblNewPassword;
		private System.Windows.Forms.Label lblNewPasswordRetype;
		private System.Windows.Forms.TextBox txtCurrentPassword;
		private System.Windows.Forms.TextBox txtNewPassword;
		private System.Windows.Forms.TextBox txtRetypePassword;
		private DotNetSkin.SkinControls.SkinButton btnOK;
		private DotNetSkin.SkinControls.SkinButton btnCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ChangePassword()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			Localization.Localize(this);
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

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lblCurrentPassword = new System.Windows.Forms.Label();
			this.lblNewPassword = new System.Windows.Forms.Label();
			this.lblNewPasswordRetype = new System.Windows.Forms.Label();
			this.txtCurrentPassword = new System.Windows.Forms.TextBox();
			this.txtNewPassword = new System.Windows.Forms.TextBox();
			this.txtRetypePassword = new System.Windows.Forms.TextBox();
			this.btnOK = new DotNetSkin.SkinControls.SkinButton();
			this.btnCancel = new DotNetSkin.SkinControls.SkinButton();
			this.SuspendLayout();
			// 
			// lblCurrentPassword
			// 
			this.lblCurrentPassword.Location = new System.Drawing.Point(8, 16);
			this.lblCurrentPassword.Name = "lblCurrentPassword";
			this.lblCurrentPassword.Size = new System.Drawing.Size(136, 16);
			this.lblCurrentPassword.TabIndex = 0;
			this.lblCurrentPassword.Text = "Current Password";
			// 
			// txtCurrentPassword
			// 
			this.txtCurrentPassword.Location = new System.Drawing.Point(152, 16);
			this.txtCurrentPassword.Name = "txtCurrentPassword";
			this.txtCurrentPassword.PasswordChar = '*';
			this.txtCurrentPassword.Size = new System.Drawing.Size(192, 21);
			this.txtCurrentPassword.TabIndex = 1;
			this.txtCurrentPassword.Text = "";
			// 
			// lblNewPassword
			// 
			this.lblNewPassword.Location = new System.Drawing.Point(8, 48);
			this.lblNewPassword.Name = "lblNewPassword";
			this.lblNewPassword.Size = new System.Drawing.Size(136, 16);
			this.lblNewPassword.TabIndex = 2;
			this.lblNewPassword.Text = "New Password";
			// 
			// txtNewPassword
			// 
			this.txtNewPassword.Location = new System.Drawing.Point(152, 48);
			this.txtNewPassword.Name = "txtNewPassword";
			this.txtNewPassword.PasswordChar = '*';
			this.txtNewPassword.Size = new System.Drawing.Size(192, 21);
			this.txtNewPassword.TabIndex = 3;
			this.txtNewPassword.Text = "";
			// 
			// lblNewPasswordRetype
			// 
			this.lblNewPasswordRetype.Location = new System.Drawing.Point(8, 80);
			this.lblNewPasswordRetype.Name = "lblNewPasswordRetype";
			this.lblNewPasswordRetype.Size = new System.Drawing.Size(136, 16);
			this.lblNewPasswordRetype.TabIndex = 4;
			this.lblNewPasswordRetype.Text = "Retype New Password";
			// 
			// txtRetypePassword
			// 
			this.txtRetypePassword.Location = new System.Drawing.Point(152, 80);
			this.txtRetypePassword.Name = "txtRetypePassword";
			this.txtRetypePassword.PasswordChar = '*';
			this.txtRetypePassword.Size = new System.Drawing.Size(192, 21);
			this.txtRetypePassword.TabIndex = 5;
			this.txtRetypePassword.Text = "";
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(184, 112);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 32);
			this.btnOK.TabIndex = 6;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(269, 112);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 32);
			this.btnCancel.TabIndex = 7;
			this.btnCancel.Text = "Cancel";
			// 
			// ChangePassword
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.LightGray;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(360, 156);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.txtRetypePassword);
			this.Controls.Add(this.lblNewPasswordRetype);
			this.Controls.Add(this.txtNewPassword);
			this.Controls.Add(this.lblNewPassword);
			this.Controls.Add(this.txtCurrentPassword);
			this.Controls.Add(this.lblCurrentPassword);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ChangePassword";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Change Password";
			this.ResumeLayout(false);

		}
		#endregion

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Only the current and new boxes are checked for emptiness; an empty retype box
				// fails the match check below.
				if (txtCurrentPassword.Text.Length == 0 || txtNewPassword.Text.Length == 0)
				{
					MessageBox.Show(Resource.Get("Message.PasswordEmpty"),Resource.MessageBoxTitle,MessageBoxButtons.OK,MessageBoxIcon.Error);
					return;
				}

				DbManager db = new DbManager();
				db.SetupConnection(Configuration.ConfigPath);
				db.addParameters("@USERPASS",txtCurrentPassword.Text);
				// The current password is verified before the new pair is compared, so a wrong
				// current password is reported even when the new entries also differ.
				if (Convert.ToInt32(db.ExecuteScalar("select count(*) from TBL_PASSWORD where ADMINPASSWORD=?")) == 0)
				{
					MessageBox.Show(Resource.Get("Message.PasswordWrong"),Resource.MessageBoxTitle,MessageBoxButtons.OK,MessageBoxIcon.Error);
					return;
				}

				if (!txtNewPassword.Text.Equals(txtRetypePassword.Text))
				{
					MessageBox.Show(Resource.Get("Message.PasswordsDontMatch"),Resource.MessageBoxTitle,MessageBoxButtons.OK,MessageBoxIcon.Warning);
					return;
				}

				db.SetupConnection(Configuration.ConfigPath);
				// Delete then insert leaves one row holding the new password. If the insert
				// throws, the table stays empty, which IsPasswordSet reads as no password.
				db.ExecuteNonQuery("delete from TBL_PASSWORD");

				db.SetupConnection(Configuration.ConfigPath);
				db.addParameters("@USERPASS",txtNewPassword.Text);
				db.ExecuteNonQuery("insert into TBL_PASSWORD (ADMINPASSWORD) VALUES(?)");

				MessageBox.Show(Resource.Get("Message.NewPasswordCreated"),Resource.MessageBoxTitle,MessageBoxButtons.OK,MessageBoxIcon.Information);
				Close();
			}
			catch (Exception ex)
			{
				// Any error leaves the dialog open. This box has no title or icon, unlike the
				// others.
				MessageBox.Show(Resource.Get("Message.Exception") + ex.Message);
			}
		}
	}
}
