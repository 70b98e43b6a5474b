/*
 * Static helpers that download keyword and site lists as XML, read the password and hourly access
 * schedule from the database, write per-user registry policy values, find or end Internet Explorer
 * processes and log errors. Each database method builds its own DbManager from
 * Configuration.ConfigPath, so no connection is shared between calls. Most registry and process
 * helpers swallow every exception, so a failed change leaves the setting as it was without telling
 * the caller.
 */
namespace Torlevel.Gozcu
{
	using System;
	using System.Net;
    using System.Xml;
    using Torlevel.Gozcu.Common;
    using System.Windows.Forms;
    using System.Diagnostics;
    using System.Management;
    using Microsoft.Win32;
    using Torlevel.Gozcu.DataLayer;
    using System.Data.Sql;
    using System.Data.SqlClient;
    using System.Runtime.InteropServices;

	public class Helper
	{
        /// <summary>
        /// Used by UndoPolicySettings to broadcast a settings-change notice after it rewrites
        /// policy values.
        /// </summary>
        [DllImport("User32.dll")]
        public static extern Int32 SendMessage(IntPtr hWnd, Int32 Msg, Int32 wParam, IntPtr lParam);

        public const Int32 WM_WININICHANGE = 0x001A;

        

        /// <summary>
        /// Downloads the keyword list from the configured URL through the system default proxy with
        /// the current user's credentials. The response is closed even if parsing fails, but a
        /// network or XML error still reaches the caller.
        /// </summary>
        public static XmlDocument GetTorlevelForbiddenKeywordUpdate()
        {
            WebRequest wrequest = WebRequest.Create(Configuration.GetTorlevelKeywordListUrl());
            wrequest.Proxy = WebProxy.GetDefaultProxy();
            if (wrequest.Proxy != null)
            {
                wrequest.Proxy.Credentials = CredentialCache.DefaultCredentials;
            }

            WebResponse wresponse = wrequest.GetResponse();

            XmlDocument xmlDocument = new XmlDocument();

            try
            {
                xmlDocument.Load(wresponse.GetResponseStream());
            }
            finally
            {
                wresponse.Close();
            }

            return xmlDocument;
        }

        /// <summary>
        /// Same flow as the keyword update, but against the site list URL.
        /// </summary>
        public static XmlDocument GetTorlevelForbiddenSiteUpdate()
        {
            WebRequest wrequest = WebRequest.Create(Configuration.GetTorlevelSiteListUrl());
            wrequest.Proxy = WebProxy.GetDefaultProxy();
            if (wrequest.Proxy != null)
            {
                wrequest.Proxy.Credentials = CredentialCache.DefaultCredentials;
            }
           
            WebResponse wresponse = wrequest.GetResponse();

            XmlDocument xmlDocument = new XmlDocument();
            try
            {
                xmlDocument.Load(wresponse.GetResponseStream());
            }
            finally
            {
                wresponse.Close();
            }
            return xmlDocument;
        }

        /// <summary>
        /// Reads the first column of the first row of TBL_PASSWORD. No row, a database null, or a
        /// stored value equal to "Torlevel" all count as no password set.
        /// </summary>
        public static bool IsPasswordSet()
        {
            DbManager db = new DbManager();
            db.SetupConnection(Configuration.ConfigPath);

            object pass = db.ExecuteScalar("select * from TBL_PASSWORD");
            if (pass != null && pass != DBNull.Value)
            {
                if (pass.ToString() != "Torlevel")
                    return true;
                else
                    return false;
            }
            else
                return false;
        }

        /// <summary>
        /// Records the configuration path under HKCU\Software\Torlevel as "Torlevel.Gozcu.Path".
        /// </summary>
        public static void ControlProgramPath()
        {
            try
            {
                RegistryKey rKey = Registry.CurrentUser.OpenSubKey(@"Software\Torlevel", true);
                if (rKey == null)
                {
                    // Creates Software\Torlevel when it is missing. Registry errors are swallowed,
                    // so the path may go unrecorded.
                    rKey = Registry.CurrentUser.OpenSubKey(@"Software\", true);
                    rKey = rKey.CreateSubKey("Torlevel");
                }
                rKey.SetValue("Torlevel.Gozcu.Path", Configuration.ConfigPath);
            }
            catch
            {
            }
        }

        /// <summary>
        /// The running instance is itself in the list, so only a count above one means another copy
        /// is running.
        /// </summary>
        public static bool IsApplicationRunning()
        {
            Process[] procs =
              Process.GetProcessesByName("Torlevel.Gozcu");
            if (procs.Length > 1) return true;
            
            return false;
        }

        /// <summary>
        /// Any failure to fetch the test page, such as DNS, timeout or an HTTP error status,
        /// returns false. Closing the response again in finally only matters if Close threw in the
        /// try block.
        /// </summary>
        public bool IsConnectionAvailable()
        {
            Uri myUri = new Uri("http://www.product-vendor.example/");
            WebRequest myHttpWebRequest = WebRequest.Create(myUri);
            WebResponse myWebResp = null;

            try
            {
                myWebResp = myHttpWebRequest.GetResponse();//test edilen host'a bağlanabiliyorsak
                myWebResp.Close();                         //connection açıktır..
                myHttpWebRequest = null;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (myWebResp != null)
                    myWebResp.Close();
                myHttpWebRequest = null;
            }
        }

        public static bool IsInternetExplorerProcess(string processName)
        {

            // The second test covers other casings: "IExplore" uppercases to "IEXPLORE" and
            // returns true.
            if (processName.Equals("iexplore") || processName.ToUpper() == "IEXPLORE")
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        public static void CloseAllExplorerWindows()
        {
            // A process that has ended or refuses to be killed is passed over; the others are
            // still ended.
            try
            {
                // Process names are matched by exact string, so each spelling of the first letter
                // (i, dotless ı, I, dotted İ) is queried separately.
                Process[] procs = Process.GetProcessesByName("iexplore");
                foreach (Process proc in procs)
                {
                    try { proc.Kill(); } catch { }
                }
                Process[] procs1 = Process.GetProcessesByName("ıexplore");
                foreach (Process proc in procs1)
                {
                    try { proc.Kill(); } catch { }
                }
                Process[] procs2 = Process.GetProcessesByName("Iexplore");
                foreach (Process proc in procs2)
                {
                    try { proc.Kill(); } catch { }
                }
                Process[] procs3 = Process.GetProcessesByName("İexplore");
                foreach (Process proc in procs3)
                {
                    try { proc.Kill(); } catch { }
                }
            }
            catch
            {
            }
        }

		/// <summary>
		/// Writes NoExtensionManagement under the IE Restrictions policy key as 1 when disable is
		/// true and 0 otherwise, creating Restrictions if it is missing.
		/// </summary>
		public static void ChangeBHOPolicy(bool disable)
		{
			try
			{
				RegistryKey rKey = Registry.CurrentUser.OpenSubKey(@"Software\Policies\Microsoft\Internet Explorer\Restrictions", true);

				if (rKey == null)
					rKey = Registry.CurrentUser.OpenSubKey(@"Software\Policies\Microsoft\Internet Explorer", true).CreateSubKey("Restrictions");

				int disableEx = disable ? 1 : 0;
				
				rKey.SetValue("NoExtensionManagement", disableEx);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Sets DisableTaskMgr to 1 or 0. Turning it back on (disable false) also runs
		/// UndoPolicySettings, which resets the other Explorer and IE policy values.
		/// </summary>
		public static void ShowHideTaskManager(bool disable)
		{
            try
            {
                RegistryKey rKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Policies\System", true);

                if (rKey == null)
                {
                    rKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Policies", true);
                    rKey = rKey.CreateSubKey("System");
                }

                if (disable)
                {
                    rKey.SetValue("DisableTaskMgr", 1);
                }
                else
                {
                    rKey.SetValue("DisableTaskMgr", 0);
                    UndoPolicySettings();
                }
            }
            catch
            {
            }
		}
        
        /// <summary>
        /// Reads the current hour's cell from today's table, for example "select [14] from
        /// TBL_FRIDAY" at 14:35 on a Friday. The cell is expected to look like "0,1", where index 2
        /// is the computer flag and '1' means blocked.
        /// </summary>
        public static bool IsComputerAccessAllowedNow()
        {
            bool isAccess = true;

            string tableName = GetTableNameForDayOfWeek();
            string columnName = GetColumnNameForHourOfDay();
            DbManager db = new DbManager();
            db.SetupConnection(Configuration.ConfigPath);

            string query = "select [" + columnName + "] from " + tableName;

            string accessList = db.ExecuteScalar(query).ToString();

            if (accessList[2] == '1')
                isAccess = false;

            return isAccess;

        }
        /// <summary>
        /// Same lookup as IsComputerAccessAllowedNow, but index 0 of the cell is the internet flag.
        /// For "1,0", internet is denied while the computer stays allowed.
        /// </summary>
        public static bool IsInternetAccessAllowedNow()
        {
            bool isAccess = true;

            string tableName = GetTableNameForDayOfWeek();
            string columnName = GetColumnNameForHourOfDay();
            DbManager db = new DbManager();
            db.SetupConnection(Configuration.ConfigPath);
            string query = "select [" + columnName + "] from " + tableName;

            string accessList = db.ExecuteScalar(query).ToString();

            if (accessList[0] == '1')
                isAccess = false;


            return isAccess;
        }


        /// <summary>
        /// Clears NoFind, NoRun and NoDrives, and the IE Control Panel HomePage value when that key
        /// exists. If the Explorer policy key is missing, it returns before the IE value or the
        /// broadcast.
        /// </summary>
        public static void UndoPolicySettings()
        {
            try
            {
                RegistryKey rKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Policies\Explorer", true);
                if (rKey == null)
                    return;
                rKey.SetValue("NoFind", 0);
                rKey.SetValue("NoRun", 0);
                rKey.SetValue("NoDrives",0);
                rKey.Close();

                RegistryKey internetExplorerControlPanelKey = Registry.CurrentUser.OpenSubKey(@"Software\Policies\Microsoft\Internet Explorer\Control Panel", true);
                if (internetExplorerControlPanelKey != null)
                {
                    internetExplorerControlPanelKey.SetValue("HomePage", 0);
                }

                // Sending WM_WININICHANGE to HWND_BROADCAST (0xffff) tells top-level windows to
                // reread settings so the cleared policies are picked up.
                IntPtr HWND_BROADCAST = new IntPtr(0xffff);
                SendMessage(HWND_BROADCAST, WM_WININICHANGE, 0, IntPtr.Zero);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Any failure while logging is swallowed, so this never throws back into an error handler.
        /// </summary>
        public static void WriteToLog(Exception exp)
        {
            try
            {
                DbManager db = new DbManager();
                db.SetupConnection(Configuration.ConfigPath);

                // The ? placeholders are positional, so the MESSAGE then TRACE order of
                // addParameters must match the column list. A null stack trace is stored as an
                // empty string.
                string query = "insert into TBL_ERRORLOG (MESSAGE,TRACE) values(?,?)";
                

                    db.addParameters("@MESSAGE", exp.Message);
                    if (exp.StackTrace != null)
                        db.addParameters("@TRACE", exp.StackTrace.ToString());
                    else
                        db.addParameters("@TRACE", "");

                    db.ExecuteNonQuery(query);
            }
            catch
            { 
            }
        }

        /// <summary>
        /// Returns IE's "Start Page" for the current user, or an empty string when the key or value
        /// is absent.
        /// </summary>
        public static string GetBrowserHomePage()
        {
            string registryExplorerPath = @"SOFTWARE\Microsoft\Internet Explorer\Main";
            RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(registryExplorerPath, false);
            if (registryKey != null)
            {

                return registryKey.GetValue("Start Page", string.Empty).ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Each of the seven days maps to its own schedule table, which IsComputerAccessAllowedNow
        /// and IsInternetAccessAllowedNow query.
        /// </summary>
        public static string GetTableNameForDayOfWeek()
        {
            string tableName = string.Empty;
            DateTime now = DateTime.Now;
            switch (now.DayOfWeek)
            {
                case DayOfWeek.Friday: tableName = "TBL_FRIDAY";
                    break;
                case DayOfWeek.Monday: tableName = "TBL_MONDAY";
                    break;
                case DayOfWeek.Saturday: tableName = "TBL_SATURDAY";
                    break;
                case DayOfWeek.Sunday: tableName = "TBL_SUNDAY";
                    break;
                case DayOfWeek.Thursday: tableName = "TBL_THURSDAY";
                    break;
                case DayOfWeek.Tuesday: tableName = "TBL_TUESDAY";
                    break;
                case DayOfWeek.Wednesday: tableName = "TBL_WEDNESDAY";
                    break;
                default: break;
            }
            return tableName;
        }

        /// <summary>
        /// Two-digit 24-hour clock, for example 09:05 gives "09" and 21:40 gives "21", used as the
        /// schedule column name.
        /// </summary>
        public static string GetColumnNameForHourOfDay()
        {
            return DateTime.Now.ToString("HH");

        }
           
	}
}
