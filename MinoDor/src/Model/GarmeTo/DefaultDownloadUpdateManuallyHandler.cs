/*
 * Handles an API event announcing an update that the user must fetch by hand. Prepare reads the
 * url and version from the payload and the app name from the event data. Validate accepts only an
 * absolute http or https url, and ExecuteInternal passes all three values to UpdateMessageHelper
 * to show the notice.
 */
using System;
using GarmeTo.Models;
using MinoDor.Helper;
using Newtonsoft.Json.Linq;

namespace MinoDor.Model.GarmeTo
{
    public class DefaultDownloadUpdateManuallyHandler : GarmeToEventHandler
    {
        private string _url;
        private string _version;
        private string _programName;

        public override void Prepare()
        {
            JObject jsonO = Data.Data;
            this._programName = this.Data.AppName;
            this._url = (string)jsonO["url"];
            this._version = (string)jsonO["version"];
        }

        public override bool Validate()
        {
            Uri uri;
            return Uri.TryCreate(this._url, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        public override void ExecuteInternal()
        {
            UpdateMessageHelper.ShowManualUpdateAvailable(this._programName, this._url, this._version, this.Logger);
        }
    }
}
