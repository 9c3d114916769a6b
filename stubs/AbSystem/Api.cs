// Stand-in for the vendor's OS calls: the reboot is not done, it is written to the log.
using AbLog;

namespace AbSystem
{
    public static class Api
    {
        /// <summary>
        /// Asks for a reboot into safe mode that starts the given program afterwards.
        /// </summary>
        public static void ShutdownToSafemode(string path)
        {
            Log.Info($"Reboot into safe mode requested; program to start after it: '{path}'");
        }
    }
}
