using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests
{
    /// <summary>
    /// Reads the log that AbLog.Log (or another log file) writes, from a mark taken before the step under test.
    /// </summary>
    internal static class TestLog
    {
        public static long Mark()
        {
            var path = AbLog.Log.Logger.Path;
            return File.Exists(path) ? new FileInfo(path).Length : 0;
        }

        public static string Since(long mark, string path = null)
        {
            using (var stream = new FileStream(path ?? AbLog.Log.Logger.Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                stream.Position = mark;
                return new StreamReader(stream).ReadToEnd();
            }
        }

        /// <summary>
        /// Waits up to ten seconds for the condition, which work on another thread makes true.
        /// </summary>
        public static bool WaitFor(System.Func<bool> condition)
        {
            for (var i = 0; i < 100 && !condition(); i++)
                System.Threading.Thread.Sleep(100);
            return condition();
        }
    }
}
