/*
 * Shows the shortcuts of the user's Programs folder and the all-users Programs folder as a
 * checkbox tree, and keeps a database table of the program paths that are forbidden. At startup
 * and on Refresh, SetStartupParameters rebuilds the tree through FileAndDirSearch and DirSearch,
 * with each shortcut node carrying its resolved target in Tag. SelectPrograms then reloads
 * RestrictedPrograms and ticks each node whose Tag matches a stored PATH. Ticking a node rewrites
 * the whole table from the ticked nodes and kills running processes named after each ticked
 * target. A FileSystemWatcher on each ticked program's folder moves the stored path when a file
 * there is renamed, while isEventEnabled keeps code-made ticks from triggering the save.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Diagnostics;
using Torlevel.Gozcu.Common;
using Torlevel.Gozcu.DataLayer;
using Microsoft.Win32;

namespace Torlevel.Gozcu
{
	/// <summary>
	/// Lets the user select the applications that are forbidden to run.
	/// </summary>
	public class ProgramRunControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.TreeView treeView1;
		private DotNetSkin.SkinControls.SkinButton btnSave;
		private CustomTooltip.BalloonToolTip balloonToolTip1;
		private System.Windows.Forms.Label lblApplications;
		private System.Windows.Forms.Label lblForbiddenApplicationDescription;
		private System.Windows.Forms.ImageList treeViewImageList;
		private DotNetSkin.SkinControls.SkinButton btnRefresh;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// False while the tree is built or ticked by code, so treeView1_AfterCheck does not
		/// rewrite the table for each programmatic change; the constructor and btnRefresh_Click set
		/// it to true once a scan is done.
		/// </summary>
		private bool isEventEnabled = false;
		/// <summary>
		/// FileSystemWatcher objects started by SetSelected, one per ticked program whose path has
		/// a folder part; SelectPrograms disposes and clears them before each new scan.
		/// </summary>
		private System.Collections.ArrayList fileWatchers = new System.Collections.ArrayList();
		/// <summary>
		/// Rows of TBL_RESTRICTEDPROGRAMS as last read by FillTable; SetSelected matches node paths
		/// against its PATH column. It is null until the first FillTable call.
		/// </summary>
		public System.Data.DataTable RestrictedPrograms = null;

		public ProgramRunControl()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// The splash form is shown and DoEvents lets it paint before the scan of the shortcut
			// folders keeps the UI thread busy.
			frmSplash splash = new frmSplash();
			splash.Show();
			splash.Focus();
			Application.DoEvents();
			
			SetStartupParameters();
			
			splash.Close();
			splash.Dispose();
			
			// Enabled only after the first scan, so the nodes that SetSelected ticks do not run
			// the save logic in treeView1_AfterCheck.
			isEventEnabled = true;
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
			this.components = new System.ComponentModel.Container();
			this.balloonToolTip1 = new CustomTooltip.BalloonToolTip();
			this.btnRefresh = new DotNetSkin.SkinControls.SkinButton();
			this.treeView1 = new System.Windows.Forms.TreeView();
			this.lblApplications = new System.Windows.Forms.Label();
			this.btnSave = new DotNetSkin.SkinControls.SkinButton();
			this.lblForbiddenApplicationDescription = new System.Windows.Forms.Label();
			this.treeViewImageList = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// balloonToolTip1
			// 
			this.balloonToolTip1.BackColor = System.Drawing.SystemColors.Info;
			this.balloonToolTip1.ForeColor = System.Drawing.SystemColors.InfoText;
			this.balloonToolTip1.Title = "";
			this.balloonToolTip1.SetBalloonText(this.btnRefresh, null);
			// 
			// btnRefresh
			// 
			this.btnRefresh.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World, ((System.Byte)(162)));
			this.btnRefresh.Location = new System.Drawing.Point(536, 488);
			this.btnRefresh.Name = "btnRefresh";
			this.btnRefresh.Size = new System.Drawing.Size(96, 32);
			this.btnRefresh.TabIndex = 1;
			this.btnRefresh.Text = "Refresh";
			this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
			// 
			// treeView1
			// 
			this.balloonToolTip1.SetBalloonText(this.treeView1, null);
			this.treeView1.CheckBoxes = true;
			this.treeView1.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((System.Byte)(162)));
			this.treeView1.ImageIndex = -1;
			this.treeView1.ItemHeight = 16;
			this.treeView1.Location = new System.Drawing.Point(56, 120);
			this.treeView1.Name = "treeView1";
			this.treeView1.SelectedImageIndex = -1;
			this.treeView1.Size = new System.Drawing.Size(576, 360);
			this.treeView1.TabIndex = 2;
			this.treeView1.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterCheck);
			this.treeView1.BeforeCheck += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView1_BeforeCheck);
			// 
			// lblApplications
			// 
			this.balloonToolTip1.SetBalloonText(this.lblApplications, null);
			this.lblApplications.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World, ((System.Byte)(162)));
			this.lblApplications.ForeColor = System.Drawing.Color.Black;
			this.lblApplications.Location = new System.Drawing.Point(152, 48);
			this.lblApplications.Name = "lblApplications";
			this.lblApplications.Size = new System.Drawing.Size(408, 32);
			this.lblApplications.TabIndex = 4;
			this.lblApplications.Text = "Applications";
			this.lblApplications.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// btnSave
			// 
			this.balloonToolTip1.SetBalloonText(this.btnSave, null);
			this.btnSave.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World, ((System.Byte)(162)));
			this.btnSave.Location = new System.Drawing.Point(480, 536);
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size(104, 32);
			this.btnSave.TabIndex = 5;
			this.btnSave.Text = "Save";
			this.btnSave.Visible = false;
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			// 
			// lblForbiddenApplicationDescription
			// 
			this.balloonToolTip1.SetBalloonText(this.lblForbiddenApplicationDescription, null);
			this.lblForbiddenApplicationDescription.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World, ((System.Byte)(162)));
			this.lblForbiddenApplicationDescription.ForeColor = System.Drawing.Color.Black;
			this.lblForbiddenApplicationDescription.Location = new System.Drawing.Point(56, 96);
			this.lblForbiddenApplicationDescription.Name = "lblForbiddenApplicationDescription";
			this.lblForbiddenApplicationDescription.Size = new System.Drawing.Size(576, 21);
			this.lblForbiddenApplicationDescription.TabIndex = 6;
			this.lblForbiddenApplicationDescription.Text = "Select forbidden applications from the list below.";
			// 
			// treeViewImageList
			// 
			this.treeViewImageList.ImageSize = new System.Drawing.Size(16, 16);
			this.treeViewImageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// ProgramRunControl
			// 
			this.BackColor = System.Drawing.Color.LightGray;
			this.balloonToolTip1.SetBalloonText(this, null);
			this.Controls.Add(this.lblForbiddenApplicationDescription);
			this.Controls.Add(this.btnSave);
			this.Controls.Add(this.lblApplications);
			this.Controls.Add(this.treeView1);
			this.Controls.Add(this.btnRefresh);
			this.Name = "ProgramRunControl";
			this.Size = new System.Drawing.Size(704, 592);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The tree's balloon text is set from the resource strings before Localization applies
		/// texts to the rest of the control.
		/// </summary>
		public void Localize()
		{
			this.SetBalloonToolTips();
			Localization.Localize(this);
		}

		private void SetBalloonToolTips()
		{
			balloonToolTip1.SetBalloonText(treeView1,Resource.Get("ToolTip.ForbiddenApplicationList"));
		}

		private void FillTable()
		{
			// Reads the whole table on each call and replaces RestrictedPrograms with a fresh
			// DataTable.
			DbManager db = new DbManager();
			db.SetupConnection(Configuration.ConfigPath);
			RestrictedPrograms = db.ExecuteDataSet("select * from TBL_RESTRICTEDPROGRAMS").Tables[0];
		}
		private void SelectPrograms()
		{
			FillTable();
			// The watchers of an earlier scan are let go; SetSelected starts those still needed.
			foreach(FileSystemWatcher fW in this.fileWatchers)
			{
				fW.Dispose();
			}
			this.fileWatchers.Clear();
			// Nodes[0] is the All Programs root added by SetStartupParameters, so the walk covers
			// every shortcut node in the tree.
			SetSelected(treeView1.Nodes[0]);
		}

		/// <summary>
		/// Resolves a .lnk file to a ShortcutInfo holding the value to store and the index of its
		/// icon in treeViewImageList. The flags keep the shell from showing UI, updating the link
		/// or searching for a moved target. When the target contains one of the listed icon-host
		/// file names, a fixed executable name replaces the whole path, so such a node's Tag holds
		/// a bare file name.
		/// </summary>
		private ShortcutInfo GetShortcutInfo(string file)
		{
			ShellLink link = new ShellLink();
			link.Open(file,Handle,
				ShellLink.EShellLinkResolveFlags.SLR_NO_UI | 
				ShellLink.EShellLinkResolveFlags.SLR_NOUPDATE | 
				ShellLink.EShellLinkResolveFlags.SLR_NOSEARCH);

			string name = link.Target;
			if(link.Target.IndexOf("xlicons.exe")>-1)
			{
				name = "EXCEL.EXE";
			}
			else if(link.Target.IndexOf("pptico.exe")>-1)
			{
				name = "POWERPNT.EXE";
			}
			else if(link.Target.IndexOf("outicon.exe")>-1)
			{
				name = "OUTLOOK.EXE";
			}
			else if(link.Target.IndexOf("visicon.exe")>-1)
			{
				name = "VISIO.EXE";
			}
			else if(link.Target.IndexOf("wordicon.exe")>-1)
			{
				name = "WINWORD.EXE";
			}
			else if(link.Target.IndexOf("accicons.exe")>-1)
			{
				name = "MSACCESS.EXE";
			}
			else if(link.Target.IndexOf("inficon.exe")>-1)
			{
				name = "INFOPATH.EXE";
			}
			else if(link.Target.IndexOf("pubs.exe")>-1)
			{
				name = "MSPUBLISHER.EXE";
			}
			else if(link.Target.IndexOf("pj11icon.exe")>-1)
			{
				name = "WINPROJ.EXE";
			}
			else if(link.Target.IndexOf("SC_Reader_PM.i c o")>-1)
			{ 
				name = "AcroRd32.exe";
			}
			else if(link.Target.IndexOf("joticon.exe")>-1)
			{ 
				name = "ONENOTE.EXE";
			}

			int imageIndex = -1;
			try
			{
				if(link.LargeIcon == null)
				{
					imageIndex = -1;
				}
				// The icon is appended, so its index is the last one: with the folder icon at 0
				// and two shortcut icons at 1 and 2, Count becomes 4 and the new icon gets index
				// 3. If adding throws, the node shows no image (-1).
				this.treeViewImageList.Images.Add(link.LargeIcon);
				imageIndex = this.treeViewImageList.Images.Count - 1;
			}
			catch
			{
				imageIndex = -1;
			}
			
			return new ShortcutInfo(name,imageIndex);
		}

		/// <summary>
		/// Recursively ticks each node below parentNode whose Tag equals a PATH in
		/// RestrictedPrograms. Single quotes are doubled because DataTable.Select takes a filter
		/// expression in which string literals sit between quotes; C:\x's\a.exe becomes
		/// C:\x''s\a.exe.
		/// </summary>
		private void SetSelected(TreeNode parentNode)
		{
			string path = string.Empty;
			string oldPath = string.Empty;
			for(int i=0;i<parentNode.Nodes.Count;i++)
			{
				if(parentNode.Nodes[i].Tag != null)
				{
					path = parentNode.Nodes[i].Tag.ToString();
					string escapedPath = path.Replace("'","''");
					if(this.RestrictedPrograms.Select("PATH='" + escapedPath + "'").Length>0)
					{
						parentNode.Nodes[i].Checked = true;

						//Check for program renaming
						if(path.IndexOf(Path.DirectorySeparatorChar)>-1)
						{
							oldPath = Path.GetDirectoryName(path);
							FileSystemWatcher fW = new FileSystemWatcher(oldPath);
							fW.EnableRaisingEvents = true;
							fW.Renamed += new RenamedEventHandler(this.fW_Renamed);
							this.fileWatchers.Add(fW);
						}
					}
				}
				// Recursion runs for every child, tagged or not, so shortcuts inside folder nodes
				// are reached.
				SetSelected(parentNode.Nodes[i]);
			}
		}

		/// <summary>
		/// Returns the all-users Programs folder from the Shell Folders registry key, or an empty
		/// string when the value is missing.
		/// </summary>
		private string GetDirectoryPath()
		{
			string Common = string.Empty;
			RegistryKey regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders");
			if(regKey.GetValue("Common Programs") != null)
			{
				Common = regKey.GetValue("Common Programs").ToString();
			}
			regKey.Close();
			return Common;
		}

		/// <summary>
		/// Builds the tree from scratch: the user's Programs folder first, then the all-users one,
		/// both under the same root, so DirSearch merges subfolders that have the same name in
		/// both. Called by the constructor and by btnRefresh_Click, which clears the nodes first.
		/// </summary>
		private void SetStartupParameters()
		{
			// The folder icon has to be image 0, because folder nodes and the root use ImageIndex
			// 0; the images of an earlier scan are dropped first.
			this.treeViewImageList.Images.Clear();
			System.Drawing.Image img = System.Drawing.Image.FromFile(Path.Combine(Application.StartupPath, "images", "FOLDER.ICO"));
			this.treeViewImageList.Images.Add(img);
			this.treeView1.ImageList = this.treeViewImageList;

			TreeNode tnAll = new TreeNode("All Programs");
			tnAll.ImageIndex = 0;
			treeView1.Nodes.Add(tnAll);

			string Programs = Environment.GetFolderPath(Environment.SpecialFolder.Programs);

			if(Programs!=string.Empty)
			{
				FileAndDirSearch(Programs,tnAll);
			}

			string Common = GetDirectoryPath();
			if(Common!=string.Empty)
			{
				FileAndDirSearch(Common,tnAll);
			}
			SelectPrograms();
		}

		/// <summary>
		/// For every ticked node with a non-empty Tag, at any depth below parentNode, inserts its
		/// path into TBL_RESTRICTEDPROGRAMS and kills running processes named after the target.
		/// Callers delete all rows first, so the table ends up with one row per ticked node.
		/// </summary>
		private void ControlCheckedApplications(TreeNode parentNode)
		{
			DbManager db = new DbManager();
			for(int i=0;i<parentNode.Nodes.Count;i++)
			{
				if(parentNode.Nodes[i].Checked && parentNode.Nodes[i].Tag != null && !parentNode.Nodes[i].Tag.Equals(string.Empty))
				{
					string targetPath = parentNode.Nodes[i].Tag.ToString();
					db.SetupConnection(Configuration.ConfigPath);
					FileInfo fi = new FileInfo(targetPath);
					// The path is stored as the node holds it, so that SetSelected finds it again.
					db.addParameters("PATH",targetPath);
					db.ExecuteNonQuery("insert into TBL_RESTRICTEDPROGRAMS (PATH) VALUES(?)");

					// Process names carry no extension, so the last dot and what follows are cut:
					// C:\apps\tool.exe gives tool, a bare Tag like EDITOR.EXE gives EDITOR, and a
					// name without a dot is used whole.
					string fileName = fi.Name;
					if(fileName.LastIndexOf(".") > -1)
					{
						fileName = fileName.Substring(0,fileName.LastIndexOf("."));
					}
					// Errors while listing or killing processes are ignored, so they do not abort
					// the save or the walk over the remaining nodes.
					try
					{
						Process[] appToKill = Process.GetProcessesByName(fileName); 

						foreach (Process p in appToKill)
						{
							p.Kill();
						}
					}
					catch
					{}
				}
				// Recursion runs for every child, ticked or not.
				ControlCheckedApplications(parentNode.Nodes[i]);
			}
		}
		
		/// <summary>
		/// Adds a node for each shortcut directly in sDir, then hands its subfolders to DirSearch.
		/// Shortcuts whose target contains explorer.exe are left out, and the node text is the file
		/// name without its four-character .lnk ending.
		/// </summary>
		private void FileAndDirSearch(string sDir,TreeNode parentNode)
		{
			string strFileName = string.Empty;
			string strShortcutName = string.Empty;
			foreach (string strFile in Directory.GetFiles(sDir,"*.*"))
			{
				// Only files whose last three characters are "lnk" are listed. Anything whose path
				// contains "Torlevel" is skipped.
				if(strFile.Substring(strFile.Length-3)=="lnk" && strFile.IndexOf("Torlevel")==-1)
				{
					ShortcutInfo target = GetShortcutInfo(strFile);
					if(target.TargetPath.IndexOf("explorer.exe")<=-1)
					{
						strFileName = Path.GetFileName(strFile);
						strShortcutName = strFileName.Substring(0,strFileName.Length-4);
						TreeNode tn =new TreeNode(strShortcutName);
						tn.Tag = target.TargetPath;
						tn.ImageIndex = target.ImageIndex;
						tn.SelectedImageIndex = tn.ImageIndex;
						parentNode.Nodes.Add(tn);
					}
				}
			}

			DirSearch(sDir,parentNode);
		}	
      
		/// <summary>
		/// Adds or reuses a folder node for each subfolder of sDir, matched by name among
		/// parentNode's children, fills it with shortcut nodes and recurses into it. Reusing nodes
		/// by text lets the second scan in SetStartupParameters merge into folders from the first;
		/// a shortcut already present under the same name takes the newer target and icon. An
		/// exception at this level ends the scan of sDir's remaining subfolders without a message.
		/// </summary>
		private void DirSearch(string sDir,TreeNode parentNode)
		{
			try
			{
				string strDirectory = string.Empty;
				string strFileName = string.Empty;
				string strShortcutName= string.Empty;
				TreeNode TargetNode = null;
                
				foreach (string strDir in Directory.GetDirectories(sDir))
				{
					if(strDir.IndexOf("Torlevel")==-1)
					{
						strDirectory = Path.GetFileName(strDir);

						TargetNode = null;
						foreach(TreeNode child in parentNode.Nodes)
						{
							if(child.Text.Equals(strDirectory))
							{
								TargetNode = child;
								break;
							}
						}
						if(TargetNode==null)
						{
							TargetNode = new TreeNode(strDirectory);
							parentNode.Nodes.Add(TargetNode);
						}
						TargetNode.ImageIndex = 0;

						foreach (string strFile in Directory.GetFiles(strDir,"*.*"))
						{
							if(strFile.Substring(strFile.Length-3)=="lnk" && strFile.IndexOf("Torlevel")==-1)
							{
								ShortcutInfo target = GetShortcutInfo(strFile);
								if(target.TargetPath.IndexOf("explorer.exe")<=-1)
								{
									strFileName = Path.GetFileName(strFile);
									strShortcutName = strFileName.Substring(0,strFileName.Length-4);

									TreeNode tnChild = null;
									foreach(TreeNode child in TargetNode.Nodes)
									{
										if(child.Text.Equals(strShortcutName))
										{
											tnChild = child;
											break;
										}
									}
									if(tnChild==null)
									{
										tnChild = new TreeNode(strShortcutName);
										TargetNode.Nodes.Add(tnChild);
									}
									tnChild.Tag = target.TargetPath;
									tnChild.ImageIndex = target.ImageIndex;
									tnChild.SelectedImageIndex = tnChild.ImageIndex;
									// A shortcut whose target contains msc anywhere is dropped
									// after being added or updated, which also removes an existing
									// node of that name.
									if(tnChild.Tag.ToString().IndexOf("msc")!=-1)
									{
										tnChild.Remove();
									}
								}
							}
						}
						DirSearch(strDir,TargetNode);
					}
				}
			}
			catch{}
		}

		/// <summary>
		/// Check events are off while the tree is rebuilt, so the nodes SetSelected ticks do not
		/// rewrite the table.
		/// </summary>
		private void btnRefresh_Click(object sender, System.EventArgs e)
		{
			isEventEnabled = false;
			treeView1.Nodes.Clear();
			SetStartupParameters();
			isEventEnabled = true;
		}

		/// <summary>
		/// Empties the table, refills it from the ticked nodes and reloads RestrictedPrograms. The
		/// button starts hidden, since AfterCheck does the same work on each tick.
		/// </summary>
		private void btnSave_Click(object sender, System.EventArgs e)
		{
			try 
			{
				DbManager db = new DbManager();
				db.SetupConnection(Configuration.ConfigPath);
				db.ExecuteNonQuery("delete from TBL_RESTRICTEDPROGRAMS");
				ControlCheckedApplications(treeView1.Nodes[0]);
				FillTable();
				System.Windows.Forms.MessageBox.Show(Resource.Get("Message.ForbiddenApplicationsListSaved"),Resource.MessageBoxTitle,System.Windows.Forms.MessageBoxButtons.OK,System.Windows.Forms.MessageBoxIcon.Information);
			}
			catch(Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Gives all descendants of node the same check state. It clears isEventEnabled so the
		/// AfterCheck events raised by these changes return at once instead of each rewriting the
		/// table.
		/// </summary>
		private void SetAllChildStatus(TreeNode node,bool status)
		{
			isEventEnabled = false;
			foreach(TreeNode c in node.Nodes)
			{
				c.Checked = status;
				if(c.Nodes.Count>0)
				{
					SetAllChildStatus(c,status);
				}
			}
		}

		/// <summary>
		/// On a user tick, a folder's state is first copied to all its descendants. The table is
		/// then emptied and refilled from every ticked node in the tree, which also kills the
		/// processes of the ticked programs.
		/// </summary>
		private void treeView1_AfterCheck(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			if(isEventEnabled)
			{
				if (e.Node.Nodes.Count > 0) 
				{
					SetAllChildStatus(e.Node,e.Node.Checked);
				}
				isEventEnabled = true;
				DbManager db = new DbManager();
				db.SetupConnection(Configuration.ConfigPath);
				db.ExecuteNonQuery("delete from TBL_RESTRICTEDPROGRAMS");
				ControlCheckedApplications(treeView1.Nodes[0]);
				FillTable();
			}
		}

		/// <summary>
		/// When a watched file is renamed, the stored old full path is replaced by the new one and
		/// the table is read again; errors are ignored.
		/// </summary>
		private void fW_Renamed(object sender, RenamedEventArgs e)
		{
			// Raised on the watcher's thread; the table is the UI thread's, so the work goes there.
			if(InvokeRequired)
			{
				Invoke(new RenamedEventHandler(fW_Renamed), new object[] {sender, e});
				return;
			}
			try
			{
				DbManager db = new DbManager();
				db.SetupConnection(Configuration.ConfigPath);
				db.addParameters("@NEWPATH",e.FullPath);
				db.addParameters("@OLDPATH",e.OldFullPath);
				db.ExecuteNonQuery("update TBL_RESTRICTEDPROGRAMS set PATH=@NEWPATH where PATH=@OLDPATH");
				this.RestrictedPrograms.Clear();
				FillTable();
			}
			catch
			{}
		}

		/// <summary>
		/// The All Programs root is the only node without a parent, so its check box can never
		/// change.
		/// </summary>
		private void treeView1_BeforeCheck(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			if(e.Node.Parent == null)
			{
				e.Cancel = true;
			}
		}
	}

	

}
