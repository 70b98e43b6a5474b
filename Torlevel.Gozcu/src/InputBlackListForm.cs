/*
 * A dialog that collects one piece of text and hands it to its caller through one of three events,
 * chosen by the InputType given to the constructor. On Load the label caption is set from
 * resources for that type. Add rejects empty text with an error box; otherwise it raises the
 * matching event and closes the form. Enter routes to Add and Escape routes to Close, since those
 * buttons are the form's AcceptButton and CancelButton.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Torlevel.Gozcu.Common;

namespace Torlevel.Gozcu
{
	/// <summary>
	/// Summary description for InputBlackListForm.
	/// </summary>
	public class InputBlackListForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox txtBlackListKeyword;
		private System.Windows.Forms.Label lblKelime;
		private DotNetSkin.SkinControls.SkinButton btnClose;
		private DotNetSkin.SkinControls.SkinButton btnAdd;
		// Required designer variable.
		private System.ComponentModel.Container components = null;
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
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.txtBlackListKeyword = new System.Windows.Forms.TextBox();
			this.lblKelime = new System.Windows.Forms.Label();
			this.btnAdd = new DotNetSkin.SkinControls.SkinButton();
			this.btnClose = new DotNetSkin.SkinControls.SkinButton();
			this.SuspendLayout();
			// 
			// txtBlackListKeyword
			// 
			this.txtBlackListKeyword.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(162)));
			this.txtBlackListKeyword.Location = new System.Drawing.Point(24, 32);
			this.txtBlackListKeyword.Name = "txtBlackListKeyword";
			this.txtBlackListKeyword.Size = new System.Drawing.Size(232, 21);
			this.txtBlackListKeyword.TabIndex = 0;
			this.txtBlackListKeyword.Text = "";
			// 
			// lblKelime
			// 
			this.lblKelime.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(162)));
			this.lblKelime.Location = new System.Drawing.Point(24, 8);
			this.lblKelime.Name = "lblKelime";
			this.lblKelime.Size = new System.Drawing.Size(232, 23);
			this.lblKelime.TabIndex = 3;
			this.lblKelime.Text = "Forbidden Word";
			// 
			// btnAdd
			// 
			this.btnAdd.Location = new System.Drawing.Point(96, 64);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new System.Drawing.Size(80, 32);
			this.btnAdd.TabIndex = 4;
			this.btnAdd.Text = "Add";
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// btnClose
			// 
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.Location = new System.Drawing.Point(184, 64);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(75, 32);
			this.btnClose.TabIndex = 5;
			this.btnClose.Text = "Close";
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// InputBlackListForm
			// 
			this.AcceptButton = this.btnAdd;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.LightGray;
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(266, 101);
			this.ControlBox = false;
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.btnAdd);
			this.Controls.Add(this.lblKelime);
			this.Controls.Add(this.txtBlackListKeyword);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "InputBlackListForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Add Forbidden Word";
			this.Load += new System.EventHandler(this.InputBlackListForm_Load);
			this.ResumeLayout(false);

		}
		#endregion

		#region Private Variables
		/// <summary>
		/// Fixed once in the constructor; it decides both the label caption set on Load and which
		/// event Add raises.
		/// </summary>
		private InputType m_InputType;
		/// <summary>
		/// Events are backed by explicit delegate fields so btnAdd_Click can invoke them directly.
		/// </summary>
		protected RestrictedSitesAddedEvent _RestrictedSitesAdded;
		protected AllowedSitesAddedEvent _AllowedSitesAdded;
		protected KeywordAddedEvent _KeywordAdded;
		#endregion

		#region Public Methods
		/// <summary>
		/// The type is stored before the form is built so it is in place when Load later fires;
		/// Localize is passed the form only after its controls exist.
		/// </summary>
		public InputBlackListForm(InputType inputType)
		{
			m_InputType = inputType;
			InitializeComponent();
			Localize();
		}
		#endregion

		#region Private Methods
		void Localize()
		{
			Localization.Localize(this);
		}
		#endregion
		#region Public Enumerations
		/// <summary>
		/// Selects which of the three events receives the entered text and which resource key
		/// supplies the label caption.
		/// </summary>
		public enum InputType
		{
			BlackKeyword,
			AllowedSites,
			RestrictedSites
		}
		#endregion
		#region Public Events
		/// <summary>
		/// The add and remove accessors store handlers in the protected fields, so derived forms
		/// can reach the subscriber lists as well.
		/// </summary>
		public event RestrictedSitesAddedEvent RestrictedSitesAdded
		{
			add { _RestrictedSitesAdded += value; }
			remove { _RestrictedSitesAdded -= value; }
		}
		public event AllowedSitesAddedEvent AllowedSitesAdded
		{
			add { _AllowedSitesAdded += value; }
			remove { _AllowedSitesAdded -= value; }
		}
		public event KeywordAddedEvent KeywordAdded
		{
			add { _KeywordAdded += value; }
			remove { _KeywordAdded -= value; }
		}
		#endregion
		#region Public Delegates
		public delegate void RestrictedSitesAddedEvent(string keyword);
		public delegate void AllowedSitesAddedEvent(string keyword);
		public delegate void KeywordAddedEvent(string keyword);
		#endregion
		#region EventHandler Methods
		/// <summary>
		/// Only non-empty text reaches a handler. For example, "abc" with AllowedSites goes to
		/// AllowedSitesAdded and the form closes. Text of a single space " " is not String.Empty,
		/// so it is passed on unchanged.
		/// </summary>
		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			if(txtBlackListKeyword.Text != String.Empty)
			{
				switch (this.m_InputType)
				{
					case InputType.BlackKeyword:
					{
						this._KeywordAdded(this.txtBlackListKeyword.Text);
						break;
					}
					case InputType.AllowedSites:
					{
						this._AllowedSitesAdded(this.txtBlackListKeyword.Text);
						break;
					}
					case InputType.RestrictedSites:
					{
						this._RestrictedSitesAdded(this.txtBlackListKeyword.Text);
						break;
					}
					default:
					{
						break;
					}
				}
				// Reached after every branch, including default, so the form closes even when no
				// event was raised.
				this.Close();
			}
			else
			{
				// The label's current text names the field, so the message matches the localized
				// caption that Load chose.
				MessageBox.Show(String.Format("{0} can not be empty.",this.lblKelime.Text),"Torlevel Parental Control", MessageBoxButtons.OK , MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Also reached by Escape, because btnClose is the form's CancelButton.
		/// </summary>
		private void btnClose_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Load runs after the constructor's Localize call, so these captions replace whatever the
		/// label held before.
		/// </summary>
		private void InputBlackListForm_Load(object sender, System.EventArgs e)
		{
			switch (this.m_InputType)
			{
				case InputType.BlackKeyword:
				{
					this.lblKelime.Text = Resource.Get("ForbiddenWord");
					break;
				}
				case InputType.AllowedSites:
				{
					this.lblKelime.Text = Resource.Get ("AllowedWebSite");
					break;
				}
				case InputType.RestrictedSites:
				{
					this.lblKelime.Text = Resource.Get("ForbiddenWebSite");
					break;
				}
				default:
				{
					break;
				}
			}
		}

		#endregion
	}
}
