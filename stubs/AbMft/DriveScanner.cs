// Stand-in for the NTFS master-file-table scanner: it walks the file systems of the fixed drives
// for the same entries instead of reading their tables.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace AbMft
{
    public class FileSystemScanner
    {
        public class FileEntry
        {
            public string FullPath { get; set; }
            /// <summary>The time of the last change, in UTC.</summary>
            public DateTime ModificationTime { get; set; }
        }
    }

    public class DriveScanner : IDisposable
    {
        /// <summary>Lists the files of every ready fixed drive, and their folders too when asked.</summary>
        public List<FileSystemScanner.FileEntry> ScanAll(bool includeDirectories)
        {
            var entries = new List<FileSystemScanner.FileEntry>();
            foreach (var drive in DriveInfo.GetDrives().Where(d => d.IsReady && d.DriveType == DriveType.Fixed))
                Walk(new DirectoryInfo(drive.RootDirectory.FullName), includeDirectories, entries);
            return entries;
        }

        private static void Walk(DirectoryInfo directory, bool includeDirectories, List<FileSystemScanner.FileEntry> entries)
        {
            FileSystemInfo[] children;
            try
            {
                children = directory.GetFileSystemInfos();
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                return;
            }
            foreach (var child in children)
            {
                var isDirectory = (child.Attributes & FileAttributes.Directory) != 0;
                if (!isDirectory || includeDirectories)
                    entries.Add(new FileSystemScanner.FileEntry { FullPath = child.FullName, ModificationTime = child.LastWriteTimeUtc });
                if (isDirectory && (child.Attributes & FileAttributes.ReparsePoint) == 0)
                    Walk((DirectoryInfo)child, includeDirectories, entries);
            }
        }

        public void Dispose()
        {
        }
    }
}
