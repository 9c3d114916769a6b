/*
 * Downloads an update file announced by the API into a per-application Download folder under
 * common application data, then extracts it if it is a zip and shows an update notice. Prepare
 * reads url, version and app name, and deletes an earlier file of the same name. It clears _uri
 * for anything but an absolute http or https url, and Validate then rejects the event.
 * ExecuteInternal restores the download item from a saved state file or creates a new one, and
 * saves the state. It starts the download and handles every outcome in the Stopped event. Only the
 * Finished outcome removes the state file and runs extraction and its check.
 */
using System;
using System.IO;
using System.IO.Compression;
using GarmeTo.Models;
using MinoDor.Helper;
using DraneRia.Core;
using DraneRia.Data;
using Newtonsoft.Json.Linq;

namespace MinoDor.Model.GarmeTo
{
    /// <summary>
    /// Default Event hanlder for update urls provided by API
    /// </summary>
    /// <seealso cref="GarmeTo.Models.GarmeToEventHandler" />
    public class DefaultDownloadUpdateHandler : GarmeToEventHandler
    {
        /// <summary>
        /// Created in ExecuteInternal, either from the saved state file or as a new item.
        /// </summary>
        private IDownloadItem _downloadItem;
        private Uri _uri;
        private string _stateFileName;
        private string _appName;
        private string _downloadDirectory;
        private string _version;

        public override void Prepare()
        {
            JObject jsonO = Data.Data;
            string url = (string)jsonO["url"];
            _version = (string)jsonO["version"];
            _appName = Data.AppName;
            // The folder is built from CommonApplicationData, a fixed subfolder, the app name and
            // "Download".
            _downloadDirectory = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Obrotia",
                _appName, "Download");

            // Only absolute http or https urls are kept. An ftp url or a relative path such as
            // files/app.zip leaves _uri null, so Validate returns false.
            if (Uri.TryCreate(url, UriKind.Absolute, out _uri) && 
                (_uri.Scheme == Uri.UriSchemeHttp || _uri.Scheme == Uri.UriSchemeHttps))
            {
                try
                {
                    _stateFileName = Path.GetFileName(_uri.LocalPath);
                    // A url whose path ends in "/" gives an empty name, and then no earlier file
                    // is looked for.
                    if(!string.IsNullOrWhiteSpace(_stateFileName))
                    {
                        string downloadFilePath = Path.Combine(_downloadDirectory, _stateFileName);
                        if(File.Exists(downloadFilePath))
                        {
                            Logger?.Info("To be downloaded file \"" + _stateFileName + "\" already exists. Deleting file now");
                            // Removes a file left over from an earlier run before a new download
                            // begins.
                            File.Delete(downloadFilePath);
                        }
                    }
                }
                catch (ArgumentException)
                {
                    _uri = null;
                    _stateFileName = null;
                }
            }
            else
            {
                _uri = null;
            }
        }

        public override bool Validate()
        {
            // Relies on Prepare having run. It is true only with a usable url, a non-blank app
            // name and a non-blank download folder.
            return _uri != null && !string.IsNullOrWhiteSpace(_appName) && !string.IsNullOrWhiteSpace(_downloadDirectory);
        }

        public override void ExecuteInternal()
        {
            // The state file sits beside the download; for example, app.zip gives
            // Download\app.zip.xml.
            var downloadStateFile = Path.Combine(_downloadDirectory, _stateFileName + ".xml");

            // If an earlier run left a state file, the item is rebuilt from it. Otherwise a new
            // item targets the download folder with the name "setup" plus the url's extension, so
            // app.zip becomes setup.zip.
            _downloadItem = File.Exists(downloadStateFile) ? 
                DownloadStateSerializer.Deserialize(downloadStateFile) :
                new DownloadItem(new DownloadItemData(_uri, _downloadDirectory, "setup" + Path.GetExtension(_uri.LocalPath), true));

            // Written at once so that a later run finds it. Only the Finished case deletes it, so
            // stopped or failed downloads leave it in place.
            DownloadStateSerializer.Serialize(_downloadItem, downloadStateFile);

            _downloadItem.Stopped += (sender, args) =>
            {
                // Every known stop state is logged. A state not listed here throws
                // ArgumentOutOfRangeException inside the event handler.
                switch(sender.State.State)
                {
                    case DownloadState.Stopped_Error:
                        Logger?.Error("Error while downloading an update. File: " + sender.DownloadData?.DownloadLocation);
                        break;
                    case DownloadState.Stopped_FileNotFound:
                        Logger?.Error("Could not find the update to be downloaded. File: " + sender.DownloadData?.DownloadLocation);
                        break;
                    case DownloadState.Stopped_Manual:
                        Logger?.Info("Update download has been stopped. File: " + sender.DownloadData?.DownloadLocation);
                        break;
                    case DownloadState.Finished:
                        // The state file is removed first so the next update event builds a fresh
                        // item. The notice is shown only when UnzipFile succeeds, and a non-zip
                        // file always counts as success. The info line is logged in every case.
                        File.Delete(downloadStateFile);
                        if (UnzipFile(sender.DownloadData))
                            UpdateMessageHelper.ShowUpdateAvailable(_appName, null, Logger);
                        Logger?.Info("Successfully downloaded file for " + _appName + " " + _version + ". File: " + sender.DownloadData?.DownloadLocation);
                        break;
                    case DownloadState.Stopped_FileNotReachable:
                        Logger?.Error("Download URL is not reachable. File: " + sender.DownloadData?.DownloadLocation);
                        break;
                    case DownloadState.Stopped_WrongChecksum:
                        Logger?.Error("Checksum of downloaded file is not correct. File: " + sender.DownloadData?.DownloadLocation);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            };
            // Starts the transfer without waiting. ExecuteInternal returns at once, and results
            // arrive only through Stopped.
            _downloadItem.DownloadAsync();
        }

        /// <summary>
        /// Unzips the file.
        /// </summary>
        /// <param name="itemData">The item data.</param>
        private bool UnzipFile(DownloadItemData itemData)
        {
            // The test is case-sensitive, so setup.ZIP is not extracted. A download that is not a
            // zip needs no extraction and counts as a success.
            if (!itemData.FileName.EndsWith(".zip"))
            {
                return true;
            }

            // Clears everything but the archive first. ExtractToFile does not overwrite, so a file
            // left from an earlier extraction would otherwise raise an IOException.
            CleanDownloadDirectory(itemData);
            bool success = true;
            try
            {
                using (ZipArchive archive = ZipFile.Open(itemData.FileDestination, ZipArchiveMode.Read))
                {
                    try
                    {
                        foreach (ZipArchiveEntry entry in archive.Entries)
                        {
                            string name = entry.FullName;
                            // A name ending in "/" is a directory entry: the slash is dropped and
                            // the folder is created. A file entry gets its parent folder created
                            // first, so extraction works even when the archive lists no separate
                            // folder entry.
                            if (name.EndsWith("/"))
                            {
                                name = name.Substring(0, name.Length - 1);
                                Directory.CreateDirectory(GetEntryPath(itemData.FileDirectory, name));
                            }
                            else
                            {
                                Directory.CreateDirectory(Path.GetDirectoryName(GetEntryPath(itemData.FileDirectory, name)));
                                entry.ExtractToFile(GetEntryPath(itemData.FileDirectory, name));
                            }
                        }
                    }
                    catch (IOException ex)
                    {
                        Logger?.Error("Error while extracting update file. Message: " + ex.Message);
                        success = false;
                    }
                }

                // Reopens the archive and confirms that every entry now exists on disk. On a
                // mismatch, the extracted content is removed and only the archive remains.
                if (!ValidateUnpackedZip(itemData))
                {
                    Logger?.Error("Invalid extraction of download: " + itemData.FileName);
                    CleanDownloadDirectory(itemData);
                    success = false;
                }

                // The archive is deleted only when both extraction and the check succeeded. After
                // any failure it stays in the folder.
                if (success)
                {
                    File.Delete(itemData.FileDestination);
                }
            }
            catch (InvalidDataException ex)
            {
                if(Logger != null)
                {
                    Logger.Error("Could not unzip " + itemData.FileDestination);
                    Logger.Error(ex);
                }
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Validates the content of the zip file
        /// </summary>
        /// <param name="itemData">The item data.</param>
        private bool ValidateUnpackedZip(DownloadItemData itemData)
        {
            // Stops at the first missing entry. For example, the entries bin/ and bin/a.dll
            // require a folder bin and a file bin\a.dll under the download folder.
            bool success = true;
            using (ZipArchive archive = ZipFile.Open(itemData.FileDestination, ZipArchiveMode.Read))
            {
                try
                {
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        string name = entry.FullName;
                        if (name.EndsWith("/"))
                        {
                            name = name.Substring(0, name.Length - 1);
                            if (Directory.Exists(GetEntryPath(itemData.FileDirectory, name)))
                            {
                                continue;
                            }
                            success = false;
                            break;
                        }
                        else
                        {
                            if (File.Exists(GetEntryPath(itemData.FileDirectory, name)))
                            {
                                continue;
                            }
                            success = false;
                            break;
                        }
                    }
                }
                catch (IOException ex)
                {
                    Logger?.Error("Error while validating unzipped download. Message: " + ex.Message);
                    success = false;
                }
            }
            return success;
        }

        /// <summary>
        /// Gets the full path of a zip entry inside the given directory.
        /// </summary>
        /// <param name="directory">The target directory.</param>
        /// <param name="name">The entry name.</param>
        private static string GetEntryPath(string directory, string name)
        {
            // The separator is appended so the prefix test matches whole folders; without it,
            // C:\dl would also accept C:\dl2\x. An entry such as ../x.exe resolves outside the
            // base folder and throws IOException. The comparison ignores case.
            string baseDir = Path.GetFullPath(directory);
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseDir += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(Path.Combine(baseDir, name));
            if (!fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException("Zip entry is outside of the target directory: " + name);
            }
            return fullPath;
        }

        /// <summary>
        /// Cleans the download directory. Deletes all already existing files.
        /// </summary>
        /// <param name="itemData">The item data.</param>
        private static void CleanDownloadDirectory(DownloadItemData itemData)
        {
            // A blank or missing folder has nothing to clean.
            if (string.IsNullOrWhiteSpace(itemData?.FileDirectory) || !Directory.Exists(itemData.FileDirectory))
            {
                return;
            }

            DirectoryInfo dirToCleanInfo = new DirectoryInfo(itemData.FileDirectory);
            foreach (var file in dirToCleanInfo.GetFiles())
            {
                // Keeps the archive itself by comparing full names with ordinal, case-sensitive
                // Equals. Subfolders are then deleted recursively with all their content.
                if (!file.FullName.Equals(itemData.FileDestination))
                {
                    file.Delete();
                }
            }

            foreach (var directory in dirToCleanInfo.GetDirectories())
            {
                directory.Delete(true);
            }
        }
    }
}
