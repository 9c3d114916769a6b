using System.Windows;
using AntiRansomware.ViewModel;

namespace AntiRansomware.View.Windows
{
    /// <summary>
    /// The settings the main view model reacts to, and the templates in use.
    /// </summary>
    public partial class SettingsWindow : Window
    {
        public SettingsWindow()
        {
            InitializeComponent();
        }

        private void TemplateOnClick(object sender, RoutedEventArgs e)
        {
            MainViewModel.Instance.StoreSettings();
        }

        private void OkOnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
