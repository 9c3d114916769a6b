using System;
using System.ServiceProcess;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using AlbeLix.Helper;
using LordaNia;

namespace AntiRansomware.ViewModel.Commands
{
    /// <summary>
    /// With a number of seconds: records the time of the attack and, when the seconds are over, has
    /// the ShutdownService reboot into safe mode. With Warning: warns the user.
    /// </summary>
    public class RebootCommand : ICommand
    {
        public const string Warning = "Warning";

        /// <summary>
        /// The Windows service that the ShutdownService project installs.
        /// </summary>
        private const string ShutdownServiceName = "ShutdownService";

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter)
        {
            if (Warning.Equals(parameter))
            {
                ShowWarning();
                return;
            }

            MainViewModel.Instance.Settings.TimeStamp = DateTime.Now;
            MainViewModel.Instance.StoreSettings();
            Task.Delay(int.Parse((string)parameter) * 1000).ContinueWith(t => StartShutdownService());
        }

        private static void StartShutdownService()
        {
            using (var service = new ServiceController(ShutdownServiceName))
                service.Start();
        }

        private static void ShowWarning()
        {
            var text = LanguageHelper.Instance.GetTranslation("AntiRansomware", "AntiRansomware.Warning");
            ViewHelper.ExecuteOnGuiThread(() =>
                MessageBox.Show(text, MainViewModel.Instance.AppInformation.Title, MessageBoxButton.OK, MessageBoxImage.Warning));
        }
    }
}
