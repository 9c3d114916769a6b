/*
 * Brings the application's main window to the front: it restores the window if minimized, shows it
 * and activates it. It does nothing in the designer or when no application or main window exists.
 * CanExecute is always true, and CanExecuteChanged forwards to CommandManager.RequerySuggested.
 */
using System;
using System.Windows;
using System.Windows.Input;
using AlbeLix.Helper;
using Application = System.Windows.Application;

namespace MinoDor.ViewModel.Commands
{
    public class ShowApplicationCommand : ICommand
    {
        /// <summary>Wird aufgerufen, wenn der Befehl aufgerufen wird.</summary>
        /// <param name="parameter">
        /// Vom Befehl verwendete Daten.  Wenn für den Befehl keine zu übergebenden Daten erforderlich sind,
        /// kann dieses Objekt auf NULL festgelegt werden.
        /// </param>
        public void Execute(object parameter)
        {
            // Skips all window work while running in the designer.
            if (DebugHelper.IsDesignTime())
            {
                return;
            }

            // The command may be executed from another thread, so the window work runs on the
            // application's dispatcher thread. With no current application, nothing happens.
            System.Windows.Application.Current?.Dispatcher?.Invoke(() =>
            {
                if (Application.Current.MainWindow != null)
                {
                    // Show alone would leave a minimized window minimized, so its state is set
                    // back to Normal first.
                    if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
                    {
                        Application.Current.MainWindow.WindowState = WindowState.Normal;
                    }
                    Application.Current.MainWindow.Show();
                    Application.Current.MainWindow.Activate();
                }
            });
        }

        /// <summary>Definiert die Methode, die bestimmt, ob der Befehl im aktuellen Zustand ausgeführt werden kann.</summary>
        /// <param name="parameter">
        /// Vom Befehl verwendete Daten.  Wenn für den Befehl keine zu übergebenden Daten erforderlich sind,
        /// kann dieses Objekt auf NULL festgelegt werden.
        /// </param>
        /// <returns>true, wenn der Befehl ausgeführt werden kann, andernfalls false, </returns>
        public bool CanExecute(object parameter)
        {
            return true;
        }
        /// <summary>Tritt ein, wenn Änderungen vorgenommen werden, die sich auf die Ausführung des Befehls auswirken.</summary>
        public event EventHandler CanExecuteChanged
        {
            // Subscribers attach to CommandManager.RequerySuggested rather than to an event of
            // this instance.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
