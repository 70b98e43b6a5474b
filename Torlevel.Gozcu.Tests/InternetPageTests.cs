using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Torlevel.Gozcu;
using Torlevel.Gozcu.Common;
using Xunit;

namespace Torlevel.Gozcu.Tests
{
	public class InternetPageTests : ProgramTest
	{
		internal static string[] Items(InternetSettings page, string list)
		{
			return Field<ListBox>(page, list).Items.Cast<string>().ToArray();
		}

		static void Enter(Dialogs dialogs, string text)
		{
			dialogs.On<InputBlackListForm>(f => { Field<TextBox>(f, "txtBlackListKeyword").Text = text; Click(f, "btnAdd"); });
		}

		/// <summary>
		/// Presses Open or Save on the next file dialog (Mono's dialog form type is not public).
		/// </summary>
		static void AcceptFileDialog(Dialogs dialogs)
		{
			Type form = typeof(CommonDialog).GetNestedType("DialogForm", BindingFlags.NonPublic);
			Action<Form> accept = f => f.AcceptButton.PerformClick();
			typeof(Dialogs).GetMethod("On").MakeGenericMethod(form).Invoke(dialogs, new object[] { Delegate.CreateDelegate(typeof(Action<>).MakeGenericType(form), accept.Target, accept.Method) });
		}

		[Fact]
		public void ListsRefuseEmptyAndConflictingEntriesAskBeforeRemovingAndReadBackAfterARestart()
		{
			InternetSettings page = new InternetSettings();
			Field<TextBox>(page, "txtUrl").Text = "http://safe.example/";
			using (Dialogs dialogs = new Dialogs())
			{
				dialogs.On<InputBlackListForm>(f => Click(f, "btnAdd")).Answer(DialogResult.OK);
				Enter(dialogs, "good.example");
				Click(page, "btnAddEnabledSites");
				Enter(dialogs, "good.example");
				dialogs.Answer(DialogResult.OK);
				Click(page, "btnAddRestrictedSites");
				Enter(dialogs, "safe.example");
				dialogs.Answer(DialogResult.OK);
				Click(page, "btnAddRestrictedSites");
				Enter(dialogs, "bad.example");
				Click(page, "btnAddRestrictedSites");
				Enter(dialogs, "kumar");
				Click(page, "btnAddRestrictedKeywords");
				Enter(dialogs, "bahis");
				Click(page, "btnAddRestrictedKeywords");
				dialogs.Answer(DialogResult.OK);
				Click(page, "btnRemoveKeywords");
				Field<ListBox>(page, "lstBlackList").SelectedItem = "bahis";
				dialogs.Answer(DialogResult.Yes);
				Click(page, "btnRemoveKeywords");

				Assert.Equal(new[] { Resource.Get("AllowedWebSite") + " can not be empty.", Resource.Get("Message.AllowedRestricedConflict"), Resource.Get("Message.RedirectUrlRestricted"),
					Resource.Get("Message.ForbiddenWordNotSelected"), Resource.Get("Message.ConfirmForbiddenWordRemove") }, dialogs.Messages);
			}
			Assert.True(page.IsSettingsDirty);
			InternetSettings restarted = new InternetSettings();
			Assert.Equal(new[] { "good.example" }, Items(restarted, "lstAllowedSites"));
			Assert.Equal(new[] { "bad.example" }, Items(restarted, "lstRestrictedSites"));
			Assert.Equal(new[] { "kumar" }, Items(restarted, "lstBlackList"));
		}

		[Fact]
		public void ModesAreStoredAndMinimizingAppliesTheRedirectUrlAndClosesTheBrowser()
		{
			frmMain main = new frmMain(new PasswordControl());
			InternetSettings page = Field<InternetSettings>(main, "internetSettings");
			Assert.False(page.IsSettingsDirty);
			// The first start shows the mode in effect.
			Assert.True(Field<RadioButton>(page, "rdbNativeErrorNew").Checked);
			Field<CheckBox>(page, "chkEnabledUrls").Checked = true;
			Assert.False(Field<Panel>(page, "pnlOnlyAllowed").Visible);
			Field<RadioButton>(page, "rdbRedirectPageNew").Checked = true;
			Assert.Equal(SiteBanningMode.RedirectToUrl, Configuration.GetBanningMode());
			Field<RadioButton>(page, "rdbNativeErrorNew").Checked = true;
			Assert.Equal(SiteBanningMode.ShowErrorPage, Configuration.GetBanningMode());
			Field<TextBox>(page, "txtUrl").Text = "http://safe.example/";
			Assert.True(page.IsSettingsDirty);
			Assert.NotEqual("http://safe.example/", Configuration.GetRedirectUrl());

			Process browser = Process.Start("iexplore.exe", "http://www.site.example/");
			try
			{
				using (Dialogs dialogs = new Dialogs().Answer(DialogResult.Yes).Answer(DialogResult.OK))
				{
					// Without a window manager Mono raises no Resize, so the handler is called as Windows would.
					main.WindowState = FormWindowState.Minimized;
					Call(main, "frmMain_Resize", main, EventArgs.Empty);
					Assert.Equal(new[] { Resource.Get("Message.CloseAllExplorerWindows"), Resource.Get("Message.SaveSuccessfull") }, dialogs.Messages);
				}
				Assert.True(browser.WaitForExit(5000));
			}
			finally
			{
				if (!browser.HasExited) browser.Kill();
			}
			Assert.False(page.IsSettingsDirty);
			Assert.Equal("http://safe.example/", Configuration.GetRedirectUrl());
			InternetSettings restarted = new InternetSettings();
			Assert.True(Field<CheckBox>(restarted, "chkEnabledUrls").Checked);
			Assert.True(Field<RadioButton>(restarted, "rdbNativeErrorNew").Checked);
			Assert.False(Field<RadioButton>(restarted, "rdbRedirectPageNew").Checked);
			Assert.Equal("http://safe.example/", Field<TextBox>(restarted, "txtUrl").Text);
		}

		[Fact]
		public void ImportAddsOnlyNewWordsAndExportWritesOneWordALine()
		{
			InternetSettings page = new InternetSettings();
			string import = Path.GetTempFileName(), export = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
			File.WriteAllLines(import, new[] { "kumar", "bahis", "bahis" });
			using (Dialogs dialogs = new Dialogs())
			{
				Enter(dialogs, "kumar");
				Click(page, "btnAddRestrictedKeywords");
				Field<OpenFileDialog>(page, "openImportTextFile").FileName = import;
				AcceptFileDialog(dialogs);
				dialogs.Answer(DialogResult.OK);
				Click(page, "btnImport");
				Field<SaveFileDialog>(page, "saveExportTextFile").FileName = export;
				AcceptFileDialog(dialogs);
				dialogs.Answer(DialogResult.OK);
				Click(page, "btnExport");
				Assert.Equal(new[] { Resource.Get("Message.ForbiddenWordsImported"), Resource.Get("Message.ForbiddenWordsExported") }, dialogs.Messages);
			}
			Assert.Equal(new[] { "kumar", "bahis" }, File.ReadAllLines(export));
			Assert.Equal(new[] { "kumar", "bahis" }, Items(new InternetSettings(), "lstBlackList"));
			File.Delete(import);
			File.Delete(export);
		}
	}
}
