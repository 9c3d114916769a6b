/*
 * Applies an update that was downloaded already unpacked. It is possible only when the download
 * folder holds exactly one file matching the launching executable. After the base class has moved
 * the program folder to the backup folder, the download folder is renamed to the program folder
 * and an empty download folder is recreated. Revert treats that empty folder as a marker to move
 * the program folder back.
 */
using System;
using System.IO;
using System.Linq;

namespace NordaZa.UpdateRoutines {
    public class ExtractedApplyUpdate : ApplyUpdateBase {
        private enum UpdateState {
            Undefined = 0,
            MovedUpdateRoutinesToTemp,
            RenamedUpdateFolderToProgramFolder,
            MovedUpdateRoutinesToProgramFolder,
            CreatedNewDownloadFolder
        }

        private UpdateState _updateState;

        protected override bool CanApplyUpdateInternal() {
            var di = new DirectoryInfo(Configuration.DownloadFolder);
            // LaunchingExecutable is used as a search pattern over the top directory only, so a
            // wildcard matching several files makes the check fail.
            return di.GetFiles(Configuration.LaunchingExecutable).Count() == 1;
        }

        protected override void ApplyUpdateInternal() {
            try {
                RenameDirectoryWithOpenedAssemblies(Configuration.DownloadFolder,
                    Configuration.ProgramFolder);

                // The recreated empty folder is the state RevertUpdateInternal checks for.
                Directory.CreateDirectory(Configuration.DownloadFolder);
            }
            catch (Exception) {
                throw;
            }
        }

        private void ExecuteAfterUpdate() {
            try {
                System.Diagnostics.Process.Start(Configuration.ExecutablePath);
            }
            catch (Exception) {
                //ignored
            }
        }

        protected override void RevertUpdateInternal() {
            // An existing but empty download folder means the download was already moved into
            // ProgramFolder and the folder recreated, so the empty folder is removed and
            // ProgramFolder is renamed back to it.
            if (Directory.Exists(Configuration.DownloadFolder) &&
                Directory.GetFiles(Configuration.DownloadFolder).Count() == 0) {
                Directory.Delete(Configuration.DownloadFolder);
                RenameDirectoryWithOpenedAssemblies(Configuration.ProgramFolder,
                    Configuration.DownloadFolder, Configuration.ProgramFolder);
            }
        }
    }
}
