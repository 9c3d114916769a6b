using System.Windows.Controls;
using AbCommons;
using AbLog;
using AntiRansomware.ViewModel;
using AbCommons.Helper;

namespace AntiRansomware.View.Controls
{
    public partial class StatusControl : UserControl
    {
        /// <summary>
        /// All content comes from markup, and there is no other setup.
        /// </summary>
        public StatusControl()
        {
            InitializeComponent();
        }
    }
}
