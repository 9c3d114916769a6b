/*
 * Code-behind for a XAML image control; the constructor only loads the markup.
 */
using System.Windows.Controls;

namespace MinoDor.Resources.Images.xaml
{
    /// <summary>
    /// Interaction logic for InformationSettingsImage.xaml
    /// </summary>
    public partial class InformationSettingsImage : UserControl
    {
        public InformationSettingsImage()
        {
            InitializeComponent();
        }
    }
}
