/*
 * Code-behind for the version information settings control; the constructor only loads the markup.
 */
using System.Windows.Controls;

namespace MinoDor.View.Controls.Settings
{
    /// <summary>
    /// Interaction logic for VersionInformationSettingsControl.xaml
    /// </summary>
    public partial class VersionInformationSettingsControl : UserControl
    {
        public VersionInformationSettingsControl()
        {
            InitializeComponent();
        }
    }
}
