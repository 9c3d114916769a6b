/*
 * Applies an update by swapping the program folder for new content. CanApplyUpdate refuses while
 * any process runs from the configured executable path, and otherwise asks the subclass.
 * ApplyUpdate drops any old backup, moves the program folder to the backup folder and runs the
 * subclass step; on failure it reverts and rethrows. RevertUpdate lets the subclass undo its step
 * first, then moves the backup back if the program folder is gone. Configuration is static, so it
 * is shared by all instances and must be set (through Init or its setter) before any call. Every
 * folder move goes through RenameDirectoryWithOpenedAssemblies, which parks this process's loaded
 * assembly files in a temp folder during the move.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NordaZa.UpdateRoutines.Helper;
using NordaZa.UpdateRoutines.Plugin.Base.ApplyUpdate;
using NordaZa.UpdateRoutines.Plugin.Base.Configuration;

namespace NordaZa.UpdateRoutines {
    public abstract class ApplyUpdateBase : IApplyUpdate {
        protected abstract bool CanApplyUpdateInternal();
        protected abstract void ApplyUpdateInternal();
        protected abstract void RevertUpdateInternal();

        public bool CanApplyUpdate() {
            // ProcessHelper compares paths as exact strings, so ExecutablePath must match the form
            // Windows reports for the running process.
            if (ProcessHelper.ExistsProcessByFilePath(Configuration.ExecutablePath)) {
                return false;
            }

            return CanApplyUpdateInternal();
        }

        public void ApplyUpdate() {
            // The old backup is removed first so the rename into BackupFolder can succeed; only
            // one backup is ever kept.
            DirectoryInfo backupDirectory = new DirectoryInfo(Configuration.BackupFolder);
            if (backupDirectory.Exists)
                backupDirectory.Delete(true);
            // When no program folder exists yet, nothing is backed up and only the subclass step
            // runs.
            if (Directory.Exists(Configuration.ProgramFolder))
                RenameDirectoryWithOpenedAssemblies(Configuration.ProgramFolder,
                    Configuration.BackupFolder);
            try {
                ApplyUpdateInternal();
            }
            catch (Exception) {
                // The failure is rethrown after the revert, so callers can tell it from success.
                RevertUpdate();
                throw;
            }
        }

        public static UpdateConfiguration Configuration { get; set; }

        public void Init(UpdateConfiguration config) {
            Configuration = config;
        }

        public void RevertUpdate() {
            RevertUpdateInternal();
            // The backup is restored only if the subclass revert left ProgramFolder absent.
            // ProgramFolder is passed as originalName because loaded assemblies still report their
            // load directory, not BackupFolder.
            if (!Directory.Exists(Configuration.ProgramFolder))
                RenameDirectoryWithOpenedAssemblies(Configuration.BackupFolder,
                    Configuration.ProgramFolder, Configuration.ProgramFolder);
        }

        protected string GetTempDirectory() {
            string tempPath;
            do {
                // A random name is retried until no directory of that name exists.
                tempPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            } while (Directory.Exists(tempPath));

            return tempPath;
        }

        protected string CreateTempDirectory() {
            string tempPath = GetTempDirectory();
            Directory.CreateDirectory(tempPath);
            return tempPath;
        }

        /// <summary>
        /// Only top-level files are moved, and names already present in destination are skipped
        /// rather than overwritten.
        /// </summary>
        private void MoveAllFilesToDirectory(string source, string destination) {
            foreach (string file in Directory.GetFiles(source)) {
                string oldPath = Path.Combine(source, file);
                string newPath = Path.Combine(destination, Path.GetFileName(file));
                if (!File.Exists(newPath))
                    File.Move(oldPath, newPath);
            }
        }

        /// <summary>
        /// Subdirectories are copied recursively before the files; CopyTo does not overwrite, so an
        /// existing target file throws.
        /// </summary>
        public static void DeepCopy(DirectoryInfo source, DirectoryInfo target) {
            foreach (DirectoryInfo directory in source.GetDirectories())
                DeepCopy(directory, target.CreateSubdirectory(directory.Name));
            foreach (FileInfo file in source.GetFiles())
                file.CopyTo(Path.Combine(target.FullName, file.Name));
        }

        /// <summary>
        /// originalName is the directory the loaded assemblies were loaded from. It defaults to
        /// oldName and differs once that folder has been renamed, e.g. BackupFolder whose
        /// assemblies still report ProgramFolder.
        /// </summary>
        protected void RenameDirectoryWithOpenedAssemblies(string oldName, string newName, string originalName = null) {
            originalName = originalName ?? oldName;
            List<string> movedFiles = new List<string>();

            var tempPath = string.Empty;
            try {
                tempPath = CreateTempDirectory();
                // Returns the temp paths of the moved files; if moving fails, those files are put
                // back before the rethrow.
                movedFiles = MoveLoadedAssembliesOfASpecificPath(oldName, tempPath, originalName);
            }
            catch (Exception) {
                MoveAllFilesToDirectory(tempPath, oldName);
                Directory.Delete(tempPath, true);
                throw;
            }

            // First try the rename
            try {
                // Directory.Move fails across volumes, when newName exists, or on locked files,
                // which leads to the copy fallback.
                Directory.Move(oldName, newName);
            }
            catch (Exception) {
                // If directory rename wasn't possible, copy all files to the new directory
                try {
                    // The fallback copy goes into newName, created here if it is missing; it fails
                    // if a file already exists there.
                    DeepCopy(new DirectoryInfo(oldName), Directory.CreateDirectory(newName));
                }
                catch (Exception) {
                    Directory.Delete(newName);
                    throw;
                }

                // After a copy, oldName still exists without the parked assemblies, so copies are
                // put back there; the temp originals still go to newName below.
                try {
                    foreach (string movedFile in movedFiles) {
                        File.Copy(movedFile, Path.Combine(oldName, Path.GetFileName(movedFile)));
                    }
                }
                catch (Exception) {
                    // Restoring the files used by this application into the old directory is not essential,
                    // the new directory already holds the copied setup, so this exception is ignored
                }
            }

            try {
                // In both paths the parked files end in newName, e.g. a loaded Foo.dll goes
                // oldName, then temp, then newName.
                foreach (string movedFile in movedFiles) {
                    File.Move(movedFile, Path.Combine(newName, Path.GetFileName(movedFile)));
                }
            }
            catch (Exception) {
                foreach (string movedFile in movedFiles) {
                    // The forward loop moved files in list order, so the first file missing from
                    // newName marks where it stopped.
                    if (!File.Exists(Path.Combine(newName, Path.GetFileName(movedFile))))
                        break;
                    File.Move(Path.Combine(newName, Path.GetFileName(movedFile)),
                        Path.Combine(oldName, Path.GetFileName(movedFile)));
                }

                Directory.Delete(tempPath, true);
                throw;
            }

            Directory.Delete(tempPath, true);
        }

        /// <summary>
        /// Only assemblies whose Location directory equals originalName exactly are moved, and each
        /// is taken from oldPath by file name; assemblies whose Location throws are skipped.
        /// </summary>
        private List<string> MoveLoadedAssembliesOfASpecificPath(string oldPath, string newPath, string originalName) {
            List<string> movedFiles = new List<string>();
            try {
                foreach (var loadedAssembly in AppDomain.CurrentDomain.GetAssemblies()) {
                    string assemblyOriginalPath = string.Empty;
                    try {
                        assemblyOriginalPath = loadedAssembly.Location;
                    }
                    catch (Exception) {
                        continue;
                    }

                    string dirName = Path.GetDirectoryName(assemblyOriginalPath);
                    string fileName = Path.GetFileName(assemblyOriginalPath);
                    if (dirName == originalName) {
                        string newFilePath = Path.Combine(newPath, fileName);
                        File.Move(Path.Combine(oldPath, fileName), newFilePath);
                        movedFiles.Add(newFilePath);
                    }
                }
            }
            catch (Exception) {
                // Files moved so far go back to oldPath before the exception propagates.
                foreach (string movedFile in movedFiles) {
                    File.Move(movedFile, Path.Combine(oldPath, Path.GetFileName(movedFile)));
                }

                throw;
            }

            return movedFiles;
        }
    }
}
