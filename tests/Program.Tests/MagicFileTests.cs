using System;
using System.IO;
using System.Threading;
using Xunit;

namespace Program.Tests
{
    public class MagicFileTests
    {
        private static string FileExe => AppDomain.CurrentDomain.BaseDirectory + "/Assets/MagicFile/bin/file.exe";

        private static string Describe(string path) =>
            MagicFile.Api.GetFileInformation(path, new CancellationTokenSource()).Result;

        [Fact]
        public void DescribesATextFileAlsoWithASpaceInItsPath()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "a folder"));
            var path = Path.Combine(dir.FullName, "plain text.txt");
            File.WriteAllText(path, "just some words\n");

            Assert.Equal("ASCII text", Describe(path));
        }

        [Fact]
        public void GivesNullAndLogsThePathWhenFileExeFailsOrAnswersWithoutSeparator()
        {
            var saved = FileExe + ".saved";
            File.Move(FileExe, saved);
            try
            {
                var mark = TestLog.Mark();
                Assert.Null(Describe("/tmp/missing-exe"));
                Assert.Contains("path: /tmp/missing-exe", TestLog.Since(mark));

                File.WriteAllText(FileExe, "#!/bin/sh\necho no separator here\n");
                System.Diagnostics.Process.Start("chmod", "+x \"" + FileExe + "\"").WaitForExit();
                mark = TestLog.Mark();
                Assert.Null(Describe("/tmp/odd-answer"));
                Assert.Contains("path: /tmp/odd-answer error: no separator here", TestLog.Since(mark));
            }
            finally
            {
                File.Delete(FileExe);
                File.Move(saved, FileExe);
            }
        }
    }
}
