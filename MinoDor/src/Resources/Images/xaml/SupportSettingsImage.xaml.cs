/*
 * Code-behind for a XAML image control; the constructor only loads the markup.
 */
using System.Windows.Controls;

namespace MinoDor.Resources.Images.xaml
{
    /// <summary>
    /// Interaktionslogik für SupportSettingsImage.xaml
    /// </summary>
    public partial class SupportSettingsImage : UserControl
    {
        public SupportSettingsImage()
        {
            InitializeComponent();
        }
    }
}
