// Stand-in for the vendor's common library: opens a web page.
using System.Diagnostics;

namespace AlbeLix.Helper
{
    public static class InternetHelper
    {
        /// <summary>Opens the url in the user's browser.</summary>
        public static void OpenUrl(string url)
        {
            Process.Start(url);
        }
    }
}
