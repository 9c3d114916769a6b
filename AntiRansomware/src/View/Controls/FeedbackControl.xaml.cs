/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;
using AbLog;
using AntiRansomware.ViewModel;

namespace AntiRansomware.View.Controls
{
    public partial class FeedbackControl : UserControl
    {
        public FeedbackControl()
        {
            InitializeComponent();
        }
    }
}
