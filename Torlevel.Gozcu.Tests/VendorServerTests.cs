using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Microsoft.ApplicationBlocks.Updater;
using Torlevel.Gozcu;
using Torlevel.Gozcu.Common;
using Xunit;

namespace Torlevel.Gozcu.Tests
{
	/// <summary>
	/// The vendor-server stand-in on a free loopback port, which stays the same across restarts since the
	/// program's web requests reach it through http_proxy (set here before the first one).
	/// </summary>
	public class VendorServer : IDisposable
	{
		public static readonly string Folder = Path.Combine(Path.GetTempPath(), "gozcu-vendor");
		/// <summary>
		/// Zero on the first start lets the server choose a port. Later starts pass the port it
		/// reported, so a restart listens where http_proxy already points.
		/// </summary>
		static int port;
		Process server;

		public VendorServer()
		{
			Directory.CreateDirectory(Path.Combine(Folder, "lists"));
			Directory.CreateDirectory(Path.Combine(Folder, "updates"));
			Start();
		}

		public void Start()
		{
			ManualResetEvent listening = new ManualResetEvent(false);
			server = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(ProgramTest.ProgramFolder, "..", "VendorServer.exe") + "\" " + port + " \"" + Folder + "\"")
				{ UseShellExecute = false, RedirectStandardOutput = true });
			server.OutputDataReceived += delegate(object sender, DataReceivedEventArgs e)
			{
				// Data is null when the output ends.
				Match match = Regex.Match(e.Data ?? "", @"listening on 127\.0\.0\.1:(\d+) ");
				if (match.Success)
				{
					port = int.Parse(match.Groups[1].Value);
					listening.Set();
				}
			};
			server.BeginOutputReadLine();
			// Fails the test if the server has not reported its port within 10 s.
			Assert.True(listening.WaitOne(10000));
			// Set on every start; after the first, the value stays the same.
			Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
		}

		public void Dispose()
		{
			// The test may have called this itself to take the server down before Start.
			// WaitForExit frees the port for the next Start.
			if (!server.HasExited) server.Kill();
			server.WaitForExit();
		}
	}

	/// <summary>
	/// The jobs that reach the vendor's servers (word and site lists, world time, updates).
	/// </summary>
	public class VendorServerTests : ProgramTest, IClassFixture<VendorServer>
	{
		readonly VendorServer server;

		public VendorServerTests(VendorServer server)
		{
			this.server = server;
		}

		static string[] Saved(ConfigurationFile file, string path)
		{
			// Inner texts of the matching nodes, in document order.
			return Configuration.LoadConfigurationXmlDocument(file).SelectNodes(path).Cast<XmlNode>().Select(node => node.InnerText).ToArray();
		}

		static void Save(ConfigurationFile file, string xml)
		{
			XmlDocument document = new XmlDocument();
			document.LoadXml(xml);
			Configuration.SaveConfigurationXmlDocument(file, document);
		}

		[Fact]
		public void DownloadsMergeTheVendorListsAndWithoutTheServerAskToCheckTheConnection()
		{
			// Merging keeps the local order, appends new entries and drops duplicates: zar, kumar
			// plus kumar, bahis, kumar gives zar, kumar, bahis.
			File.WriteAllLines(Path.Combine(VendorServer.Folder, "lists", "keywords.txt"), new[] { "kumar", "bahis", "kumar" });
			File.WriteAllLines(Path.Combine(VendorServer.Folder, "lists", "sites.txt"), new[] { "www.casino.example", "www.old.example" });
			Save(ConfigurationFile.ForbiddenWords, "<BlackList><Keyword>zar</Keyword><Keyword>kumar</Keyword></BlackList>");
			Save(ConfigurationFile.ForbiddenSites, "<UrlList><Url>www.old.example</Url></UrlList>");
			InternetSettings page = new InternetSettings();
			using (Dialogs dialogs = new Dialogs().Answer(DialogResult.OK).Answer(DialogResult.OK).Answer(DialogResult.OK))
			{
				Click(page, "btnNetUpdate");
				Click(page, "btnNetUpdateSites");
				// With the server down, the third click gets CheckInternetConnection. The finally
				// restarts it so later tests still reach it.
				server.Dispose();
				try
				{
					Click(page, "btnNetUpdate");
				}
				finally
				{
					server.Start();
				}
				Assert.Equal(new[] { "ForbiddenWordsDownloaded", "ForbiddenSitesDownloaded", "CheckInternetConnection" }.Select(name => Resource.Get("Message." + name)), dialogs.Messages);
			}
			string[] words = { "zar", "kumar", "bahis" }, sites = { "www.old.example", "www.casino.example" };
			Assert.Equal(words, Field<ListBox>(page, "lstBlackList").Items.Cast<string>());
			Assert.Equal(words, Saved(ConfigurationFile.ForbiddenWords, "BlackList/Keyword"));
			Assert.Equal(sites, Field<ListBox>(page, "lstRestrictedSites").Items.Cast<string>());
			Assert.Equal(sites, Saved(ConfigurationFile.ForbiddenSites, "UrlList/Url"));
		}

		[Fact]
		public void ComputerHoursShutDownAtStartAndAtTheTimerAfterTheTimeIsSynchronized()
		{
			// Every hour forbids the computer and allows the internet.
			WindowsJobsTests.SetHours("0,1");
			Func<string[]> report = WindowsJobsTests.NewReport();
			// Shortens the shutdown window's countdown so the shutdown comes while the Dialogs
			// still pumps.
			Action<ShutDownForm> hurry = form => Field<System.Windows.Forms.Timer>(form, "timerShutDown").Interval = 100;
			PasswordControl control;
			using (new Dialogs().On(hurry))
			{
				// The constructor alone shuts the computer down at start.
				control = new PasswordControl();
			}
			Assert.Contains("winapi: ExitWindowsEx flags=5 reason=0", report());
			// Active with TimeSync, the tick sets the clock before it shuts down.
			Configuration.SetParameterValue("GozcuAktif", "True");
			Configuration.SetParameterValue("TimeSync", "True");
			using (new Dialogs().On(hurry))
			{
				Call(control, "timerPC_Tick", control, EventArgs.Empty);
			}
			string[] calls = report().Where(line => Regex.IsMatch(line, "ExitWindowsEx|SetLocalTime")).ToArray();
			// The order is shutdown, SetLocalTime, shutdown; index 1 is parsed below.
			Assert.Equal(new[] { "winapi: ExitWindowsEx flags=5 reason=0", "winapi: ExitWindowsEx flags=5 reason=0" }, calls.Where((line, i) => i != 1));
			DateTime set = DateTime.ParseExact(calls[1], "'winapi: SetLocalTime 'yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
			// The clock set may be up to 2 s ahead of or 10 s behind now.
			Assert.InRange((DateTime.Now - set).TotalSeconds, -2, 10);
		}

		[Fact]
		public void CheckForUpdatesDownloadsAndActivatesANewerManifestAndReportsNoneOrAFailure()
		{
			string updates = Path.Combine(VendorServer.Folder, "updates");
			string[] files = { "gozcu-update1.bin", "gozcu-update2.bin" };
			// Both files get the same random 100000 bytes, large enough for progress to be
			// reported partway.
			byte[] content = new byte[100000];
			new Random().NextBytes(content);
			foreach (string file in files) File.WriteAllBytes(Path.Combine(updates, file), content);
			frmUpdater form = null;
			// Each progress event finds the bars as the form left them after the one before.
			List<int[]> bars = new List<int[]>();
			DownloadProgressEventHandler progress = delegate { bars.Add(new[] { Field<ProgressBar>(form, "pgbDownloadBytes").Value, Field<ProgressBar>(form, "pgbDownloadFiles").Value }); };
			// Each check clicks Check for updates as often as asked, then Cancel, which closes the window once the
			// download has ended; while open, the window holds each of the shared updater's six events once.
			string[] events = { "DownloadStarted", "DownloadProgress", "DownloadError", "DownloadCompleted", "ActivationError", "ActivationInitializationAborted" };
			// The event fields are read by reflection; a null field counts as no handler.
			Func<int> subscriptions = () => events.Sum(name => Field<Delegate>(PasswordControl.TorlevelUpdater, name)?.GetInvocationList().Count(handler => handler.Target == form) ?? 0);
			// Writes a manifest of the given version and files. Each click then queues the answers
			// and waits until they are used and done holds.
			Func<string, string[], DialogResult[], Func<bool>, int, string[]> check = delegate(string version, string[] names, DialogResult[] answers, Func<bool> done, int clicks)
			{
				File.WriteAllText(Path.Combine(updates, "manifest.xml"), "<Manifests><Manifest Version=\"" + version + "\">" + string.Concat(names.Select(name => "<File>" + name + "</File>")) + "</Manifest></Manifests>");
				using (form = new frmUpdater())
				using (Dialogs dialogs = new Dialogs())
				{
					form.Show();
					for (int i = 0; i < clicks; i++)
					{
						foreach (DialogResult answer in answers) dialogs.Answer(answer);
						Click(form, "btnCheckForUpdates");
						WindowsJobsTests.WaitUntil(() => dialogs.Pending == 0 && done());
					}
					Assert.Equal(events.Length, subscriptions());
					Click(form, "btnCancel");
					Assert.False(form.Visible);
					Assert.Equal(0, subscriptions());
					return dialogs.Messages.ToArray();
				}
			};
			PasswordControl.TorlevelUpdater.DownloadProgress += progress;
			try
			{
				Assert.Equal(new[] { Resource.Get("Message.UpdatesUnavailable") }, check("1.0.0.0", files, new[] { DialogResult.OK }, () => true, 1));

				Func<bool> landed = () => files.All(file => File.Exists(Path.Combine(ProgramFolder, file)) && File.ReadAllBytes(Path.Combine(ProgramFolder, file)).SequenceEqual(content));
				Assert.Equal(new[] { Resource.Get("Message.UpdatesAvailable") }, check("1.0.0.1", files, new[] { DialogResult.Yes }, landed, 1));
				// The byte bar is seen partway, and the file bar at 50 after one file of two.
				Assert.Contains(bars, bar => bar[0] > 0 && bar[0] < 100);
				Assert.Contains(bars, bar => bar[1] == 50);

				string[] failed = { Resource.Get("Message.UpdatesAvailable"), Resource.Get("Message.UpdaterDownloadError") };
				// A missing file fails each round. The second click shows the window can check
				// again after a failure; done waits for the button to be enabled again.
				Assert.Equal(failed.Concat(failed), check("1.0.0.2", new[] { "gozcu-missing.bin" }, new[] { DialogResult.Yes, DialogResult.OK }, () => Field<Button>(form, "btnCheckForUpdates").Enabled, 2));
			}
			finally
			{
				PasswordControl.TorlevelUpdater.DownloadProgress -= progress;
				// Removes the downloaded files so later tests start without them.
				foreach (string file in files) File.Delete(Path.Combine(ProgramFolder, file));
			}
		}
	}
}
