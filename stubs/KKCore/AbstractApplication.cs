// Stand-in for the vendor's WPF framework: the base of the application.
using System.Windows;
using AlbeLix.Models;
using LordaNia;

namespace KKCore
{
    public abstract class AbstractApplication : Application
    {
        /// <summary>Starts the program hidden, as the start at logon does.</summary>
        public const string SilentParameter = "/silent";

        public static AppInformation Information { get; set; }

        /// <summary>Loads the language files beside the program.</summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            LanguageHelper.Instance.Init(null).Wait(6000);
        }
    }
}
