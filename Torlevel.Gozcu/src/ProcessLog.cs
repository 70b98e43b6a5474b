/*
 * Writes one AFCTBL_LOG row per call, holding the program name, the log type and the local time.
 */
namespace Torlevel.Gozcu
{
    using System;
    using Torlevel.Gozcu.Common;
    using Torlevel.Gozcu.DataLayer;
    using System.Globalization;

    /// <summary>
    /// Summary description for ProcessLog.
    /// </summary>
    public class ProcessLog
    {
        public ProcessLog()
        {
        }

        public static void AddToLogFile(string processName, LogType logType)
        {
            string query = "insert into AFCTBL_LOG (PROGRAMNAME,LOGTYPE,USERDATETIME) values (?,?,?) ";

            DbManager dbManager = new DbManager();
            dbManager.SetupConnection(Configuration.ConfigPath);

            // Uppercasing with the en-US culture keeps "iexplore" as "IEXPLORE" even under a
            // Turkish locale, where i would become İ.
            dbManager.addParameters("PROGRAMNAME", processName.ToUpper(new CultureInfo("en-Us")));
            dbManager.addParameters("LOGTYPE", logType.ToString());
            dbManager.addParameters("USERDATETIME", DateTime.Now);

            dbManager.ExecuteNonQuery(query);
        }
    }
}
