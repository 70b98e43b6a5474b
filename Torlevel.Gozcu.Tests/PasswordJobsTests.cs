using System;
using System.Windows.Forms;
using Microsoft.Win32;
using Torlevel.Gozcu;
using Torlevel.Gozcu.Common;
using Torlevel.Gozcu.DataLayer;
using Xunit;

namespace Torlevel.Gozcu.Tests
{
	public class PasswordJobsTests : ProgramTest
	{
		/// <summary>
		/// Gives a test a password and reminder set beforehand, written straight to the database
		/// rather than through the first-start dialogs.
		/// </summary>
		public static void StorePassword(string password, string question, string answer)
		{
			DbManager db = new DbManager();
			db.SetupConnection(Configuration.ConfigPath);
			// Parameters are added in the order of the ? placeholders in the statement below;
			// their names are not what binds them.
			db.addParameters("@USERPASS", password);
			db.ExecuteNonQuery("insert into TBL_PASSWORD (ADMINPASSWORD) VALUES(?)");
			// Each insert gets its own SetupConnection and its own parameters.
			db.SetupConnection(Configuration.ConfigPath);
			db.addParameters("@Q", question);
			db.addParameters("@A", answer);
			db.ExecuteNonQuery("insert into TBL_PASSWORDREMINDER (ReminderQuestion, ReminderAnswer) VALUES (?, ?)");
		}

		static void Fill(Form form, string field, string text)
		{
			Field<TextBox>(form, field).Text = text;
		}

		[Fact]
		public void FirstStartDefinesThePasswordAndOpensTheMainWindow()
		{
			using (Dialogs dialogs = new Dialogs())
			{
				// The three rounds must come in this order. A wrong retype gives
				// PasswordsDontMatch, a missing reminder gives PasswordReminderEmpty, and the full
				// form gives NewPasswordCreated. Fields a round does not fill keep the text from
				// the round before.
				dialogs.On<PasswordManager>(f => { Fill(f, "txtPassword", "secret"); Fill(f, "txtRetypePassword", "other"); Click(f, "btnOK"); })
					.Answer(DialogResult.OK)
					.On<PasswordManager>(f => { Fill(f, "txtRetypePassword", "secret"); Click(f, "btnOK"); })
					.Answer(DialogResult.OK)
					.On<PasswordManager>(f => { Fill(f, "txtPasswordReminderQuestion", "Pet?"); Fill(f, "txtPasswordReminderAnswer", "Cat"); Click(f, "btnOK"); })
					.Answer(DialogResult.OK);
				// The Load opens the windows queued above, so all three message boxes have been
				// answered when this returns.
				PasswordControl control = StartPasswordControl();

				Assert.Equal(new[] { Resource.Get("Message.PasswordsDontMatch"), Resource.Get("Message.PasswordReminderEmpty"), Resource.Get("Message.NewPasswordCreated") }, dialogs.Messages);
				Assert.True(Helper.IsPasswordSet());
				Assert.True(Field<frmMain>(control, "MainForm").Visible);
			}
		}

		[Fact]
		public void LoginRefusesEmptyAndWrongPasswordsAndOpensTheMainWindow()
		{
			StorePassword("secret", "Pet?", "Cat");
			PasswordControl control = StartPasswordControl();
			// Each wrong click opens one message box, so there is one answer per click.
			using (Dialogs dialogs = new Dialogs().Answer(DialogResult.OK).Answer(DialogResult.OK))
			{
				// An empty box is refused before any comparison with the stored password.
				Click(control, "btnOK");
				Fill(control, "txtPassword", "wrong");
				Click(control, "btnOK");
				Assert.Equal(new[] { Resource.Get("Message.PasswordEmpty"), Resource.Get("Message.PasswordWrong") }, dialogs.Messages);
			}
			// Outside the Dialogs: the right password opens no message box.
			Fill(control, "txtPassword", "secret");
			Click(control, "btnOK");
			Assert.True(Field<frmMain>(control, "MainForm").Visible);
		}

		[Fact]
		public void RemindPasswordShowsTheQuestionAndTheRightAnswerGivesThePassword()
		{
			StorePassword("secret", "Pet?", "Cat");
			using (Dialogs dialogs = new Dialogs())
			{
				string question = null;
				// The first OK has no answer in the box, so it gets PasswordReminderEmpty. The
				// label already shows the stored question.
				dialogs.On<RemindPassword>(f => { question = Field<Label>(f, "lblPasswordReminderQuestion").Text; Click(f, "btnOK"); })
					.Answer(DialogResult.OK)
					.On<RemindPassword>(f => { Fill(f, "txtPasswordReminderAnswer", "Dog"); Click(f, "btnOK"); })
					.Answer(DialogResult.OK)
					.On<RemindPassword>(f => { Fill(f, "txtPasswordReminderAnswer", "Cat"); Click(f, "btnOK"); })
					.Answer(DialogResult.OK);
				new RemindPassword().ShowDialog();

				Assert.Equal("Pet?", question);
				Assert.Equal(new[] { Resource.Get("Message.PasswordReminderEmpty"), Resource.Get("Message.PasswordReminderAnswerWrong"), Resource.Get("Message.PasswordIs") + "secret" }, dialogs.Messages);
			}
		}

		[Fact]
		public void ChangePasswordChecksTheCurrentOneAndStoresTheNewOne()
		{
			StorePassword("secret", "Pet?", "Cat");
			using (Dialogs dialogs = new Dialogs())
			{
				// The first round fails on the current password. The second keeps "new" from the
				// first round and fails on the retype "neu". The third only corrects the retype.
				dialogs.On<ChangePassword>(f => { Fill(f, "txtCurrentPassword", "wrong"); Fill(f, "txtNewPassword", "new"); Click(f, "btnOK"); })
					.Answer(DialogResult.OK)
					.On<ChangePassword>(f => { Fill(f, "txtCurrentPassword", "secret"); Fill(f, "txtRetypePassword", "neu"); Click(f, "btnOK"); })
					.Answer(DialogResult.OK)
					.On<ChangePassword>(f => { Fill(f, "txtRetypePassword", "new"); Click(f, "btnOK"); })
					.Answer(DialogResult.OK);
				new ChangePassword().ShowDialog();

				Assert.Equal(new[] { Resource.Get("Message.PasswordWrong"), Resource.Get("Message.PasswordsDontMatch"), Resource.Get("Message.NewPasswordCreated") }, dialogs.Messages);
			}
			DbManager db = new DbManager();
			db.SetupConnection(Configuration.ConfigPath);
			// The stored value equals the new text as typed.
			Assert.Equal("new", db.ExecuteScalar("select ADMINPASSWORD from TBL_PASSWORD"));
		}

		[Fact]
		public void ExitAfterThePasswordGivesTaskManagerAndBrowserExtensionsBack()
		{
			StorePassword("secret", "Pet?", "Cat");
			PasswordControl control = StartPasswordControl();
			// Both policies are read again on each call: starting the password form sets them to
			// 1, and the exit with the right password sets them to 0.
			Func<object[]> policies = () => new[] { Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Policies\System").GetValue("DisableTaskMgr"),
				Registry.CurrentUser.OpenSubKey(@"Software\Policies\Microsoft\Internet Explorer\Restrictions").GetValue("NoExtensionManagement") };
			Assert.Equal(new object[] { 1, 1 }, policies());

			// Exit asks for the password first; only the right one undoes the policies and
			// disposes the form.
			Call(control, "mnuExit_Click", control, EventArgs.Empty);
			Fill(control, "txtPassword", "secret");
			Click(control, "btnOK");
			Assert.Equal(new object[] { 0, 0 }, policies());
			Assert.True(control.IsDisposed);
			// Exit also ends the next message loop; let that be a loop of the test's own.
			using (new Dialogs().On<Form>(form => form.Close()))
				new Form().ShowDialog();
		}
	}
}
