using System;
using System.Xml;
using SHDocVw;
using Torlevel.Gozcu;
using Torlevel.Gozcu.Common;
using Torlevel.Gozcu.DataLayer;
using Xunit;

namespace Torlevel.Gozcu.Tests
{
	public class LibraryTests : ProgramTest
	{
		static object Scalar(string query, params string[] values)
		{
			DbManager db = new DbManager();
			db.SetupConnection(Configuration.ConfigPath);
			foreach (string value in values) db.addParameters("@VALUE", value);
			return db.ExecuteScalar(query);
		}

		[Fact]
		public void DatabaseWritesOfTheLibrariesLand()
		{
			Helper.WriteToLog(new InvalidOperationException("disk full"));
			ProcessLog.AddToLogFile("iexplore", LogType.START);
			new InternetSettings().AddToBlockedList(new InternetExplorer { LocationURL = "http://bad.example/" }, "bad");

			Assert.Equal("disk full", Scalar("select MESSAGE from TBL_ERRORLOG"));
			Assert.Equal("IEXPLORE", Scalar("select PROGRAMNAME from AFCTBL_LOG where LOGTYPE=?", "START"));
			Assert.Equal("http://bad.example/", Scalar("select BLOCKEDURL from TBL_BLOCKEDINTERNETACTIVITIES where BLACKKEYWORD=?", "bad"));
		}

		[Fact]
		public void LogKeepsNewEntriesAndPurgeDropsThoseOlderThanThirtyDays()
		{
			Logging.LogAllowedSite("http://old.example/");
			Logging.LogForbiddenWordSite("http://new.example/", "word");
			XmlDocument log = Configuration.LoadConfigurationXmlDocument(ConfigurationFile.Logging);
			log.DocumentElement.LastChild.Attributes["LogDate"].Value = DateTime.Now.AddDays(-31).ToString(new System.Globalization.CultureInfo("en-US"));
			Configuration.SaveConfigurationXmlDocument(ConfigurationFile.Logging, log);

			Logging.PurgeOldLogItems();

			XmlNodeList items = Configuration.LoadConfigurationXmlDocument(ConfigurationFile.Logging).DocumentElement.SelectNodes("LogItem");
			Assert.Single(items);
			Assert.Equal("http://new.example/", items[0].Attributes["SiteUrl"].Value);
			Assert.Equal("ForbiddenWordList", items[0].Attributes["ActionReason"].Value);
		}
	}
}
