/*
 * Loads the title control from XAML, then sets the Titletext font size to 32 in code, which
 * replaces any size the markup gave.
 */
using System.Windows;
using System.Windows.Controls;
using AlbeLix.Helper;
using AbLog;
using AntiRansomware.ViewModel;

namespace AntiRansomware.View.Controls.Title
{
    public partial class NormalTitleControl : UserControl
    {
        public NormalTitleControl()
        {
            InitializeComponent();
            
            Titletext.FontSize = 32;
        }
    }
}
