/*
 * Code-behind that only runs InitializeComponent to build this control from its XAML markup.
 */
using System.Windows.Controls;
using AbLog;
using AntiRansomware.ViewModel;
using AlbeLix.Helper;

namespace AntiRansomware.View.Controls.Title
{
    public partial class TitleControl : UserControl
    {
        public TitleControl()
        {
            InitializeComponent();
        }
    }
}
