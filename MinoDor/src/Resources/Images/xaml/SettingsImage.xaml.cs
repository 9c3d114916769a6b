/*
 * Code-behind for a XAML image control; the constructor only loads its markup.
 */
using System.Windows.Controls;

namespace MinoDor.Resources.Images.xaml
{
    /// <summary>
    /// Interaction logic for SettingsImage.xaml
    /// </summary>
    public partial class SettingsImage : UserControl
    {
        public SettingsImage()
        {
            InitializeComponent();
        }
    }
}
