using System;
using System.Windows.Input;
using Monitor.ViewModel;

namespace AntiRansomware.ViewModel.Commands
{
    /// <summary>
    /// Starts the watch of the folder given as parameter.
    /// </summary>
    public class StartScanCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => parameter is FolderVo;

        public void Execute(object parameter)
        {
            MainViewModel.Instance.MonitorViewModel.SetupNewApi((FolderVo)parameter);
        }
    }
}
