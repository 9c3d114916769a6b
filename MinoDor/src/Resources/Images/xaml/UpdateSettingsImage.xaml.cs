/*
 * Code-behind for a XAML image control; the constructor only loads the markup.
 */
using System.Windows.Controls;

namespace MinoDor.Resources.Images.xaml
{
    /// <summary>
    /// Interaction logic for UpdateSettingsImage.xaml
    /// </summary>
    public partial class UpdateSettingsImage : UserControl
    {
        public UpdateSettingsImage()
        {
            InitializeComponent();
        }
    }
}
