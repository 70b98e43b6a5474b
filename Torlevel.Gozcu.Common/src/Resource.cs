namespace Torlevel.Gozcu.Common
{
    using System.Reflection;
    using System.Resources;
    using System.Globalization;
    using Microsoft.Win32;

    public class Resource
    {
        public Resource()
        {
            
        }
        static ResourceManager manager = new ResourceManager("Torlevel.Gozcu.Resources.GozcuResources", Assembly.GetEntryAssembly());

        public static string Get(string resourceKey,CultureInfo culture)
        {
            return manager.GetString(resourceKey, culture);
        }

        public static string Get(string resourceKey)
        {
            string locale = Configuration.GetLocale();
            CultureInfo culture = new CultureInfo(locale);

            return Get(resourceKey, culture);
        }

        public static string[] DayNames
        {
            get
            {
                RegistryKey key;
                key = Registry.CurrentUser.OpenSubKey("Software\\Torlevel",false);
                string localeSetting = "tr-TR";
                if (key != null)
                {
                    object localeObject = key.GetValue("Torlevel.Gozcu.Locale");
                    if (localeObject != null)
                    {
                        localeSetting = localeObject.ToString();
                    }
                    key.Close();
                }
                CultureInfo currentCultureInfo = new CultureInfo(localeSetting);
                return currentCultureInfo.DateTimeFormat.DayNames;
            }
        }

        public static string ApplicationName
        {
            get
            {
                return Get("ApplicationName");
            }
        }

        public static string MessageBoxTitle
        {
            get
            {
                return Get("MessageBoxTitle");
            }
        }
    }
}
