namespace Torlevel.Gozcu.Common
{
    using System;
    using System.IO;
    using System.Reflection;
    using Microsoft.Win32;
    using System.Xml;
    using System.Configuration;

    public enum ConfigurationFile
    {
        AllowedSites,
        ForbiddenSites,
        ForbiddenWords,
        ApplicationSettings,
        RedirectionUrl,
        Logging
    }

    public enum SiteBanningMode
    {
        RedirectToUrl,ShowErrorPage
    }

    public class Configuration
    {

        public Configuration()
        {
        }



        public static string ConfigPath
        {
            get
            {
                return Path.GetDirectoryName(Assembly.GetCallingAssembly().Location) + "\\";
            }

        }

        private static XmlNode FindParameterNode(XmlDocument doc, string parameterCode)
        {
            foreach (XmlNode candidate in doc.SelectNodes("Parameters/Parameter"))
            {
                XmlAttribute nameAttribute = candidate.Attributes["Name"];
                if (nameAttribute != null && nameAttribute.Value == parameterCode)
                {
                    return candidate;
                }
            }
            return null;
        }

        public static string GetParameterValue(string parameterCode)
        {
            try
            {
                XmlDocument doc = XmlCrypt.LoadEncryptedXmlFile(GetConfigurationFilePath(ConfigurationFile.ApplicationSettings));
                return FindParameterNode(doc, parameterCode).InnerText;
            }
            catch
            {
            }
            return "";
        }

        public static string SetParameterValue(string parameterCode, string parameterValue)
        {
            try
            {
                XmlDocument doc = XmlCrypt.LoadEncryptedXmlFile(GetConfigurationFilePath(ConfigurationFile.ApplicationSettings));
                XmlNode node = FindParameterNode(doc, parameterCode);
                if(node != null)
                {
                    node.InnerText = parameterValue;
                }
                else
                {
                    node = doc.CreateElement("Parameter");
                    XmlAttribute attrib = doc.CreateAttribute("Name");
                    attrib.Value = parameterCode;
                    node.Attributes.Append(attrib);
                    node.InnerText=parameterValue;
                    doc.DocumentElement.AppendChild(node);
                }
                XmlCrypt.SaveEncryptedXmlFile(doc,GetConfigurationFilePath(ConfigurationFile.ApplicationSettings));
            }
            catch (Exception ex)
            {
                // A file that is missing, unreadable or not writable leaves the setting unsaved;
                // the caller gets the reason instead of the empty text of a success.
                return ex.Message;
            }
            return "";
        }

        public static string GetConfigurationFilePath(ConfigurationFile configurationFileType)
        {
            string fileName=string.Empty;
            switch(configurationFileType)
            {
                case ConfigurationFile.AllowedSites:
                    fileName="akernel32.dll";
                    break;
                case ConfigurationFile.ForbiddenSites:
                    fileName="rkernel32.dll";
                    break;
                case ConfigurationFile.ForbiddenWords:
                    fileName="bkernel32.dll";
                    break;
                case ConfigurationFile.ApplicationSettings:
                    fileName="pkernel32.dll";
                    break;
                case ConfigurationFile.RedirectionUrl:
                    fileName="nkernel32.dll";
                    break;
                case ConfigurationFile.Logging:
                    fileName="logging.dll";
                    break;
                default:
                    break;
            }
            return Path.Combine(ConfigPath,fileName);

        }

        public static XmlDocument LoadConfigurationXmlDocument(ConfigurationFile configurationFileType)
        {
            XmlDocument document;
            try
            {
                document=XmlCrypt.LoadEncryptedXmlFile(GetConfigurationFilePath(configurationFileType));
            }
            catch
            {
                document=new XmlDocument();
                document.XmlResolver=null;
                document.Load(GetConfigurationFilePath(configurationFileType));
            }
            return document;
        }

        public static void SaveConfigurationXmlDocument(ConfigurationFile configurationFileType, XmlDocument document)
        {
            XmlCrypt.SaveEncryptedXmlFile(document,GetConfigurationFilePath(configurationFileType));
        }

        public static string GetRedirectUrl()
        {
            string url="http://www.filter-vendor.example";
            XmlDocument doc = Configuration.LoadConfigurationXmlDocument(ConfigurationFile.RedirectionUrl);
            XmlNode node = doc.SelectSingleNode("Navigate/URL");
            if(node != null)
            {
                url = node.InnerText;
            }
            return url;
        }

        public static SiteBanningMode GetBanningMode()
        {
            if(Configuration.GetParameterValue("RedirectToPage")=="True")
            {
                return SiteBanningMode.RedirectToUrl;
            }
            return SiteBanningMode.ShowErrorPage;
        }

        public static string GetLocale()
        {
            RegistryKey key;
            key = Registry.CurrentUser.OpenSubKey("Software\\Torlevel",false);
            string localeCode = "en-US";
            if (key != null)
            {
                Object localeObject=key.GetValue("Torlevel.Gozcu.Locale");
                if(localeObject!=null)
                {
                    localeCode = localeObject.ToString();
                }
                else
                {
                    localeCode="en-US";
                }
                key.Close();
            }
            return localeCode;
        }

        public static string GetTorlevelKeywordListUrl()
        {
            return ConfigurationSettings.AppSettings["Torlevel.Gozcu.Update.GozcuKeywordList"];
        }

        public static string GetTorlevelSiteListUrl()
        {
            return ConfigurationSettings.AppSettings["Torlevel.Gozcu.Update.GozcuSiteList"];
        }
    }
}
