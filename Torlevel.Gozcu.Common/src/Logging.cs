/*
 * Keeps a log of site decisions as LogItem elements in the logging XML document that Configuration
 * loads and saves. Each public Log method passes a fixed type and reason to one shared writer.
 * That writer reloads the whole document, puts the new item first and saves it back.
 * PurgeOldLogItems and ClearLog rewrite the same document.
 */
namespace Torlevel.Gozcu.Common
{
    using System;
    using System.Xml;
    using System.Globalization;

    public enum LogType{
        START,TIMELIMIT,END
    }

    public class Logging
    {
        public Logging()
        {
        }

        /// <summary>
        /// Dates are written and parsed with this one culture, so the log still reads back when the
        /// machine's regional settings differ.
        /// </summary>
        static CultureInfo fixedCulture=new CultureInfo("en-US");

        private static void CreateLogItemElement(string logType, string siteUrl, string actionReason,string keyword)
        {
            XmlDocument document=Configuration.LoadConfigurationXmlDocument(ConfigurationFile.Logging);
            XmlElement element=document.CreateElement("LogItem");
            XmlAttribute attrib=null;
            attrib=document.CreateAttribute("LogDate");
            attrib.Value=DateTime.Now.ToString(fixedCulture);
            element.Attributes.Append(attrib);
            attrib=document.CreateAttribute("LogType");
            attrib.Value=logType;
            element.Attributes.Append(attrib);
            attrib=document.CreateAttribute("SiteUrl");
            attrib.Value=siteUrl;
            element.Attributes.Append(attrib);
            attrib=document.CreateAttribute("ActionReason");
            attrib.Value=actionReason;
            element.Attributes.Append(attrib);
            attrib=document.CreateAttribute("Keyword");
            attrib.Value=keyword;
            element.Attributes.Append(attrib);
            // Inserting before the first child keeps the newest item on top; on an empty root
            // FirstChild is null and InsertBefore appends instead.
            document.DocumentElement.InsertBefore(element,document.DocumentElement.FirstChild);
            Configuration.SaveConfigurationXmlDocument(ConfigurationFile.Logging,document);
        }


        public static void LogAllowedSite(string url)
        {   
            CreateLogItemElement("Allowed",url,"AllowedList",string.Empty);
        }

        public static void LogForbiddenSite(string url)
        {
            CreateLogItemElement("Forbidden",url,"ForbiddenList",string.Empty);            
        }

        public static void LogForbiddenWordSite(string url, string keyword)
        {
            CreateLogItemElement("Forbidden", url, "ForbiddenWordList",keyword);
        }

        public static void LogVisitedSite(string url)
        {
            CreateLogItemElement("Allowed",url,"VisitedSite",string.Empty);
        }

        public static void PurgeOldLogItems()
        {
            XmlDocument document=Configuration.LoadConfigurationXmlDocument(ConfigurationFile.Logging);
            XmlNodeList nodes=document.DocumentElement.SelectNodes("LogItem");
            // Walking from the end means removing a node never shifts the index of one still to be
            // checked.
            for (int i = nodes.Count - 1; i >= 0; i--)
            {
                XmlNode node = nodes[i];
                // An item with no LogDate attribute or an unreadable date throws here, and nothing
                // is saved.
                DateTime logTime=DateTime.Parse(node.Attributes["LogDate"].Value,fixedCulture);
                TimeSpan logInterval=DateTime.Now.Subtract(logTime);
                // The test is strictly greater than 30, so an item 30.5 days old is removed while
                // one exactly 30 days old stays.
                if(logInterval.TotalDays>30)
                {
                    document.DocumentElement.RemoveChild(node);
                }
            }
            Configuration.SaveConfigurationXmlDocument(ConfigurationFile.Logging,document);
        }

        public static void ClearLog()
        {
            XmlDocument document=Configuration.LoadConfigurationXmlDocument(ConfigurationFile.Logging);
            // Emptying InnerXml keeps the root element itself, so later writes still find a
            // DocumentElement to insert into.
            document.DocumentElement.InnerXml=string.Empty;
            Configuration.SaveConfigurationXmlDocument(ConfigurationFile.Logging,document);
        }
    }
}
