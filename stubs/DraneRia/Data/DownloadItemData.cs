// Stand-in for the vendor's download manager: what is downloaded, and to where.
using System;
using System.IO;

namespace DraneRia.Data
{
    public class DownloadItemData
    {
        public DownloadItemData(Uri downloadLocation, string fileDirectory, string fileName, bool overwrite)
        {
            DownloadLocation = downloadLocation;
            FileDirectory = fileDirectory;
            FileName = fileName;
            Overwrite = overwrite;
        }

        public Uri DownloadLocation { get; }
        public string FileDirectory { get; }
        public string FileName { get; }
        /// <summary>Whether an existing file at FileDestination is replaced.</summary>
        public bool Overwrite { get; }
        public string FileDestination => Path.Combine(FileDirectory, FileName);
    }
}
