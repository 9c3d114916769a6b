// Stand-in for the vendor's launcher: where it records the installation of an app.
using Microsoft.Win32;

namespace NordaZa
{
    public static class Api
    {
        /// <summary>
        /// The registry key under which the launcher records each app, one sub key per id.
        /// </summary>
        public const string AppsKey = @"HKEY_CURRENT_USER\Software\NordaZa\Apps";

        /// <summary>
        /// The launcher's id of an app, e.g. "App82" for app id "82".
        /// </summary>
        public static string GenerateIdFromAppId(string appId)
        {
            return "App" + appId.Trim();
        }

        /// <summary>
        /// The installation path recorded for the id (value InstallationPath), or null when none is recorded.
        /// </summary>
        public static string GetInstallationPath(string id)
        {
            return Registry.GetValue(AppsKey + "\\" + id, "InstallationPath", null) as string;
        }
    }
}
