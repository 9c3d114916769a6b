/*
 * Shows localized update notices in WPF message boxes. The title and text are looked up in
 * application resources by fixed keys, and the title is prefixed with the program name. Both
 * methods pass their work to ViewHelper.ExecuteOnGuiThread. They show nothing when there is no
 * current Application, or when the title or text resolves to blank; the blank case is logged
 * through the optional logger. The manual variant asks Yes/No and opens the given url on Yes,
 * while the other only informs with an OK button.
 */
using System;
using System.Windows;
using AlbeLix.Helper;
using AbLog.Interfaces;

namespace MinoDor.Helper
{
    public class UpdateMessageHelper
    {
        /// <summary>
        /// When version is non-blank, the TextWithVersion resource is used with version as argument
        /// 0 of string.Format. For example, a template "Version {0} is ready" with version "2.1"
        /// gives "Version 2.1 is ready".
        /// </summary>
        public static void ShowManualUpdateAvailable(string programName, string url, string version = null, IAbLog logger = null)
        {
            ViewHelper.ExecuteOnGuiThread(
                () =>
                {
                    if (Application.Current == null)
                    {
                        return;
                    }
                    string text;
                    var title = Application.Current.TryFindResource("MinoDor.DefaultDownloadUpdateManuallyHandler.Title") as string;
                    // Even when the title resource is missing, this still yields "programName - ",
                    // so the blank check below is in practice decided by the text.
                    title = $"{programName} - {title}";

                    if (string.IsNullOrWhiteSpace(version))
                    {
                        text = Application.Current.TryFindResource("MinoDor.DefaultDownloadUpdateManuallyHandler.Text") as string;
                    }
                    else
                    {
                        text = Application.Current.TryFindResource("MinoDor.DefaultDownloadUpdateManuallyHandler.TextWithVersion") as string;
                        if (!String.IsNullOrWhiteSpace(text))
                        {
                            text = string.Format(text, version);
                        }
                    }



                    if (String.IsNullOrWhiteSpace(title) || String.IsNullOrWhiteSpace(text))
                    {
                        if (logger != null)
                        {
                            logger.Error("Error showing ManualUpdateAvailable message box. Could not find translations.");
                        }

                        return;
                    }

                    // Only a Yes answer opens the url.
                    if (MessageBox.Show(text,
                            title,
                            MessageBoxButton.YesNo,
                            MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
                    {
                        InternetHelper.OpenUrl(url);
                    }
                });
        }

        /// <summary>
        /// Uses the same lookup and checks as ShowManualUpdateAvailable, but with the
        /// DefaultDownloadUpdateHandler keys and no action after the OK box.
        /// </summary>
        public static void ShowUpdateAvailable(string programName, string version = null, IAbLog logger = null)
        {
            ViewHelper.ExecuteOnGuiThread(
                () =>
                {
                    if (Application.Current == null)
                    {
                        return;
                    }
                    string text;
                    var title = Application.Current.TryFindResource("MinoDor.DefaultDownloadUpdateHandler.Title") as string;
                    title = $"{programName} - {title}";

                    if (string.IsNullOrWhiteSpace(version))
                    {
                        text = Application.Current.TryFindResource("MinoDor.DefaultDownloadUpdateHandler.Text") as string;
                    }
                    else
                    {
                        text = Application.Current.TryFindResource("MinoDor.DefaultDownloadUpdateHandler.TextWithVersion") as string;
                        if (!String.IsNullOrWhiteSpace(text))
                        {
                            text = string.Format(text, version);
                        }
                    }

                    if (String.IsNullOrWhiteSpace(title) || String.IsNullOrWhiteSpace(text))
                    {
                        if (logger != null)
                        {
                            logger.Error("Error showing UpdateAvailable message box. Could not find translations.");
                        }

                        return;
                    }

                    MessageBox.Show(text,
                        title,
                        MessageBoxButton.OK,
                        MessageBoxImage.Asterisk);
                });
        }
    }
}
