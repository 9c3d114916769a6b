using System.Collections.Generic;
using GarmeTo.Models;

namespace MinoDor.Model.GarmeTo
{
    public class DefaultLangDownloadHandler : GarmeToEventHandler
    {
        private List<string> _newFilesWereLoadedToTheFollowingPaths;

        /// <summary>
        /// Gets the new files were loaded to the following paths.
        /// </summary>
        /// <value>
        /// The new files were loaded to the following paths.
        /// </value>
        public List<string> NewFilesWereLoadedToTheFollowingPaths
        {
            get
            {
                if (_newFilesWereLoadedToTheFollowingPaths == null)
                {
                    _newFilesWereLoadedToTheFollowingPaths = new List<string>();
                }
                return _newFilesWereLoadedToTheFollowingPaths;
            }
        }

        /// <summary>
        /// Implement operations needed for execution (e. g. data parsing)
        /// </summary>
        public override void Prepare()
        {
        }

        /// <summary>
        /// Implement validation here => When this method returns false, the log method will be executed instead of the ExecuteInternal method
        /// </summary>
        /// <returns>
        ///   <c>true</c> if execute condition are met; otherwise, <c>false</c>.
        /// </returns>
        public override bool Validate()
        {
            return true;
        }

        /// <summary>
        /// The execution
        /// </summary>
        public override void ExecuteInternal()
        {
        }

        /// <summary>
        /// Checks if language files were updated.
        /// </summary>
        private void CheckIfLanguageFilesWereUpdated()
        {
        }
    }
}
