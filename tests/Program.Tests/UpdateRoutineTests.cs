/*
 * Tests the apply-update routines on real folders. ExtractedApplyUpdate swaps the download folder
 * into the program folder, keeping a backup, and can revert. SetupApplyUpdate starts a setup
 * program from a temp copy of the download folder. Each test gets program and download folders
 * under a random root, with app.exe holding "old" and "new" respectively. Routines need Init
 * before any other call. The tests rely on Unix tools such as chmod, /bin/sleep and sh scripts.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using NordaZa.UpdateRoutines;
using NordaZa.UpdateRoutines.Plugin.Base.ApplyUpdate;
using NordaZa.UpdateRoutines.Plugin.Base.Configuration;
using Xunit;

namespace Program.Tests
{
    public class UpdateRoutineTests
    {
        private readonly UpdateConfiguration _config;

        public UpdateRoutineTests()
        {
            // xUnit builds a new instance for each test, so every test gets a fresh random root.
            _config = Folders(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
        }

        /// <summary>
        /// The backup folder is not created here, so the routines create and remove it.
        /// downloadRoot lets the download folder live on a different path from the rest.
        /// </summary>
        private static UpdateConfiguration Folders(string root, string downloadRoot = null)
        {
            var config = new UpdateConfiguration
            {
                ProgramFolder = Path.Combine(root, "program"),
                DownloadFolder = Path.Combine(downloadRoot ?? root, "download"),
                BackupFolder = Path.Combine(root, "backup"),
                LaunchingExecutable = "app.exe",
            };
            config.ExecutablePath = Path.Combine(config.ProgramFolder, "app.exe");
            Directory.CreateDirectory(config.ProgramFolder);
            Directory.CreateDirectory(config.DownloadFolder);
            File.WriteAllText(config.ExecutablePath, "old");
            File.WriteAllText(Path.Combine(config.DownloadFolder, "app.exe"), "new");
            return config;
        }

        private static IApplyUpdate Routine(IApplyUpdate routine, UpdateConfiguration config)
        {
            // Init must come before CanApplyUpdate, ApplyUpdate or RevertUpdate. Every call site
            // uses a fresh routine.
            routine.Init(config);
            return routine;
        }

        [Fact]
        public void ExtractedUpdateReplacesTheProgramFolderAndKeepsABackup()
        {
            // Applying moves the new files into the program folder and the old ones into the
            // backup folder, leaving the download folder empty.
            var routine = Routine(new ExtractedApplyUpdate(), _config);
            Assert.True(routine.CanApplyUpdate());
            routine.ApplyUpdate();

            Assert.Equal("new", File.ReadAllText(_config.ExecutablePath));
            Assert.Equal("old", File.ReadAllText(Path.Combine(_config.BackupFolder, "app.exe")));
            Assert.Empty(Directory.GetFileSystemEntries(_config.DownloadFolder));

            // Reverting undoes both moves: the old files return, the new ones go back to the
            // download folder, and the backup folder is removed.
            routine.RevertUpdate();
            Assert.Equal("old", File.ReadAllText(_config.ExecutablePath));
            Assert.Equal("new", File.ReadAllText(Path.Combine(_config.DownloadFolder, "app.exe")));
            Assert.False(Directory.Exists(_config.BackupFolder));
        }

        [Fact]
        public void ExtractedUpdateIsRefusedWhileTheProgramRunsOrWithoutItsExecutable()
        {
            // The executable is replaced by a copy of sleep and run for 30 seconds, so a process
            // started from that path is alive when CanApplyUpdate is asked.
            File.Copy("/bin/sleep", _config.ExecutablePath, true);
            Process.Start("chmod", "+x " + _config.ExecutablePath).WaitForExit();
            var running = Process.Start(new ProcessStartInfo(_config.ExecutablePath, "30") { UseShellExecute = false });
            try
            {
                // The 200 ms pause gives the process time to start before the check.
                Thread.Sleep(200);
                Assert.False(Routine(new ExtractedApplyUpdate(), _config).CanApplyUpdate());
            }
            finally
            {
                running.Kill();
                running.WaitForExit();
            }

            // Without app.exe in the download folder, the update is also refused.
            File.Delete(Path.Combine(_config.DownloadFolder, "app.exe"));
            Assert.False(Routine(new ExtractedApplyUpdate(), _config).CanApplyUpdate());
        }

        [Fact]
        public void FailedApplyIsRevertedToTheOldProgram()
        {
            // With the download folder gone, ApplyUpdate still throws, but only after undoing its
            // work: the old program is intact and no backup remains.
            Directory.Delete(_config.DownloadFolder, true);
            Assert.Throws<DirectoryNotFoundException>(() => Routine(new ExtractedApplyUpdate(), _config).ApplyUpdate());

            Assert.Equal("old", File.ReadAllText(_config.ExecutablePath));
            Assert.False(Directory.Exists(_config.BackupFolder));
        }

        [Fact]
        public void SetupUpdateStartsSetupFromItsTempCopy()
        {
            var mark = Path.Combine(_config.BackupFolder + ".mark");
            var setup = Path.Combine(_config.DownloadFolder, "setup.exe");
            // The fake setup writes the folder it runs from into the mark file.
            File.WriteAllText(setup, "#!/bin/sh\ndirname \"$0\" > '" + mark + "'\n");
            Process.Start("chmod", "+x " + setup).WaitForExit();

            // ApplyUpdate starts the setup without waiting for it, so the test polls for the mark
            // for up to 10 seconds (100 × 100 ms).
            Routine(new SetupApplyUpdate(), _config).ApplyUpdate();

            for (var i = 0; i < 100 && !File.Exists(mark); i++)
                Thread.Sleep(100);
            var startedFrom = File.ReadAllText(mark).Trim();
            // Setup runs from a copy of the download folder under temp, with app.exe beside it,
            // and the original download folder is deleted.
            Assert.StartsWith(Path.GetTempPath().TrimEnd('/'), startedFrom);
            Assert.True(File.Exists(Path.Combine(startedFrom, "app.exe")));
            Assert.False(Directory.Exists(_config.DownloadFolder));
        }

        [Fact]
        public void UpdateIsCopiedWhenTheFolderCannotBeMoved()
        {
            // A folder can't be moved to another file system; /dev/shm is one where it exists.
            if (!Directory.Exists("/dev/shm"))
                return;
            // Program and backup folders go under /dev/shm, while the download folder stays under
            // the temp root, so moving between them must fall back to copying.
            var config = Folders(Path.Combine("/dev/shm", Path.GetRandomFileName()), _config.ProgramFolder + ".elsewhere");
            try
            {
                Routine(new ExtractedApplyUpdate(), config).ApplyUpdate();

                Assert.Equal("new", File.ReadAllText(config.ExecutablePath));
                Assert.Equal("old", File.ReadAllText(Path.Combine(config.BackupFolder, "app.exe")));
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(config.ProgramFolder), true);
            }
        }
    }
}
