/*
 * Downloads the language files listed in an API event into the application's language folder and
 * reloads the selected language if one of them matches it. Prepare keeps only absolute http or
 * https urls from the "files" array whose path ends in a file name. Validate requires at least one
 * such url. ExecuteInternal downloads the files one by one with a single WebClient and records
 * each path that succeeded. It then compares those paths with the selected language name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using AlbeLix.Helper;
using AlbeLix.Models;
using GarmeTo.Models;
using LordaNia;
using Newtonsoft.Json.Linq;

namespace MinoDor.Model.GarmeTo
{
    public class DefaultLangDownloadHandler : GarmeToEventHandler
    {
        /// <summary>
        /// Never cleared, so paths from every ExecuteInternal run on the same instance accumulate.
        /// </summary>
        private List<string> _newFilesWereLoadedToTheFollowingPaths;
        private List<Uri> _uris;
        private string _languageFolder;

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
                // Created on first read so callers never receive null.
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
            JObject jsonO = Data.Data;
            _uris = new List<Uri>();
            foreach (var url in jsonO["files"]?.Values<string>() ?? Enumerable.Empty<string>())
            {
                if (Uri.TryCreate(url, UriKind.Absolute, out var uri) &&
                    (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps) &&
                    !string.IsNullOrWhiteSpace(Path.GetFileName(uri.LocalPath)))
                {
                    _uris.Add(uri);
                }
            }
            // The folder is derived from the app name alone.
            _languageFolder = ApplicationHelper.GetLanguageFolderPath(new AppInformation { AppName = Data.AppName });
        }

        /// <summary>
        /// Implement validation here => When this method returns false, the log method will be executed instead of the ExecuteInternal method
        /// </summary>
        /// <returns>
        ///   <c>true</c> if execute condition are met; otherwise, <c>false</c>.
        /// </returns>
        public override bool Validate()
        {
            // Relies on Prepare having created _uris.
            return _uris.Count > 0;
        }

        /// <summary>
        /// The execution
        /// </summary>
        public override void ExecuteInternal()
        {
            Directory.CreateDirectory(_languageFolder);
            using (var client = new WebClient())
            {
                foreach (var uri in _uris)
                {
                    // Each file is saved under the last segment of its url; for example,
                    // .../de.xml is saved as de.xml in the language folder.
                    var path = Path.Combine(_languageFolder, Path.GetFileName(uri.LocalPath));
                    try
                    {
                        // A WebException for one file is logged and the loop continues with the
                        // next url. Only successful downloads are recorded.
                        client.DownloadFile(uri, path);
                        NewFilesWereLoadedToTheFollowingPaths.Add(path);
                    }
                    catch (WebException ex)
                    {
                        Logger?.Error("Could not download the language file " + uri + ": " + ex.Message);
                    }
                }
            }
            CheckIfLanguageFilesWereUpdated();
        }

        /// <summary>
        /// Checks if language files were updated. When one of them is for the current language, the
        /// language is loaded again.
        /// </summary>
        private void CheckIfLanguageFilesWereUpdated()
        {
            // Matches the file name without its extension, so de.xml matches a selected language
            // named de. With no language selected, current is null and no path matches.
            var current = LanguageHelper.Instance.SelectedLanguage?.LanguageName;
            if (NewFilesWereLoadedToTheFollowingPaths.Any(p => Path.GetFileNameWithoutExtension(p) == current))
            {
                Logger?.Info("Language files were updated, reloading " + current);
                // Wait blocks the calling thread until the language has been reloaded.
                LanguageHelper.Instance.SetLanguage(current).Wait();
            }
        }
    }
}
