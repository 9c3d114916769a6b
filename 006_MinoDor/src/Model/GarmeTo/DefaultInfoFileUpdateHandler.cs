using System;
using System.ComponentModel;
using GarmeTo.Models;

namespace MinoDor.Model.GarmeTo
{
    public class DefaultInfoFileUpdateHandler : GarmeToEventHandler
    {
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
        }

        public override void Prepare()
        {
        }

        public override bool Validate()
        {
            return true;
        }

        public override void ExecuteInternal()
        {
        }
    }
}
