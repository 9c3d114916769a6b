/*
 * Shows a text message sent by the API in an information message box with an OK button. Prepare
 * reads message and title from the payload, Validate requires both to be non-blank, and
 * ExecuteInternal logs the message and then shows the box on the GUI thread.
 */
using System.Windows;
using GarmeTo.Models;
using AlbeLix.Helper;
using Newtonsoft.Json.Linq;

namespace MinoDor.Model.GarmeTo
{
    /// <summary>
    /// Default Event hanlder for API text message
    /// </summary>
    /// <seealso cref="GarmeTo.Models.GarmeToEventHandler" />
    public class DefaultTextMessageHandler : GarmeToEventHandler
    {
        private string _message;
        private string _title;

        /// <summary>
        /// Implement operations needed for execution (e. g. data parsing)
        /// </summary>
        public override void Prepare()
        {
            JObject jsonO = Data.Data;
            _message = (string)jsonO["message"];
            _title = (string)jsonO["title"];
        }

        /// <summary>
        /// Implement validation here => When this method returns false, the log method will be executed instead of the ExecuteInternal method
        /// </summary>
        /// <returns>
        ///   <c>true</c> if execute condition are met; otherwise, <c>false</c>.
        /// </returns>
        public override bool Validate()
        {
            // For example, a payload with a title but an empty or whitespace message is rejected.
            return !string.IsNullOrWhiteSpace(_message) && !string.IsNullOrWhiteSpace(_title);
        }

        /// <summary>
        /// The execution
        /// </summary>
        public override void ExecuteInternal()
        {
            Logger?.Debug(_message);
            // MessageBox needs the GUI thread, so the call is routed there through ViewHelper.
            ViewHelper.ExecuteOnGuiThread(() =>
            {
                // Without a running WPF application, for example during shutdown, no box is shown.
                if (System.Windows.Application.Current == null)
                {
                    return;
                }
                MessageBox.Show(_message, _title, MessageBoxButton.OK, MessageBoxImage.Information);
            });
        }
    }
}
