using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Torlevel.Gozcu
{
	/// <summary>
	/// Small "please wait" window shown while settings are written; the caller shows and hides it.
	/// </summary>
	public class Waiting : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblPleaseWait;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Waiting()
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
			this.lblPleaseWait = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lblPleaseWait
			// 
			this.lblPleaseWait.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
			this.lblPleaseWait.Location = new System.Drawing.Point(16, 24);
			this.lblPleaseWait.Name = "lblPleaseWait";
			this.lblPleaseWait.Size = new System.Drawing.Size(256, 24);
			this.lblPleaseWait.TabIndex = 0;
			this.lblPleaseWait.Text = "Please wait...";
			this.lblPleaseWait.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// Waiting
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.LightGray;
			this.ClientSize = new System.Drawing.Size(288, 72);
			this.ControlBox = false;
			this.Controls.Add(this.lblPleaseWait);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Waiting";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Please Wait";
			this.TopMost = true;
			this.ResumeLayout(false);

		}
		#endregion
	}
}
