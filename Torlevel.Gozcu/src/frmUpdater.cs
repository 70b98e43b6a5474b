/*
 * Drives an update check through the shared ApplicationUpdaterManager taken from
 * PasswordControl.TorlevelUpdater. The form subscribes to the updater's download and activation
 * events on Load and removes them on Closed. The check button asks the updater for manifests,
 * confirms with the user, marks every manifest to apply and starts the download. Progress events
 * fill two bars, and each finished manifest is collected. Once as many have finished as the check
 * returned, they are activated together. Handlers that touch controls first marshal onto the UI
 * thread with Invoke.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.ApplicationBlocks.Updater;
using Torlevel.Gozcu.Common;
using CustomTooltip;

namespace Torlevel.Gozcu
{
	/// <summary>
	/// Summary description for frmUpdater.
	/// </summary>
	public class frmUpdater : System.Windows.Forms.Form
	{
		#region Designer generated Code

		private DotNetSkin.SkinControls.SkinButton btnCheckForUpdates;
		private DotNetSkin.SkinControls.SkinButton btnCancel;
		private System.Windows.Forms.ProgressBar pgbDownloadFiles;
		private System.Windows.Forms.ProgressBar pgbDownloadBytes;
		private System.Windows.Forms.Label lblUpdaterDescription;
		private System.Windows.Forms.GroupBox grpDownloadProgress;
		private System.Windows.Forms.Label lblFilesComplete;
		private System.Windows.Forms.Label lblBytesComplete;
		private BalloonToolTip balloonToolTip1;
		// Required designer variable.
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Manifests whose download has finished in the current round; they are handed to Activate
		/// all at once and then cleared.
		/// </summary>
		ArrayList manifestsToBeActivated = new ArrayList();
		/// <summary>
		/// Count of manifests from the last check; activation waits for this many completions. With
		/// 3 manifests, activation runs on the third DownloadCompleted.
		/// </summary>
		int applicableManifests = 0;
		ApplicationUpdaterManager updater = null;

		public frmUpdater()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			Localize();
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblUpdaterDescription = new System.Windows.Forms.Label();
			this.btnCheckForUpdates = new DotNetSkin.SkinControls.SkinButton();
			this.pgbDownloadFiles = new System.Windows.Forms.ProgressBar();
			this.btnCancel = new DotNetSkin.SkinControls.SkinButton();
			this.lblFilesComplete = new System.Windows.Forms.Label();
			this.lblBytesComplete = new System.Windows.Forms.Label();
			this.pgbDownloadBytes = new System.Windows.Forms.ProgressBar();
			this.grpDownloadProgress = new System.Windows.Forms.GroupBox();
			this.balloonToolTip1 = new CustomTooltip.BalloonToolTip();
			this.grpDownloadProgress.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblUpdaterDescription
			// 
			this.balloonToolTip1.SetBalloonText(this.lblUpdaterDescription, null);
			this.lblUpdaterDescription.Location = new System.Drawing.Point(8, 16);
			this.lblUpdaterDescription.Name = "lblUpdaterDescription";
			this.lblUpdaterDescription.Size = new System.Drawing.Size(400, 40);
			this.lblUpdaterDescription.TabIndex = 0;
			this.lblUpdaterDescription.Text = "Torlevel Parental Control Updater is about to check for updates. This operation requires an available internet connection. Please click Check for updates when ready.";
			// 
			// btnCheckForUpdates
			// 
			this.balloonToolTip1.SetBalloonText(this.btnCheckForUpdates, null);
			this.btnCheckForUpdates.Location = new System.Drawing.Point(136, 64);
			this.btnCheckForUpdates.Name = "btnCheckForUpdates";
			this.btnCheckForUpdates.Size = new System.Drawing.Size(176, 32);
			this.btnCheckForUpdates.TabIndex = 1;
			this.btnCheckForUpdates.Text = "Check for Updates";
			this.btnCheckForUpdates.Click += new System.EventHandler(this.btnCheckForUpdates_Click);
			// 
			// pgbDownloadFiles
			// 
			this.balloonToolTip1.SetBalloonText(this.pgbDownloadFiles, null);
			this.pgbDownloadFiles.Location = new System.Drawing.Point(104, 24);
			this.pgbDownloadFiles.Name = "pgbDownloadFiles";
			this.pgbDownloadFiles.Size = new System.Drawing.Size(280, 23);
			this.pgbDownloadFiles.TabIndex = 2;
			// 
			// btnCancel
			// 
			this.balloonToolTip1.SetBalloonText(this.btnCancel, null);
			this.btnCancel.Location = new System.Drawing.Point(320, 64);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(80, 32);
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// lblFilesComplete
			// 
			this.balloonToolTip1.SetBalloonText(this.lblFilesComplete, null);
			this.lblFilesComplete.Location = new System.Drawing.Point(8, 32);
			this.lblFilesComplete.Name = "lblFilesComplete";
			this.lblFilesComplete.Size = new System.Drawing.Size(88, 23);
			this.lblFilesComplete.TabIndex = 5;
			this.lblFilesComplete.Text = "Files Complete";
			// 
			// lblBytesComplete
			// 
			this.balloonToolTip1.SetBalloonText(this.lblBytesComplete, null);
			this.lblBytesComplete.Location = new System.Drawing.Point(8, 64);
			this.lblBytesComplete.Name = "lblBytesComplete";
			this.lblBytesComplete.Size = new System.Drawing.Size(88, 23);
			this.lblBytesComplete.TabIndex = 7;
			this.lblBytesComplete.Text = "Bytes Complete";
			// 
			// pgbDownloadBytes
			// 
			this.balloonToolTip1.SetBalloonText(this.pgbDownloadBytes, null);
			this.pgbDownloadBytes.Location = new System.Drawing.Point(104, 56);
			this.pgbDownloadBytes.Name = "pgbDownloadBytes";
			this.pgbDownloadBytes.Size = new System.Drawing.Size(280, 23);
			this.pgbDownloadBytes.TabIndex = 6;
			// 
			// grpDownloadProgress
			// 
			this.balloonToolTip1.SetBalloonText(this.grpDownloadProgress, null);
			this.grpDownloadProgress.Controls.Add(this.pgbDownloadFiles);
			this.grpDownloadProgress.Controls.Add(this.lblFilesComplete);
			this.grpDownloadProgress.Controls.Add(this.lblBytesComplete);
			this.grpDownloadProgress.Controls.Add(this.pgbDownloadBytes);
			this.grpDownloadProgress.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(162)));
			this.grpDownloadProgress.Location = new System.Drawing.Point(8, 104);
			this.grpDownloadProgress.Name = "grpDownloadProgress";
			this.grpDownloadProgress.Size = new System.Drawing.Size(400, 100);
			this.grpDownloadProgress.TabIndex = 8;
			this.grpDownloadProgress.TabStop = false;
			this.grpDownloadProgress.Text = "Download Progress";
			// 
			// balloonToolTip1
			// 
			this.balloonToolTip1.BackColor = System.Drawing.SystemColors.Info;
			this.balloonToolTip1.ForeColor = System.Drawing.SystemColors.InfoText;
			this.balloonToolTip1.Title = "";
			// 
			// frmUpdater
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(416, 211);
			this.ControlBox = false;
			this.Controls.Add(this.grpDownloadProgress);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnCheckForUpdates);
			this.Controls.Add(this.lblUpdaterDescription);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmUpdater";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Torlevel Parental Control Updater";
			this.Closed += new System.EventHandler(this.frmUpdater_Closed);
			this.Load += new System.EventHandler(this.frmUpdater_Load);
			this.grpDownloadProgress.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		#endregion

		#region Private Variables
		/// <summary>
		/// Set by Cancel during a download and read only by the progress handler, which acts on it
		/// at the next progress event.
		/// </summary>
		bool cancel= false;
		/// <summary>
		/// True from DownloadStarted until an error or the last completion; it decides whether
		/// Cancel stops the download or just closes the window.
		/// </summary>
		bool downloadStarted = false;
		#endregion

		#region Private Methods
		void SetToolTips()
		{
			balloonToolTip1.SetBalloonText(this.lblBytesComplete , Resource.Get("ToolTip.BytesComplete"));				
			balloonToolTip1.SetBalloonText(this.lblFilesComplete , Resource.Get("ToolTip.FilesComplete"));				
		}
		void Localize()
		{
			SetToolTips();			
			Localization.Localize(this);
		}
		#endregion
		#region Private Eventhandler Methods
		private void btnCheckForUpdates_Click(object sender, System.EventArgs e)
		{
			CheckAndUpdate();
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			// While no download runs there is nothing to cancel, so Cancel just closes the window.
			if(downloadStarted)
			{
				cancel = true;
			}
			else
			{
				this.Close();
			}
		}

		private void frmUpdater_Load(object sender, System.EventArgs e)
		{
			// The updater is shared, so the open window subscribes once and lets go when it closes.
			updater = PasswordControl.TorlevelUpdater;
			// Each handler is a new delegate instance, but the -= calls in frmUpdater_Closed still
			// remove them, because delegates on the same method and target compare equal.
			updater.DownloadStarted += new DownloadStartedEventHandler(this.updater_DownloadStarted);
			updater.DownloadProgress += new DownloadProgressEventHandler(this.updater_DownloadProgress);
			updater.DownloadError += new DownloadErrorEventHandler(this.updater_DownloadError);
			updater.DownloadCompleted += new DownloadCompletedEventHandler(this.updater_DownloadCompleted);			
			updater.ActivationError += new ActivationErrorEventHandler(this.updater_ActivationError);			
			updater.ActivationInitializationAborted += new ActivationInitializationAbortedEventHandler(this.updater_ActivationInitializationAborted);			
		}

		private void frmUpdater_Closed(object sender, System.EventArgs e)
		{
			updater.DownloadStarted -= new DownloadStartedEventHandler(this.updater_DownloadStarted);
			updater.DownloadProgress -= new DownloadProgressEventHandler(this.updater_DownloadProgress);
			updater.DownloadError -= new DownloadErrorEventHandler(this.updater_DownloadError);
			updater.DownloadCompleted -= new DownloadCompletedEventHandler(this.updater_DownloadCompleted);			
			updater.ActivationError -= new ActivationErrorEventHandler(this.updater_ActivationError);			
			updater.ActivationInitializationAborted -= new ActivationInitializationAbortedEventHandler(this.updater_ActivationInitializationAborted);			
		}

		private void CheckAndUpdate()
		{
			try
			{
				// Runs synchronously on the UI thread; any exception from here through
				// BeginDownload lands in the catch below, which resets the button and bars.
				Manifest[] manifests = updater.CheckForUpdates();
				applicableManifests = manifests.Length;
				if(manifests.Length > 0)
				{
					bool applicableManifestExists = false;
					// The Apply flags only decide whether the update is offered at all.
					foreach(Manifest m in manifests)
					{
						if(m.Apply)
						{
							applicableManifestExists = true;
						}
					}
					if(!applicableManifestExists)
						MessageBox.Show(this,Resource.Get ("Message.UpdatesUnavailable"),Resource.Get("MessageBoxTitle"),MessageBoxButtons.OK,MessageBoxIcon.Information);
					else 
					{
						if(MessageBox.Show(this,Resource.Get("Message.UpdatesAvailable") , Resource.Get("MessageBoxTitle") , MessageBoxButtons.YesNo,MessageBoxIcon.Question) == DialogResult.Yes)
						{
							// After the user agrees, all manifests are marked to apply, not just
							// the flagged ones, which matches applicableManifests counting all of
							// them.
							foreach(Manifest m in manifests)
							{
								m.Apply = true;
							}
							// Disabled so a second check cannot start mid-download; only the error
							// paths enable it again.
							btnCheckForUpdates.Enabled = false;
							// Manifests left from a failed round would be counted again.
							manifestsToBeActivated.Clear();
							updater.BeginDownload(manifests);	
						}
	
					}
				}
				else
				{
					MessageBox.Show(this,Resource.Get("Message.UpdatesUnavailable"),Resource.Get("MessageBoxTitle"),MessageBoxButtons.OK,MessageBoxIcon.Information);
				}
			}
			catch
			{
				MessageBox.Show(Resource.Get("Message.UpdaterDownloadError") , Resource.MessageBoxTitle ,MessageBoxButtons.OK, MessageBoxIcon.Warning);
				btnCheckForUpdates.Enabled = true;
				pgbDownloadBytes.Value =0;
				pgbDownloadFiles.Value = 0;
			}
		}

		private void updater_DownloadStarted(object sender, DownloadStartedEventArgs e)
		{
			downloadStarted = true;
		}

		/// <summary>
		/// Raised by the updater, possibly off the UI thread; the progress bars are set here
		/// after marshalling onto the UI thread (Mono crashes painting bars set from another thread).
		/// </summary>
		private void updater_DownloadProgress(object sender, DownloadProgressEventArgs e)
		{
			if(InvokeRequired)
			{
				Invoke(new DownloadProgressEventHandler(updater_DownloadProgress), new object[] {sender, e});
				return;
			}
			// Cancelling closes the form, which then shows no more progress.
			if(cancel)
			{
				// Cancels only the manifest this event reports on.
				this.updater.CancelDownload(e.Manifest);
				this.Close();
				return;
			}
			// Multiplying before dividing keeps whole percentages. For example, 512 of 2048 bytes
			// gives 51200/2048 = 25, and 1 of 3 files gives 100/3 = 33 by integer division.
			int progressBytes = (int)(e.BytesTransferred*100/e.BytesTotal);
			int progressFiles = e.FilesTransferred*100/e.FilesTotal;
			pgbDownloadFiles.Value = progressFiles;
			pgbDownloadBytes.Value = progressBytes;
		}

		private void updater_DownloadError(object sender, ManifestErrorEventArgs e)
		{
			if(InvokeRequired)
			{
				Invoke(new DownloadErrorEventHandler(updater_DownloadError), new object[] {sender, e});
				return;
			}
			// Clearing the flag makes Cancel close the window again; the button and bars are reset
			// for another attempt.
			downloadStarted = false;
			MessageBox.Show(Resource.Get("Message.UpdaterDownloadError") , Resource.MessageBoxTitle ,MessageBoxButtons.OK, MessageBoxIcon.Warning);
			btnCheckForUpdates.Enabled = true;
			pgbDownloadBytes.Value =0;
			pgbDownloadFiles.Value = 0;
		}

		private void updater_DownloadCompleted(object sender, ManifestEventArgs e)
		{
			if(InvokeRequired)
			{
				Invoke(new DownloadCompletedEventHandler(updater_DownloadCompleted), new object[] {sender, e});
				return;
			}
			// The bars jump to full for each finished manifest, even while others are still
			// pending.
			pgbDownloadBytes.Value =100;
			pgbDownloadFiles.Value = 100;
			manifestsToBeActivated.Add(e.Manifest);
			if(manifestsToBeActivated.Count == applicableManifests)
			{
				downloadStarted = false;
				// This code already runs on the UI thread, so Invoke calls ActivateCall
				// synchronously before returning.
				this.Invoke(new ActivateCallHandler(this.ActivateCall));
			}
		}
		private void ActivateCall()
		{
			// The local variable shadows the field but fetches the same shared updater.
			ApplicationUpdaterManager updater = PasswordControl.TorlevelUpdater;
			updater.Activate((Manifest[])manifestsToBeActivated.ToArray(typeof(Manifest)));
			// Cleared after Activate so the next round counts from zero.
			manifestsToBeActivated.Clear();
		}

		private void updater_ActivationError(object sender, ManifestErrorEventArgs e)
		{
			// The exception's message is appended to the localized prefix and shown without an
			// owner window or title.
			MessageBox.Show(Resource.Get("Message.Exception")+e.Exception.Message);
		}

		private void updater_ActivationInitializationAborted(object sender, ManifestEventArgs e)
		{
			// Closing the form also triggers frmUpdater_Closed, which detaches every updater
			// handler.
			MessageBox.Show(this, "Torlevel Parental Control needs to restart for applying the updates, please restart the application.", "Torlevel Parental Control", MessageBoxButtons.OK , MessageBoxIcon.Information);
			this.Close();
		}
		#endregion
		/// <summary>
		/// A parameterless delegate used to pass ActivateCall to Invoke.
		/// </summary>
		public delegate void ActivateCallHandler();
		
	}
}
