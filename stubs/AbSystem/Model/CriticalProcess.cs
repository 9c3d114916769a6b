// Stand-in for the vendor's OS calls: marking this process critical is not done, it is written to the log.
using AbLog;

namespace AbSystem.Model
{
    public static class CriticalProcess
    {
        /// <summary>
        /// Marks the current process critical (the system stops when it is killed), or drops the mark.
        /// </summary>
        public static void ElevateCurrentProcess(bool critical)
        {
            Log.Info($"Critical process flag of process {System.Diagnostics.Process.GetCurrentProcess().Id} set to {critical}");
        }
    }
}
