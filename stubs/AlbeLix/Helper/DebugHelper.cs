// Stand-in for the vendor's common library: design time and tasks nobody waits for.
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;

namespace AlbeLix.Helper
{
    public static class DebugHelper
    {
        /// <summary>True while a designer (not the program) shows the view.</summary>
        public static bool IsDesignTime()
        {
            return DesignerProperties.GetIsInDesignMode(new DependencyObject());
        }

        /// <summary>Lets a task run on without waiting; its fault is observed so it is not rethrown later.</summary>
        public static void FireAndForget(Task task)
        {
            task.ContinueWith(t => t.Exception, TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
