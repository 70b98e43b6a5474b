using System;
using System.IO;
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
			Assert.InRange(DateTime.Now - (DateTime)Scalar("select USERDATETIME from AFCTBL_LOG"), TimeSpan.Zero, TimeSpan.FromMinutes(1));
			Assert.Equal("http://bad.example/", Scalar("select BLOCKEDURL from TBL_BLOCKEDINTERNETACTIVITIES where BLACKKEYWORD=?", "bad"));
		}

		[Fact]
		public void ATransactionKeepsItsCommandsOnOneConnectionUntilRolledBackOrCommitted()
		{
			foreach (bool commit in new[] { false, true })
			{
				DbManager db = new DbManager();
				db.SetupConnection(Configuration.ConfigPath);
				db.BeginTrans();
				db.addParameters("@PATH", "/opt/app");
				db.ExecuteNonQuery("insert into TBL_RESTRICTEDPROGRAMS (PATH) VALUES(?)");
				Assert.Equal(1, db.ExecuteScalar("select count(*) from TBL_RESTRICTEDPROGRAMS"));
				if (commit) db.CommitTrans(); else db.RollbackTrans();
				Assert.Equal(commit ? 1 : 0, Scalar("select count(*) from TBL_RESTRICTEDPROGRAMS"));
			}
		}

		[Fact]
		public void ASettingThatCannotBeSavedReportsWhy()
		{
			Assert.Equal("", Configuration.SetParameterValue("TimeSync", "True"));
			File.Delete(Configuration.GetConfigurationFilePath(ConfigurationFile.ApplicationSettings));
			Assert.NotEqual("", Configuration.SetParameterValue("TimeSync", "True"));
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
