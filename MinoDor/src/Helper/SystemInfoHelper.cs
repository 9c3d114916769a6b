/*
 * Builds one diagnostic zip archive on a background task from three sources: an msinfo32 report
 * written to the temp folder, temp copies of the application's *.log files, and extra files
 * supplied by the caller. WriteSysInfoToFile collects the temp-file paths in a list and passes it
 * to ZipFiles, which packs these files and then deletes them, while the extra files are packed and
 * left in place. Failures in the report step and in zipping are logged and do not escape the task.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using AlbeLix.Helper;
using AlbeLix.Models;
using AbLog.Interfaces;

namespace MinoDor.Helper
{
    public class SystemInfoHelper
    {
        /// <summary>
        /// Returns what ZipFiles returns, or false when zipping throws. The logger may be null at
        /// every point where it is used. The work runs through Task.Factory.StartNew, so awaiting
        /// it does not block the caller while msinfo32 runs.
        /// </summary>
        public static async System.Threading.Tasks.Task<bool> WriteSysInfoToFile(string path, AppInformation appInfo, IAbLog logger, List<string> additionalFiles)
        {
            return await System.Threading.Tasks.Task<bool>.Factory.StartNew(() =>
                {
                    try
                    {
                        List<string> files = new List<string>();

                        //Try to generate MS-Info to file
                        try
                        {
                            // If msinfo32 is missing or fails, the error is logged and this step
                            // is skipped, so the archive can still be built from the logs alone.
                            var sysInfo = WriteMsInfo32ToFile();
                            files.Add(sysInfo);
                        }
                        catch (Exception ex)
                        {
                            if (logger != null)
                            {
                                logger.Error(ex);
                            }
                        }

                        //Do the log copy
                        var localAppDataPath = ApplicationHelper.GetApplicationLocalAppDataPath(appInfo);
                        // Log copying is skipped completely when the data folder path is empty or
                        // the folder does not exist.
                        if (!String.IsNullOrEmpty(localAppDataPath) && Directory.Exists(localAppDataPath))
                        {
                            try
                            {
                                // Unlock is requested first. The copy only goes ahead when the
                                // logger then reports IsUnlocked, or when there is no logger;
                                // otherwise no logs are collected.
                                if (logger != null)
                                {
                                    //Free the logfile
                                    logger.Unlock();
                                }

                                if (logger == null || logger.IsUnlocked)
                                {
                                    //Find all logfiles
                                    var logFiles = Directory.GetFiles(localAppDataPath, "*.log");
                                    if (logFiles.Length > 0)
                                    {
                                        foreach (var logFile in logFiles)
                                        {
                                            //copy to temp
                                            var fileName = Path.GetFileName(logFile);
                                            if (!String.IsNullOrWhiteSpace(fileName))
                                            {
                                                // A leftover copy from an earlier run is deleted
                                                // first, because File.Copy without the overwrite
                                                // flag throws when the target exists.
                                                var newFilePath = Path.Combine(Path.GetTempPath(), fileName);
                                                if (File.Exists(newFilePath))
                                                {
                                                    File.Delete(newFilePath);
                                                }

                                                File.Copy(logFile, newFilePath);
                                                // Only the temp copy is listed, so ZipFiles deletes
                                                // the copy and not the original log.
                                                files.Add(newFilePath);
                                            }
                                        }
                                    }
                                }
                            }
                            finally
                            {
                                // This runs even when a copy throws, and relocks the logger if it
                                // still reports being unlocked.
                                if (logger != null && logger.IsUnlocked)
                                {
                                    //Lock
                                    logger.Lock();
                                }
                            }
                        }

                        try
                        {
                            return ZipFiles(path, files, additionalFiles);
                        }
                        catch (Exception ex)
                        {
                            if (logger != null)
                            {
                                logger.Error(ex);
                            }

                            return false;
                        }
                    }
                    catch (System.Threading.Tasks.TaskCanceledException)
                    {
                        // A cancelled task returns false. Other exceptions from the log copy step
                        // are not caught here and fault the task.
                        return false;
                    }
                });
        }

        /// <summary>
        /// Deletes any existing file at the destination and adds each collected file under its bare
        /// name, deleting each one after it is added. Extra files are added afterwards and kept.
        /// When filesToZip is null or empty, nothing is written and the extra files are ignored.
        /// The result then only reports whether a file is already present at the destination.
        /// </summary>
        private static bool ZipFiles(string destinationPath, List<string> filesToZip, List<string> additionalFiles)
        {
            if (filesToZip != null && filesToZip.Count > 0)
            {
                if (File.Exists(destinationPath))
                {
                    File.Delete(destinationPath);
                }
                using (ZipArchive archive = ZipFile.Open(destinationPath, ZipArchiveMode.Create))
                {
                    foreach (var fileToZip in filesToZip)
                    {
                        archive.CreateEntryFromFile(fileToZip, Path.GetFileName(fileToZip));
                        File.Delete(fileToZip);
                    }

                    foreach (var additionalFile in additionalFiles)
                    {
                        archive.CreateEntryFromFile(additionalFile, Path.GetFileName(additionalFile));
                    }
                }
            }

            return File.Exists(destinationPath);
        }

        /// <summary>
        /// Runs msinfo32 from the system folder with /nfo, writing SystemInformation.nfo into the
        /// temp folder, and returns that path when the exit code is 0. Otherwise it throws:
        /// FileNotFoundException if the program is absent, or ApplicationException with the stderr
        /// text or a generic message.
        /// </summary>
        private static string WriteMsInfo32ToFile()
        {
            var msInfoPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "msinfo32.exe");
            if (string.IsNullOrEmpty(msInfoPath) || !File.Exists(msInfoPath))
            {
                throw new FileNotFoundException($"MSInfo32.exe was not found at {msInfoPath}");
            }

            var resultPath = Path.Combine(Path.GetTempPath(), "SystemInformation.nfo");

            if (File.Exists(resultPath))
            {
                File.Delete(resultPath);
            }

            // UseShellExecute must be false for RedirectStandardError to be allowed.
            using (var p = Process.Start(new ProcessStartInfo(msInfoPath, $"/nfo \"{resultPath}\"")
            {
                WindowStyle = ProcessWindowStyle.Hidden,
                CreateNoWindow = true,
                RedirectStandardError = true,
                UseShellExecute = false
            }))
            {
                // The exit code starts at -1, so if Process.Start returns null, the run counts as
                // failed and reaches the throws below.
                int exitCode = -1;
                string stdErrors = null;
                if (p != null)
                {
                    // Stderr is read to the end before WaitForExit, so the child process cannot
                    // block on a full error pipe while this thread waits for it.
                    stdErrors = p.StandardError.ReadToEnd();
                    p.WaitForExit();
                    exitCode = p.ExitCode;
                    p.Close();
                }
                if (exitCode == 0)
                {
                    return resultPath;
                }
                if (!string.IsNullOrWhiteSpace(stdErrors))
                {
                    throw new ApplicationException(stdErrors);
                }

                throw new ApplicationException("MsInfo32 ExitCode != 0");
            }
        }

    }
}
