using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Torlevel.Gozcu;
using Torlevel.Gozcu.Common;
using Torlevel.Gozcu.DataLayer;
using Xunit;

namespace Torlevel.Gozcu.Tests
{
	/// <summary>
	/// The jobs that reach Windows through its stand-ins (stubs/WinApi, stubs/Browser, stubs/Registry).
	/// </summary>
	public class WindowsJobsTests : ProgramTest
	{
		/// <summary>
		/// Sends the Windows API and browser stand-ins' reports to a fresh file, whose lines this returns.
		/// </summary>
		internal static Func<string[]> NewReport()
		{
			string file = Path.GetTempFileName();
			Environment.SetEnvironmentVariable("STUBS_REPORT_FILE", file);
			return delegate { return File.ReadAllLines(file); };
		}

		internal static void WaitUntil(Func<bool> condition)
		{
			for (int i = 0; i < 200 && !condition(); i++)
			{
				Application.DoEvents();
				Thread.Sleep(25);
			}
			Assert.True(condition());
		}

		/// <summary>
		/// Every hour of every day gets the cell ("internet,computer", 1 forbids), so no hour boundary can interfere.
		/// </summary>
		internal static void SetHours(string cell)
		{
			foreach (string day in Enum.GetNames(typeof(DayOfWeek)))
			{
				DbManager db = new DbManager();
				db.SetupConnection(Configuration.ConfigPath);
				string[] columns = new string[24];
				for (int hour = 0; hour < 24; hour++)
				{
					columns[hour] = "[" + hour.ToString("00") + "]=?";
					db.addParameters("@H" + hour, cell);
				}
				db.ExecuteNonQuery("update TBL_" + day.ToUpperInvariant() + " set " + string.Join(",", columns));
			}
		}

		/// <summary>
		/// Writes a shortcut as Windows does for a local file: a header, then link info holding the
		/// target's base path and an empty suffix.
		/// </summary>
		static void WriteShortcut(string linkFile, string target)
		{
			byte[] path = Encoding.ASCII.GetBytes(target + "\0\0");
			int volumeIdSize = 0x11, linkInfoHeaderSize = 0x1C;
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			writer.Write(0x4C);
			writer.Write(new Guid("00021401-0000-0000-C000-000000000046").ToByteArray());
			writer.Write(0x02);
			writer.Write(new byte[0x4C - 0x18]);
			writer.Write(linkInfoHeaderSize + volumeIdSize + path.Length);
			writer.Write(linkInfoHeaderSize);
			writer.Write(1);
			writer.Write(linkInfoHeaderSize);
			writer.Write(linkInfoHeaderSize + volumeIdSize);
			writer.Write(0);
			writer.Write(linkInfoHeaderSize + volumeIdSize + path.Length - 1);
			writer.Write(volumeIdSize);
			writer.Write(new byte[volumeIdSize - 4]);
			writer.Write(path);
			writer.Write((short)0);
			File.WriteAllBytes(linkFile, stream.ToArray());
		}

		/// <summary>
		/// A copy of sleep under a name of its own stands for a program the user starts.
		/// </summary>
		static Process StartProgram(string name)
		{
			string program = Path.Combine(Path.GetTempPath(), name);
			File.Copy("/bin/sleep", program, true);
			return Process.Start(program, "60");
		}

		static string[] RestrictedPrograms()
		{
			DbManager db = new DbManager();
			db.SetupConnection(Configuration.ConfigPath);
			return db.ExecuteDataSet("select PATH from TBL_RESTRICTEDPROGRAMS").Tables[0].Rows.Cast<DataRow>().Select(row => (string)row[0]).ToArray();
		}

		static IEnumerable<TreeNode> Nodes(TreeNode parent)
		{
			return parent.Nodes.Cast<TreeNode>().SelectMany(child => new[] { child }.Concat(Nodes(child)));
		}

		static Process Start(string program, string arguments)
		{
			return Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false });
		}

		[Fact]
		public void SecondStartSaysAlreadyRunningAndEnds()
		{
			PasswordJobsTests.StorePassword("secret", "Pet?", "Cat");
			Func<string[]> report = NewReport();
			// As the start command does: the program runs through a copy of mono named after it.
			string mono = Path.Combine(Path.GetTempPath(), "gozcu-mono", "Torlevel.Gozcu");
			Directory.CreateDirectory(Path.GetDirectoryName(mono));
			File.Copy(Process.GetCurrentProcess().MainModule.FileName, mono, true);
			string program = "\"" + Path.Combine(ProgramFolder, "Torlevel.Gozcu.exe") + "\"";
			// The main window shares the message box's title: those other tests left open go out of sight.
			foreach (Form form in Application.OpenForms.Cast<Form>().ToArray()) form.Hide();
			Application.DoEvents();
			Process first = null, second = null, search = null;
			try
			{
				if (Process.GetProcessesByName("Torlevel.Gozcu").Length == 0)
				{
					first = Start(mono, program);
					// Past the check, its main window undoes the policies of the passive state.
					WaitUntil(() => report().Any(line => line.StartsWith("winapi: SendMessage")));
				}
				second = Start(mono, program);
				search = Start("xdotool", "search --sync --onlyvisible --name \"^" + Resource.MessageBoxTitle + "$\" key --window %1 Return");
				Assert.True(search.WaitForExit(15000));
				Assert.True(second.WaitForExit(10000));
				Assert.True(first == null || !first.HasExited);
			}
			finally
			{
				foreach (Process process in new[] { first, second, search })
				{
					if (process != null && !process.HasExited) process.Kill();
				}
			}
		}

		[Fact]
		public void SettingsPageWritesPoliciesAndDeactivationUndoesThem()
		{
			frmMain main = new frmMain(new PasswordControl());
			SystemSetup setup = Field<SystemSetup>(main, "systemSetup");
			string[] boxes = { "chkFindEnabled", "chkRunEnabled", "chkShowDrives", "chkApplicationSetup", "chkChangeHomePage" };
			string[] parameters = { "FindEnabled", "RunEnabled", "ShowDrives", "SetupProgram", "ChangeHomePage" };
			string explorer = @"Software\Microsoft\Windows\CurrentVersion\Policies\Explorer";
			Func<string, string, object> value = (key, name) => Registry.CurrentUser.OpenSubKey(key).GetValue(name);
			Func<object[]> policies = () => new[] { value(explorer, "NoFind"), value(explorer, "NoRun"), value(explorer, "NoDrives"),
				value(@"Software\Policies\Microsoft\Internet Explorer\Control Panel", "HomePage") };
			// A new profile has no Explorer policy key yet.
			Registry.CurrentUser.DeleteSubKeyTree(explorer);
			// An error box would be answered, and kept, by these.
			using (Dialogs dialogs = new Dialogs().Answer(DialogResult.OK).Answer(DialogResult.OK).Answer(DialogResult.OK).Answer(DialogResult.OK))
			{
				foreach (bool enabled in new[] { true, false })
				{
					foreach (string box in boxes) Field<CheckBox>(setup, box).Checked = enabled;
					Assert.Equal(parameters.Select(name => enabled.ToString()), parameters.Select(Configuration.GetParameterValue));
					Assert.Equal(enabled ? new object[] { 0, 0, 0, 0 } : new object[] { 1, 1, 67108863, 1 }, policies());
				}
				Assert.Empty(dialogs.Messages);
			}
			string system = @"Software\Microsoft\Windows\CurrentVersion\Policies\System";
			Call(main, "btnParentControlActive_Click", main, EventArgs.Empty);
			Assert.Equal(1, value(system, "DisableTaskMgr"));
			Func<string[]> report = NewReport();
			Call(main, "btnParentControlActive_Click", main, EventArgs.Empty);
			Assert.Equal(0, value(system, "DisableTaskMgr"));
			Assert.Equal(new object[] { 0, 0, 0, 0 }, policies());
			Assert.Contains("winapi: SendMessage hWnd=0xffff msg=0x1a wParam=0 lParam=0x0", report());
		}

		[Fact]
		public void ApplicationsPageRestrictsAndFreesStartMenuPrograms()
		{
			string menu = (string)Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders").GetValue("Common Programs");
			string games = Path.Combine(menu, "Games"), game = Path.Combine(Path.GetTempPath(), "gozcugame");
			Directory.CreateDirectory(games);
			File.WriteAllText(game, "");
			Process program = StartProgram("gozcuapp");
			WriteShortcut(Path.Combine(menu, "App.lnk"), program.StartInfo.FileName);
			WriteShortcut(Path.Combine(games, "Game.lnk"), game);
			// An office icon stub stands for the program's bare name.
			WriteShortcut(Path.Combine(menu, "Excel.lnk"), "/opt/office/xlicons.exe");
			try
			{
				ProgramRunControl page = new ProgramRunControl();
				TreeView tree = Field<TreeView>(page, "treeView1");
				Func<string, TreeNode> node = path => Nodes(tree.Nodes[0]).Single(n => n.FullPath == @"All Programs\" + path);
				Assert.Equal(program.StartInfo.FileName, node("App").Tag);
				Assert.Equal(game, node(@"Games\Game").Tag);

				node("App").Checked = true;
				Assert.Equal(new[] { program.StartInfo.FileName }, RestrictedPrograms());
				Assert.True(program.WaitForExit(5000));
				node("App").Checked = false;
				node(@"Games\Game").Checked = true;
				node("Excel").Checked = true;
				Assert.Equal(new[] { "EXCEL.EXE", game }, RestrictedPrograms());

				Click(page, "btnRefresh");
				Assert.True(node(@"Games\Game").Checked && node("Excel").Checked);
				Assert.False(node("App").Checked);
				node("Excel").Checked = false;
				// A checked program renamed in its folder stays restricted under its new name (Mono's File.Move
				// links and unlinks, so mv renames it).
				Start("mv", game + " " + game + "2").WaitForExit();
				WaitUntil(() => RestrictedPrograms().SequenceEqual(new[] { game + "2" }));
				node(@"Games\Game").Checked = false;
				Assert.Empty(RestrictedPrograms());
			}
			finally
			{
				if (!program.HasExited) program.Kill();
				File.Delete(Path.Combine(menu, "App.lnk"));
				File.Delete(Path.Combine(menu, "Excel.lnk"));
				File.Delete(game + "2");
				Directory.Delete(games, true);
			}
		}

		[Fact]
		public void RestrictedProgramStartedLaterIsEndedOnlyWhileProtectionIsActive()
		{
			string path = Path.Combine(Path.GetTempPath(), "gozcublocked");
			DbManager db = new DbManager();
			db.SetupConnection(Configuration.ConfigPath);
			db.addParameters("@PATH", path);
			db.ExecuteNonQuery("insert into TBL_RESTRICTEDPROGRAMS (PATH) VALUES(?)");
			frmMain main = new frmMain(new PasswordControl());
			// This handler follows the program's own, so once it has seen the start the program has had its say.
			bool seen = false;
			Field<ProcessInfo>(main, "process").Started += (sender, e) => seen |= e.ProcessName == "gozcublocked";

			// Passive, as at the first start: left running.
			Process program = StartProgram("gozcublocked");
			try
			{
				WaitUntil(() => seen);
				Assert.False(program.HasExited);
				program.Kill();
				program.WaitForExit();

				Configuration.SetParameterValue("GozcuAktif", "True");
				program = StartProgram("gozcublocked");
				Assert.True(program.WaitForExit(5000));
			}
			finally
			{
				if (!program.HasExited) program.Kill();
			}
		}

		[Fact]
		public void InternetHoursEndTheBrowserAtTheNextTick()
		{
			frmMain main = new frmMain(new PasswordControl());
			Process browser = Process.Start("iexplore.exe", "http://www.site.example/");
			try
			{
				Call(main, "timer1_Tick", main, EventArgs.Empty);
				Assert.False(browser.WaitForExit(200));
				SetHours("1,0");
				Call(main, "timer1_Tick", main, EventArgs.Empty);
				Assert.True(browser.WaitForExit(5000));
			}
			finally
			{
				if (!browser.HasExited) browser.Kill();
			}
		}

		[Fact]
		public void LogoAndRegisterOnlineOpenTheBrowserAndTechnicalSupportTheMailHandler()
		{
			int[] browsers = Process.GetProcessesByName("iexplore").Select(p => p.Id).ToArray();
			frmMain main = new frmMain(new PasswordControl());
			Func<string[]> report = NewReport();
			SystemSetup setup = Field<SystemSetup>(main, "systemSetup");
			try
			{
				Call(main, "logoTorlevel_Click", main, EventArgs.Empty);
				Click(setup, "btnRegisterOnline");
				Click(setup, "btnTechnicalSupport");
				WaitUntil(() => report().Length == 3);
				Assert.Equal(new[] { "iexplore: http://www.vendor.example", "shell: mailto:support@mail.example",
					"iexplore: http://www.product-vendor.example/" + Configuration.GetLocale() + "/register.aspx?ApplicationID=Torlevel.Gozcu" }.OrderBy(s => s), report().OrderBy(s => s));
			}
			finally
			{
				foreach (Process browser in Process.GetProcessesByName("iexplore").Where(p => !browsers.Contains(p.Id))) browser.Kill();
			}
		}
	}
}
