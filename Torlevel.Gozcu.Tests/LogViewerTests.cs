using System;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using Torlevel.Gozcu;
using Torlevel.Gozcu.Common;
using Xunit;

namespace Torlevel.Gozcu.Tests
{
	public class LogViewerTests : ProgramTest, IDisposable
	{
		static RegistryKey Settings()
		{
			return Registry.CurrentUser.CreateSubKey(@"Software\Torlevel");
		}

		readonly object locale = Settings().GetValue("Torlevel.Gozcu.Locale");

		public void Dispose()
		{
			if (locale == null) Settings().DeleteValue("Torlevel.Gozcu.Locale", false);
			else Settings().SetValue("Torlevel.Gozcu.Locale", locale);
		}

		static string[] Rows(LogViewer viewer)
		{
			return Field<DataTable>(viewer, "dtLogItems").Rows.Cast<DataRow>().Select(row => string.Join("|", row.ItemArray.Skip(1))).ToArray();
		}

		[Fact]
		public void EntriesShowLocalizedAndTheTypeAndAgeFiltersAndClearWork()
		{
			Settings().SetValue("Torlevel.Gozcu.Locale", "tr-TR");
			Logging.LogAllowedSite("http://good.example/");
			Logging.LogForbiddenSite("http://bad.example/");
			Logging.LogForbiddenWordSite("http://words.example/", "kumar");
			Logging.LogVisitedSite("http://old.example/");
			XmlDocument log = Configuration.LoadConfigurationXmlDocument(ConfigurationFile.Logging);
			log.DocumentElement.FirstChild.Attributes["LogDate"].Value = DateTime.Now.AddDays(-5).ToString(new CultureInfo("en-US"));
			Configuration.SaveConfigurationXmlDocument(ConfigurationFile.Logging, log);
			Func<string, string, string, string> row = (type, url, reason) => Resource.Get("LogItemType" + type) + "|" + url + "|" + Resource.Get("LogActionReason" + reason) + "|";
			string old = row("Allowed", "http://old.example/", "VisitedSite"), words = row("Forbidden", "http://words.example/", "ForbiddenWordList") + "kumar",
				bad = row("Forbidden", "http://bad.example/", "ForbiddenList"), good = row("Allowed", "http://good.example/", "AllowedList");

			LogViewer viewer = new LogViewer();
			viewer.Localize();
			Assert.Equal(new[] { old, words, bad, good }, Rows(viewer));
			Field<ComboBox>(viewer, "cboLogTypes").SelectedIndex = 2;
			Assert.Equal(new[] { words, bad }, Rows(viewer));
			Field<ComboBox>(viewer, "cboLogTypes").SelectedIndex = 1;
			Field<ComboBox>(viewer, "cboLogDateFilters").SelectedIndex = 1;
			Assert.Equal(new[] { good }, Rows(viewer));
			Click(viewer, "btnClearLog");
			Assert.Empty(Rows(viewer));
			Assert.False(Configuration.LoadConfigurationXmlDocument(ConfigurationFile.Logging).DocumentElement.HasChildNodes);
		}

		[Fact]
		public void AddButtonsPutTheSelectedHostsIntoTheInternetPageAndDoubleClickOpensTheBrowser()
		{
			Logging.LogAllowedSite("http://good.example/page");
			Logging.LogForbiddenSite("http://bad.example/x");
			frmMain main = new frmMain(new PasswordControl());
			main.Show();
			Call(main, "btnLogView_Click", main, EventArgs.Empty);
			LogViewer viewer = Field<LogViewer>(main, "logViewer");
			DataGrid grid = Field<DataGrid>(viewer, "dgrLogItems");
			int[] browsers = Process.GetProcessesByName("iexplore").Select(p => p.Id).ToArray();
			Func<string[]> report = WindowsJobsTests.NewReport();
			try
			{
				grid.CurrentRowIndex = 1;
				Call(viewer, "dgrLogItems_DoubleClick", grid, EventArgs.Empty);
				WindowsJobsTests.WaitUntil(() => report().Contains("iexplore: http://good.example/page"));
				using (Dialogs dialogs = new Dialogs().Answer(DialogResult.No).Answer(DialogResult.No).Answer(DialogResult.OK).Answer(DialogResult.Yes).Answer(DialogResult.OK))
				{
					grid.Select(0);
					Click(viewer, "btnAddLogToForbiddenList");
					grid.UnSelect(0);
					grid.Select(1);
					Click(viewer, "btnAddLogToAllowedList");
					grid.Select(0);
					Click(viewer, "btnAddLogToAllowedList");
					Assert.Equal(new[] { "CloseAllExplorerWindows", "CloseAllExplorerWindows", "AllowedRestricedConflict", "CloseAllExplorerWindows", "SaveSuccessfull" }.Select(name => Resource.Get("Message." + name)), dialogs.Messages);
				}
				InternetSettings page = Field<InternetSettings>(main, "internetSettings");
				Assert.Equal(new[] { "good.example" }, InternetPageTests.Items(page, "lstAllowedSites"));
				Assert.Equal(new[] { "bad.example" }, InternetPageTests.Items(page, "lstRestrictedSites"));
				WindowsJobsTests.WaitUntil(() => Process.GetProcessesByName("iexplore").All(p => browsers.Contains(p.Id)));
			}
			finally
			{
				foreach (Process browser in Process.GetProcessesByName("iexplore").Where(p => !browsers.Contains(p.Id))) browser.Kill();
				main.Hide();
			}
		}
	}
}
