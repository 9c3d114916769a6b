// Stand-in for the vendor's common library: where an application keeps its files.
using System;
using System.IO;
using AlbeLix.Models;

namespace AlbeLix.Helper
{
    public static class ApplicationHelper
    {
        /// <summary>
        /// The application's folder in the local application data: &lt;LocalApplicationData&gt;/&lt;company&gt;/&lt;app&gt;.
        /// </summary>
        public static string GetApplicationLocalAppDataPath(string companyName, string appName)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), companyName, appName);
        }

        public static string GetApplicationLocalAppDataPath(AppInformation appInfo)
        {
            return GetApplicationLocalAppDataPath(appInfo.CompanyName, appInfo.AppName);
        }

        /// <summary>
        /// The application's JSON settings file, Settings.json in its local application data folder.
        /// </summary>
        public static string GetApplicationJsonSettingsPath(string companyName, string appName)
        {
            return Path.Combine(GetApplicationLocalAppDataPath(companyName, appName), "Settings.json");
        }

        public static string GetApplicationJsonSettingsPath(AppInformation appInfo)
        {
            return GetApplicationJsonSettingsPath(appInfo.CompanyName, appInfo.AppName);
        }

        /// <summary>
        /// The application's language files: Assets/Languages beside the program.
        /// </summary>
        public static string GetLanguageFolderPath(AppInformation appInfo)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", "Languages");
        }

        /// <summary>
        /// The vendor's translation tool, Translator.exe beside the program; the link to it shows only where it is installed.
        /// </summary>
        public static string GetTranslatorPath()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Translator.exe");
        }
    }
}
