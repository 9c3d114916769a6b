/*
 * Tests GarmeToClient with its default handlers. The client reads an API response listing events
 * and dispatches each to the handler registered under its name: DownloadUpdate, InfoFileUpdate,
 * LangDownload, or the unknown-event path. The tests also cover the global exception handler and
 * the system-information zip. Each test instance gets a random app name, temp folder and log file.
 * Downloads in the background are awaited by polling the log with TestLog.WaitFor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AbLog;
using AlbeLix.Helper;
using AlbeLix.Models;
using GarmeTo;
using MinoDor.Helper;
using MinoDor.Model;
using MinoDor.Model.GarmeTo;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Program.Tests
{
    public class MinoDorTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own app name and thus
        /// its own download folder.
        /// </summary>
        private readonly string _appName = "MinoDorTest-" + Path.GetRandomFileName();
        private readonly string _temp = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        private readonly FileLogger _logger;
        private readonly GarmeToClient _client;

        public MinoDorTests()
        {
            _logger = new FileLogger(Path.Combine(_temp, "app.log"));
            _client = new GarmeToClient(_appName, _logger);
            DefaultHandlers.RegisterApiEventHandlers(_client);
        }

        /// <summary>
        /// This is the folder the handlers are expected to download into, derived from the app
        /// name.
        /// </summary>
        private string DownloadFolder => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Obrotia", _appName, "Download");

        /// <summary>
        /// Reads the whole log file from offset 0, or returns an empty string before the logger has
        /// created it.
        /// </summary>
        private string LogText => File.Exists(_logger.Path) ? TestLog.Since(0, _logger.Path) : "";

        /// <summary>Has the client read a response holding these events, as the API would send it.</summary>
        private void Respond(params object[] events)
        {
            // Each event is written to a temporary file shaped like {"events": [{"event": name,
            // "data": ...}]}. The client is then given that file's path.
            var path = Path.Combine(_temp, Path.GetRandomFileName() + ".json");
            File.WriteAllText(path, new JObject { ["events"] = JArray.FromObject(events) }.ToString());
            _client.ReadResponse(path);
        }

        private static object Event(string name, object data) => new { @event = name, data };

        private static byte[] Zip(params string[] entries)
        {
            // leaveOpen true keeps the stream usable after the archive is disposed. Disposal
            // writes the zip's central directory, so ToArray must come after the using block.
            var stream = new MemoryStream();
            using (var archive = new ZipArchive(stream, ZipArchiveMode.Create, true))
                foreach (var entry in entries)
                    using (var writer = new StreamWriter(archive.CreateEntry(entry).Open()))
                        writer.Write("content of " + entry);
            return stream.ToArray();
        }

        [Fact]
        public void DownloadUpdateUnpacksTheZipAndRemovesItAndItsStateFile()
        {
            // Serves one zip holding a file, a folder entry "lib/" that is expected to unpack as a
            // folder, and a nested file.
            using (var server = new LoopbackServer(new Dictionary<string, byte[]> { ["/update.zip"] = Zip("app.exe", "lib/", "bin/tool.dll") }))
            {
                // The handler works in the background, so the test polls the log for its success
                // line. The server must stay up until then.
                Respond(Event("DownloadUpdate", new { url = server.Url + "update.zip", version = "2.0" }));

                Assert.True(TestLog.WaitFor(() => LogText.Contains("Successfully downloaded")), LogText);
            }
            // After unpacking, the archive should be gone. It is saved as setup.zip whatever its
            // URL name, and its state file update.zip.xml should be gone too.
            Assert.Equal("content of app.exe", File.ReadAllText(Path.Combine(DownloadFolder, "app.exe")));
            Assert.True(Directory.Exists(Path.Combine(DownloadFolder, "lib")));
            Assert.Equal("content of bin/tool.dll", File.ReadAllText(Path.Combine(DownloadFolder, "bin", "tool.dll")));
            Assert.False(File.Exists(Path.Combine(DownloadFolder, "setup.zip")));
            Assert.False(File.Exists(Path.Combine(DownloadFolder, "update.zip.xml")));
        }

        [Fact]
        public void DownloadUpdateRefusesAZipEntryOutsideItsFolder()
        {
            // "../escaped.txt" would land beside the download folder, so the handler must refuse
            // the whole archive.
            using (var server = new LoopbackServer(new Dictionary<string, byte[]> { ["/update.zip"] = Zip("app.exe", "../escaped.txt") }))
            {
                Respond(Event("DownloadUpdate", new { url = server.Url + "update.zip" }));

                Assert.True(TestLog.WaitFor(() => LogText.Contains("Invalid extraction of download: setup.zip")), LogText);
            }
            // Neither the escaping entry nor the valid app.exe may be written. The whole archive
            // is checked before anything is extracted.
            Assert.False(File.Exists(Path.Combine(DownloadFolder, "..", "escaped.txt")));
            Assert.False(File.Exists(Path.Combine(DownloadFolder, "app.exe")));
        }

        [Fact]
        public void RejectedUnknownAndUnreachableEventsAreLogged()
        {
            // Both events arrive in one response. The lines are checked without waiting, so they
            // must be logged before ReadResponse returns. The unknown event's data is logged as
            // compact JSON.
            Respond(Event("DownloadUpdate", new { url = "ftp://127.0.0.1/update.zip" }), Event("NoSuchEvent", new { a = "b" }));
            Assert.Contains("API event rejected by DefaultDownloadUpdateHandler: DownloadUpdate for " + _appName, LogText);
            Assert.Contains("Unknown API Event Handler received: NoSuchEvent for " + _appName + ": {\"a\":\"b\"}", LogText);
            Assert.Contains("API response finished", LogText);

            // ReadResponse also accepts a URL. Nothing is expected to listen on port 1, so
            // fetching fails and is logged as missing connectivity.
            _client.ReadResponse("http://127.0.0.1:1/response.json");
            Assert.Contains("No internet connectivity available", LogText);
        }

        [Fact]
        public void InfoFileUpdateRaisesUpdatedInfoFileOnceDownloaded()
        {
            // The handler is looked up by event name and cast to its concrete type to reach
            // UpdatedInfoFile.
            var updated = new ManualResetEventSlim();
            ((DefaultInfoFileUpdateHandler)_client.Handlers["InfoFileUpdate"]).UpdatedInfoFile += (s, e) => updated.Set();
            using (var server = new LoopbackServer(new Dictionary<string, byte[]> { ["/info.xml"] = Encoding.UTF8.GetBytes("<info/>") }))
            {
                // The server answers this path with 404. The handler logs the failure and must not
                // raise UpdatedInfoFile.
                Respond(Event("InfoFileUpdate", new { url = server.Url + "missing.xml" }));
                Assert.True(TestLog.WaitFor(() => LogText.Contains("Could not download the info file")), LogText);
                Assert.False(updated.IsSet);

                Respond(Event("InfoFileUpdate", new { url = server.Url + "info.xml" }));
                // Waits up to 10 seconds for the event from the background download.
                Assert.True(updated.Wait(10000));
            }
            // The info file lands one level above the download folder.
            Assert.Equal("<info/>", File.ReadAllText(Path.Combine(DownloadFolder, "..", "info.xml")));
        }

        [Fact]
        public void LangDownloadRecordsThePathsOfTheFilesItLoaded()
        {
            // A random language name keeps the file apart from real or earlier language files.
            // Dots are removed so the name has no extra extension.
            var language = "Testish" + Path.GetRandomFileName().Replace(".", "");
            var file = Encoding.UTF8.GetBytes("{ \"Test\": { \"Test.Key\": \"downloaded text\" } }");
            using (var server = new LoopbackServer(new Dictionary<string, byte[]> { ["/" + language + ".json"] = file }))
            {
                // There is no wait: the checks after the using block expect the file to be loaded
                // before ReadResponse returns.
                Respond(Event("LangDownload", new { files = new[] { server.Url + language + ".json" } }));
            }

            var path = Path.Combine(ApplicationHelper.GetLanguageFolderPath(new AppInformation { AppName = _appName }), language + ".json");
            // The handler records full local paths inside the app's language folder.
            Assert.Equal(new[] { path }, ((DefaultLangDownloadHandler)_client.Handlers["LangDownload"]).NewFilesWereLoadedToTheFollowingPaths);
            Assert.True(File.Exists(path));
            File.Delete(path);
        }

        [Fact]
        public void ExceptionHandlerReportsTaskAndThreadExceptionsAndLogsFirstChanceOnes()
        {
            // Registers process-wide handlers that pass reports to
            // DradeRiaDefault.BugReporter.Show and log to _logger. The returned object is used
            // below to call the first-chance handler directly.
            var handler = DefaultHandlers.RegisterExceptionHandler(DradeRiaDefault.BugReporter.Show, _logger);
            var mark = TestLog.Mark();

            // OnThreadException raises Application.ThreadException synchronously, so the report is
            // in the log immediately afterwards.
            System.Windows.Forms.Application.OnThreadException(new ApplicationException("thread fault"));
            Assert.Contains("Bug report: ApplicationException (thread fault)", TestLog.Since(mark));

            // An unobserved task fault surfaces only when the task is finalised. Each attempt
            // therefore drops a new faulted task, forces a collection and waits for finalizers,
            // until the report appears.
            Assert.True(TestLog.WaitFor(() =>
            {
                LoseAFaultedTask();
                GC.Collect();
                GC.WaitForPendingFinalizers();
                return TestLog.Since(mark).Contains("Bug report: InvalidOperationException (lost task)");
            }));

            // Mono never raises AppDomain.FirstChanceException, so the handler is called as the runtime would.
            handler.CurrentDomainOnFirstChanceException(AppDomain.CurrentDomain,
                new System.Runtime.ExceptionServices.FirstChanceExceptionEventArgs(new FormatException("caught at once")));
            Assert.Contains("FormatException: caught at once", LogText);
        }

        private static void LoseAFaultedTask()
        {
            // The continuation ignores the fault, and Wait waits on the continuation, so the first
            // task's exception is never observed.
            Task.Run(() => throw new InvalidOperationException("lost task")).ContinueWith(t => { }).Wait();
        }

        [Fact]
        public void SystemInformationZipHoldsTheLogsAndAdditionalFiles()
        {
            var appInfo = new AppInformation { CompanyName = "MinoDorTest", AppName = _appName };
            // The log is written into the app's local app-data folder, where WriteSysInfoToFile is
            // expected to find it.
            var logger = new FileLogger(Path.Combine(ApplicationHelper.GetApplicationLocalAppDataPath(appInfo), "app.log"));
            logger.Info("logged before collecting");
            var additional = Path.Combine(_temp, "additional.txt");
            File.WriteAllText(additional, "more");
            var zip = Path.Combine(_temp, "SystemInformation.zip");

            // Both the additional file and app.log sit at the archive root under their file names.
            Assert.True(SystemInfoHelper.WriteSysInfoToFile(zip, appInfo, logger, new List<string> { additional }).Result);
            using (var archive = ZipFile.OpenRead(zip))
                Assert.Equal(new[] { "additional.txt", "app.log" }, archive.Entries.Select(e => e.FullName).OrderBy(n => n));
            // The logger must not be left unlocked after its log has been zipped.
            Assert.False(logger.IsUnlocked);

            // A single missing additional file makes the whole call return false.
            Assert.False(SystemInfoHelper.WriteSysInfoToFile(zip, appInfo, logger, new List<string> { additional + ".missing" }).Result);
        }
    }
}
