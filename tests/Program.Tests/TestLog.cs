using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests
{
    /// <summary>
    /// Reads the log that AbLog.Log writes, from a mark taken before the step under test.
    /// </summary>
    internal static class TestLog
    {
        public static long Mark()
        {
            var path = AbLog.Log.Logger.Path;
            return File.Exists(path) ? new FileInfo(path).Length : 0;
        }

        public static string Since(long mark)
        {
            using (var stream = new FileStream(AbLog.Log.Logger.Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                stream.Position = mark;
                return new StreamReader(stream).ReadToEnd();
            }
        }
    }
}
