/*
 * Downloads an info file named in an API event into the application's folder under common
 * application data. It raises UpdatedInfoFile when the download ends without error or
 * cancellation. Prepare builds the target path and clears _uri unless the url is absolute http or
 * https, ends in a file name, and the app name is non-blank. ExecuteInternal starts an
 * asynchronous WebClient download, and the completion callback disposes the client, then either
 * raises the event or logs the error.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using GarmeTo.Models;
using Newtonsoft.Json.Linq;

namespace MinoDor.Model.GarmeTo
{
    public class DefaultInfoFileUpdateHandler : GarmeToEventHandler
    {
        /// <summary>
        /// Null means the event is rejected by Validate.
        /// </summary>
        private Uri _uri;
        private string _filePath;

        /// <summary>
        /// Event that is triggered when the info file has been updated
        /// </summary>
        public event EventHandler UpdatedInfoFile;

        /// <summary>
        /// Invokes the updated info file event 
        /// </summary>
        /// <param name="e"></param>
        protected void InvokeUpdatedInfoFile(EventArgs e)
        {
            UpdatedInfoFile?.Invoke(this, e);
        }

        protected void DownloadOfInfoFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            (sender as IDisposable)?.Dispose();
            // A failed request such as an HTTP error sets e.Error. In that case, or after
            // cancellation, the failure is logged and no event is raised.
            if (e.Error == null && !e.Cancelled)
            {
                InvokeUpdatedInfoFile(EventArgs.Empty);
            }
            else
            {
                Logger?.Error("Could not download the info file " + _uri + ": " + e.Error?.Message);
            }
        }

        /// <summary>
        /// Reads the url of the info file; it is saved under its own name beside the application's
        /// update download folder.
        /// </summary>
        public override void Prepare()
        {
            JObject jsonO = Data.Data;
            string url = (string)jsonO["url"];
            if (!Uri.TryCreate(url, UriKind.Absolute, out _uri) ||
                (_uri.Scheme != Uri.UriSchemeHttp && _uri.Scheme != Uri.UriSchemeHttps) ||
                string.IsNullOrWhiteSpace(Path.GetFileName(_uri.LocalPath)) || string.IsNullOrWhiteSpace(Data.AppName))
            {
                _uri = null;
                return;
            }
            // For example, .../info.json for app X is saved as info.json in CommonApplicationData
            // under a fixed subfolder and the folder X.
            _filePath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Obrotia",
                Data.AppName, Path.GetFileName(_uri.LocalPath));
        }

        public override bool Validate()
        {
            return _uri != null;
        }

        public override void ExecuteInternal()
        {
            // Creates the target folder first, because the download writes directly into it.
            Directory.CreateDirectory(Path.GetDirectoryName(_filePath));
            var client = new WebClient();
            client.DownloadFileCompleted += DownloadOfInfoFileCompleted;
            client.DownloadFileAsync(_uri, _filePath);
        }
    }
}
