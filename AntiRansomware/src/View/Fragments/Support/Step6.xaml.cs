using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AbMft;
using AntiRansomware.ViewModel;

namespace AntiRansomware.View.Fragments.Support
{
    /// <summary>
    /// The support step in safe mode: the files changed since the attack.
    /// </summary>
    public partial class Step6 : UserControl
    {
        /// <summary>
        /// The step shown, so the support view model can stop its animation.
        /// </summary>
        public static Step6 handle;

        public Step6()
        {
            InitializeComponent();
            DataContext = SupportViewModel.Instance;
            handle = this;
        }

        public void StartStopAnimation(bool start)
        {
            Animation.IsIndeterminate = start;
            Animation.Visibility = start ? Visibility.Visible : Visibility.Collapsed;
        }

        private void FilesOnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (((ListView)sender).SelectedItem is FileSystemScanner.FileEntry entry)
                MainViewModel.Instance.ExploreFile(entry.FullPath);
        }
    }
}
