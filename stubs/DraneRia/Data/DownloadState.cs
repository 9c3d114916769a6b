// Stand-in for the vendor's download manager: the states of a download.
namespace DraneRia.Data
{
    public enum DownloadState
    {
        Waiting,
        Downloading,
        Finished,
        Stopped_Error,
        Stopped_FileNotFound,
        Stopped_Manual,
        Stopped_FileNotReachable,
        Stopped_WrongChecksum
    }

    public class DownloadItemState
    {
        public DownloadState State { get; set; }
    }
}
