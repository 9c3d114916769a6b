// Stand-in for the vendor's common library: where an application keeps its files.
using System;
using System.IO;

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

        /// <summary>
        /// The application's JSON settings file, Settings.json in its local application data folder.
        /// </summary>
        public static string GetApplicationJsonSettingsPath(string companyName, string appName)
        {
            return Path.Combine(GetApplicationLocalAppDataPath(companyName, appName), "Settings.json");
        }
    }
}
