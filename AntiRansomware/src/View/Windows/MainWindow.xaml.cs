/*
 * Binds the window to the shared MainViewModel singleton and turns button clicks into view-model
 * calls. The Watch and Stop handlers read the FolderVo from the clicked element's DataContext, so
 * they expect their buttons to sit inside a folder item template.
 */
using System.Windows;
using AntiRansomware.ViewModel;
using AntiRansomware.ViewModel.Commands;
using Monitor.ViewModel;

namespace AntiRansomware.View.Windows
{
    /// <summary>
    /// The main window: title, watched folders, radar, status and feedback.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Seconds the monitors pause after their threat levels are reset.
        /// </summary>
        private const int ResetPause = 30;

        private readonly StartScanCommand _startScanCommand = new StartScanCommand();

        public MainWindow()
        {
            InitializeComponent();
            DataContext = MainViewModel.Instance;
        }

        private void WatchOnClick(object sender, RoutedEventArgs e)
        {
            // The sender's DataContext must be a FolderVo, the folder item the button belongs to.
            // Any other context makes the cast throw.
            _startScanCommand.Execute((FolderVo)((FrameworkElement)sender).DataContext);
        }

        private async void StopOnClick(object sender, RoutedEventArgs e)
        {
            await MainViewModel.Instance.MonitorViewModel.RemoveOldApi((FolderVo)((FrameworkElement)sender).DataContext);
        }

        private async void ResetThreatLevelsOnClick(object sender, RoutedEventArgs e)
        {
            await MainViewModel.Instance.MonitorViewModel.ResetAllThreatLevels(ResetPause);
        }

        private void SettingsOnClick(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks until the settings window closes, and its result is ignored.
            // StoreSettings therefore runs after every close, and both windows edit the same
            // MainViewModel.
            new SettingsWindow { Owner = this, DataContext = MainViewModel.Instance }.ShowDialog();
            MainViewModel.Instance.StoreSettings();
        }
    }
}
