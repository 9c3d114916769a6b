/*
 * Code-behind whose constructor only loads the control's XAML-defined content and does nothing
 * more.
 */
using System.Windows.Controls;
using AbLog;
using AntiRansomware.ViewModel;
using AlbeLix.Helper;

namespace AntiRansomware.View.Controls
{
    public partial class StatusControl : UserControl
    {
        public StatusControl()
        {
            InitializeComponent();
        }
    }
}
