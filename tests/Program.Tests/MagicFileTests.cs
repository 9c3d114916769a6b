/*
 * Tests MagicFile.Api.GetFileInformation, which runs the bundled file.exe from the test assets and
 * returns its description of a file. The tests cover paths with spaces, lookups running side by
 * side, and failure when the executable is missing or prints no separator. The last test moves
 * file.exe aside, puts a shell script in its place, and restores the original in finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Program.Tests
{
    public class MagicFileTests
    {
        private static string FileExe => AppDomain.CurrentDomain.BaseDirectory + "/Assets/MagicFile/bin/file.exe";

        /// <summary>
        /// Blocks on Result. Each call gets its own token source, which is never cancelled.
        /// </summary>
        private static string Describe(string path) =>
            MagicFile.Api.GetFileInformation(path, new CancellationTokenSource()).Result;

        [Fact]
        public void DescribesATextFileAlsoWithASpaceInItsPath()
        {
            // Both the folder and the file name contain spaces, so the path must reach file.exe as
            // a single argument.
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "a folder"));
            var path = Path.Combine(dir.FullName, "plain text.txt");
            File.WriteAllText(path, "just some words\n");

            Assert.Equal("ASCII text", Describe(path));
        }

        [Fact]
        public void LookupsRunningAtTheSameTimeEachDescribeTheirOwnFile()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            var text = Path.Combine(dir, "text.txt");
            var empty = Path.Combine(dir, "empty.txt");
            File.WriteAllText(text, "just some words\n");
            File.WriteAllText(empty, "");

            // The query is lazy. Task.WhenAll enumerates it and starts all 20 lookups, alternating
            // the text file and the empty file, before any of them is awaited.
            var lookups = Enumerable.Range(0, 20)
                .Select(i => MagicFile.Api.GetFileInformation(i % 2 == 0 ? text : empty, new CancellationTokenSource()));
            var results = Task.WhenAll(lookups).Result;

            // Results keep their start order, so even indexes must hold the text file's answer and
            // odd ones the empty file's. Crossed outputs would swap them.
            for (var i = 0; i < results.Length; i++)
                Assert.Equal(i % 2 == 0 ? "ASCII text" : "empty", results[i]);
        }

        [Fact]
        public void GivesNullAndLogsThePathWhenFileExeFailsOrAnswersWithoutSeparator()
        {
            var saved = FileExe + ".saved";
            File.Move(FileExe, saved);
            try
            {
                var mark = TestLog.Mark();
                // Without file.exe, the API returns null instead of throwing and logs the path it
                // was asked about. That path need not exist.
                Assert.Null(Describe("/tmp/missing-exe"));
                Assert.Contains("path: /tmp/missing-exe", TestLog.Since(mark));

                // The script prints a line without the separator the answer is split on. The test
                // expects that output to be logged as the error text. chmod makes the script
                // runnable.
                File.WriteAllText(FileExe, "#!/bin/sh\necho no separator here\n");
                System.Diagnostics.Process.Start("chmod", "+x \"" + FileExe + "\"").WaitForExit();
                mark = TestLog.Mark();
                Assert.Null(Describe("/tmp/odd-answer"));
                Assert.Contains("path: /tmp/odd-answer error: no separator here", TestLog.Since(mark));
            }
            finally
            {
                // The fake is deleted first, because File.Move throws when the target already
                // exists.
                File.Delete(FileExe);
                File.Move(saved, FileExe);
            }
        }
    }
}
