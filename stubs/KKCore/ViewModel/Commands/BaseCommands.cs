// Stand-in for the vendor's WPF framework: the commands every view can bind.
using System.Windows.Input;

namespace KKCore.ViewModel.Commands
{
    public static class BaseCommands
    {
        /// <summary>Fires the BaseEvent given as parameter on the main view model's state machine.</summary>
        public static ICommand FsmFireEventCommand { get; internal set; }
    }
}
