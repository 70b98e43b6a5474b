using System;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Torlevel.Gozcu;
using Torlevel.Gozcu.Common;
using Torlevel.Gozcu.DataLayer;
using Xunit;

namespace Torlevel.Gozcu.Tests
{
	/// <summary>
	/// The main window's own jobs: state, time limits, language and help, About, tray and dragging.
	/// </summary>
	public class MainWindowTests : ProgramTest
	{
		static Color Pixel(Image image)
		{
			return ((Bitmap)image).GetPixel(image.Width / 2, image.Height / 2);
		}

		static Color Art(string file)
		{
			string path = Path.Combine(ProgramFolder, "images", file);
			return Pixel(file.EndsWith(".ico") ? new Icon(path).ToBitmap() : Image.FromFile(path));
		}

		[Fact]
		public void ActivateAndDeactivateFlipTheFlagStatusButtonAndTrayIconAndSurviveARestart()
		{
			PasswordJobsTests.StorePassword("secret", "Pet?", "Cat");
			PasswordControl control = StartPasswordControl();
			foreach (bool active in new[] { true, false })
			{
				Click(Field<frmMain>(control, "MainForm"), "btnParentControlActive");
				Assert.Equal(active.ToString(), Configuration.GetParameterValue("GozcuAktif"));
				foreach (PasswordControl shown in new[] { control, StartPasswordControl() })
				{
					frmMain main = Field<frmMain>(shown, "MainForm");
					Label status = Field<Label>(main, "lblParentStatus");
					Button button = Field<Button>(main, "btnParentControlActive");
					NotifyIcon tray = Field<NotifyIcon>(shown, "notifyIconControl");
					Assert.Equal(Resource.Get(active ? "State.Active" : "State.Passive"), status.Text);
					Assert.Equal(active ? Color.LimeGreen : Color.Red, status.BackColor);
					Assert.Equal(Resource.Get(active ? "ParentControlDeactivate" : "ParentControlActivate"), button.Text);
					Assert.Equal(Art(active ? "passive.gif" : "active.gif"), Pixel(button.Image));
					Assert.Equal(status.Text, tray.Text);
					Assert.Equal(Art(active ? "secure.ico" : "unsecure.ico"), Pixel(tray.Icon.ToBitmap()));
					// A start, hidden in the tray, shows no waiting window.
					Assert.True(shown == control || !Field<Form>(Field<SystemSetup>(main, "systemSetup"), "frmWaiting").IsHandleCreated);
				}
			}
		}

		/// <summary>
		/// Presses the grid's cell as the mouse does: the press makes it current, the release toggles it.
		/// </summary>
		static void Press(DataGrid grid, int row, int column)
		{
			Rectangle cell = grid.GetCellBounds(row, column);
			MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, cell.X + cell.Width / 2, cell.Y + cell.Height / 2, 0);
			foreach (string name in new[] { "OnMouseDown", "OnMouseUp" })
				typeof(DataGrid).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid, new object[] { e });
		}

		/// <summary>
		/// True when the cell shows red (forbidden) on the screen, false when it shows green.
		/// </summary>
		static bool Red(DataGrid grid, int row, int column)
		{
			grid.FindForm().BringToFront();
			grid.Refresh();
			Application.DoEvents();
			Rectangle cell = grid.RectangleToScreen(grid.GetCellBounds(row, column));
			using (Bitmap pixel = new Bitmap(1, 1))
			{
				using (Graphics g = Graphics.FromImage(pixel))
					g.CopyFromScreen(cell.X + cell.Width / 2, cell.Y + cell.Height / 2, 0, 0, new Size(1, 1));
				Color c = pixel.GetPixel(0, 0);
				Assert.True(Math.Abs(c.R - c.G) > 100, c.ToString());
				return c.R > c.G;
			}
		}

		static string Stored(DateTime day, int hour)
		{
			DbManager db = new DbManager();
			db.SetupConnection(Configuration.ConfigPath);
			return (string)db.ExecuteScalar("select [" + hour.ToString("00") + "] from TBL_" + day.DayOfWeek.ToString().ToUpperInvariant());
		}

		[Fact]
		public void TimeLimitGridsShowDaysAndHoursAndAClickTogglesAndStoresThatHourAskingFirstForTheComputerNow()
		{
			frmMain main = new frmMain(new PasswordControl());
			main.Show();
			Click(main, "btnTimeLimit");
			TimeLimits page = Field<TimeLimits>(main, "timeLimits");
			DataGrid internet = Field<DataGrid>(page, "grdInternet"), pc = Field<DataGrid>(page, "grdPC");
			DateTimeFormatInfo format = new CultureInfo(Configuration.GetLocale()).DateTimeFormat;
			foreach (DataGrid grid in new[] { internet, pc })
			{
				Assert.Equal(Enumerable.Range(1, 7).Select(d => format.GetDayName((DayOfWeek)(d % 7))), ((DataTable)grid.DataSource).Rows.Cast<DataRow>().Select(r => (string)r[1]));
				Assert.Equal(Enumerable.Range(0, 24).Select(h => h.ToString("00")), grid.TableStyles[0].GridColumnStyles.Cast<DataGridColumnStyle>().Skip(1).Select(c => c.HeaderText));
			}
			DateTime now = DateTime.Now;
			int today = ((int)now.DayOfWeek + 6) % 7, column = now.Hour + 1;
			Assert.False(Red(internet, today, column) || Red(pc, today, column));

			Press(internet, today, column);
			Assert.Equal("1,0", Stored(now, now.Hour));
			Assert.False(Helper.IsInternetAccessAllowedNow());
			Assert.True(Red(internet, today, column) && !Red(pc, today, column));
			foreach (DialogResult answer in new[] { DialogResult.No, DialogResult.Yes })
			{
				using (Dialogs dialogs = new Dialogs().Answer(answer))
				{
					Press(pc, today, column);
					Assert.Equal(new[] { Resource.Get("Message.CurrentTimeSpanSelectedShutDown") }, dialogs.Messages);
				}
				Assert.Equal(answer == DialogResult.No ? "1,0" : "1,1", Stored(now, now.Hour));
				Assert.Equal(answer == DialogResult.No, Helper.IsComputerAccessAllowedNow());
			}
			Assert.True(Red(pc, today, column));
			// Another day's hour changes without asking; the internet bit goes back.
			using (Dialogs dialogs = new Dialogs().Answer(DialogResult.No))
			{
				Press(pc, (today + 1) % 7, column);
				Press(internet, today, column);
				Assert.Empty(dialogs.Messages);
			}
			Assert.Equal("0,1", Stored(now.AddDays(1), now.Hour));
			Assert.True(Helper.IsInternetAccessAllowedNow());
		}

		[Fact]
		public void ChoosingALanguageStoresItAndRelocalizesTheWindowPagesPasswordFormAndHelpAlsoAtTheNextStart()
		{
			RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Torlevel");
			object saved = key.GetValue("Torlevel.Gozcu.Locale");
			key.DeleteValue("Torlevel.Gozcu.Locale", false);
			try
			{
				PasswordControl control = new PasswordControl();
				frmMain main = new frmMain(control);
				Click(main, "btnProgramSetup");
				ComboBox languages = Field<ComboBox>(Field<SystemSetup>(main, "systemSetup"), "cboLanguage");
				Assert.Equal("English", languages.Text);
				foreach (string locale in new[] { "tr-TR", "en-US" })
				{
					languages.SelectedIndex = locale == "tr-TR" ? 0 : 1;
					Assert.Equal(locale, Configuration.GetLocale());
					CultureInfo culture = new CultureInfo(locale);
					foreach (frmMain shown in new[] { main, new frmMain(new PasswordControl()) })
					{
						string[,] texts = { { "", "btnInternet", "Internet" }, { "", "lblParentStatus", "State.Passive" },
							{ "timeLimits", "lblInternetAccessTimeLimits", "InternetAccessTimeLimits" }, { "systemSetup", "lblGozcuLanguage", "GozcuLanguage" },
							{ "internetSettings", "btnApplyChanges", "ApplyChanges" }, { "logViewer", "btnClearLog", "ClearLog" },
							{ "programRunControl", "btnRefresh", "Refresh" }, { "PasswordControlForm", "btnOK", "OK" } };
						for (int i = 0; i < texts.GetLength(0); i++)
							Assert.Equal(Resource.Get(texts[i, 2], culture), Field<Control>(texts[i, 0] == "" ? shown : Field<object>(shown, texts[i, 0]), texts[i, 1]).Text);
						Assert.Equal(Resource.Get("Menu.Exit", culture), Field<MenuItem>(shown.PasswordControlForm, "mnuExit").Text);
						Assert.Equal(culture.DateTimeFormat.GetDayName(DayOfWeek.Monday), ((DataTable)Field<DataGrid>(Field<TimeLimits>(shown, "timeLimits"), "grdPC").DataSource).Rows[0][1]);
						// Help opens the locale's manual.
						Assert.Equal(Path.Combine(Application.StartupPath, "Torlevel.Gozcu.UserManual_" + locale + ".chm"), Field<HelpProvider>(shown, "helpProvider1").HelpNamespace);
					}
					Assert.Equal(languages.Text, Field<ComboBox>(new SystemSetup(), "cboLanguage").Text);
				}
			}
			finally
			{
				if (saved == null) key.DeleteValue("Torlevel.Gozcu.Locale", false);
				else key.SetValue("Torlevel.Gozcu.Locale", saved);
			}
		}

		[Fact]
		public void AboutOpensAndTheWindowHidesToTheTrayComesBackAfterThePasswordAndIsDraggedByItsTitle()
		{
			PasswordJobsTests.StorePassword("secret", "Pet?", "Cat");
			PasswordControl control = new PasswordControl();
			control.Show();
			frmMain main = Field<frmMain>(control, "MainForm");
			Action fromTray = delegate
			{
				Assert.False(main.Visible);
				Call(control, "notifyIconControl_MouseUp", control, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
				Assert.False(main.Visible);
				Field<TextBox>(control, "txtPassword").Text = "secret";
				Click(control, "btnOK");
				Assert.True(main.Visible);
			};
			fromTray();
			string name = null, version = null;
			using (Dialogs dialogs = new Dialogs().On<frmAbout>(f =>
			{
				name = Field<Label>(f, "lblApplicationName").Text;
				version = Field<Label>(f, "lblVersion").Text;
				Click(f, "btnOK");
			}))
				Click(main, "btnAbout");
			Assert.Equal(Resource.Get("ApplicationName"), name);
			Assert.Equal(string.Format(Resource.Get("Version"), Application.ProductVersion), version);

			PictureBox title = Field<PictureBox>(main, "pictureBox1");
			Point start = main.Location;
			Cursor.Position = new Point(500, 100);
			Call(main, "pictureBox1_MouseDown", title, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
			Cursor.Position = new Point(540, 130);
			Call(main, "pictureBox1_MouseMove", title, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
			Assert.Equal(new Point(start.X + 40, start.Y + 30), main.Location);

			Call(main, "pictureBox3_Click", main, EventArgs.Empty);
			fromTray();
			main.Close();
			fromTray();
		}
	}
}
