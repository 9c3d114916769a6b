// Stand-in for the vendor's download manager: one HTTP download of a file.
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using DraneRia.Data;

namespace DraneRia.Core
{
    public delegate void DownloadItemStoppedHandler(IDownloadItem sender, EventArgs args);

    public interface IDownloadItem
    {
        DownloadItemData DownloadData { get; }
        DownloadItemState State { get; }
        /// <summary>Raised once the download ends, with State telling how.</summary>
        event DownloadItemStoppedHandler Stopped;
        Task DownloadAsync();
    }

    public class DownloadItem : IDownloadItem
    {
        public DownloadItem(DownloadItemData data, DownloadState state = DownloadState.Waiting)
        {
            DownloadData = data;
            State = new DownloadItemState { State = state };
        }

        public DownloadItemData DownloadData { get; }
        public DownloadItemState State { get; }
        public event DownloadItemStoppedHandler Stopped;

        /// <summary>Downloads on a worker thread, then raises Stopped there.</summary>
        public Task DownloadAsync()
        {
            return Task.Run(() =>
            {
                State.State = DownloadState.Downloading;
                State.State = Download();
                Stopped?.Invoke(this, EventArgs.Empty);
            });
        }

        private DownloadState Download()
        {
            var destination = DownloadData.FileDestination;
            if (File.Exists(destination) && !DownloadData.Overwrite)
                return DownloadState.Finished;
            Directory.CreateDirectory(DownloadData.FileDirectory);
            try
            {
                using (var client = new WebClient())
                    client.DownloadFile(DownloadData.DownloadLocation, destination);
                return DownloadState.Finished;
            }
            catch (WebException ex)
            {
                if ((ex.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.NotFound)
                    return DownloadState.Stopped_FileNotFound;
                return ex.Response == null ? DownloadState.Stopped_FileNotReachable : DownloadState.Stopped_Error;
            }
            catch (IOException)
            {
                return DownloadState.Stopped_Error;
            }
        }
    }
}
