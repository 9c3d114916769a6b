// Stand-in for the vendor's common library: the GUI thread of a WPF application.
using System;
using System.Linq;

namespace AlbeLix.Helper
{
    public static class ViewHelper
    {
        /// <summary>
        /// Runs the action on the WPF application's GUI thread. Where no WPF is loaded there is no
        /// GUI thread and nothing to show, so the action is skipped.
        /// </summary>
        public static void ExecuteOnGuiThread(Action action)
        {
            if (AppDomain.CurrentDomain.GetAssemblies().Any(a => a.GetName().Name == "PresentationFramework"))
                InvokeOnDispatcher(action);
        }

        private static void InvokeOnDispatcher(Action action)
        {
            var dispatcher = System.Windows.Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
                action();
            else
                dispatcher.Invoke(action);
        }
    }
}
