/*
 * Base view model for the settings pages. It exposes app information, the language choice, the
 * automatic-update switch, system-information collection and the translator launch. It shares one
 * BaseSettings object and writes it to the application's JSON settings path whenever the language
 * or the update switch changes. CollectSystemInformation writes a zip to the desktop and shows a
 * progress text, then a result text, in CollectSystemInformationInfo. That text clears itself
 * after 20 seconds unless a newer text has replaced it.
 */
using AlbeLix.Helper;
using AlbeLix.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using AlbeLix.Commands;
using AlbeLix.ViewModels;
using LordaNia;
using LordaNia.ViewModels;

namespace MinoDor.ViewModel.ViewModels.Settings
{
    /// <summary>
    /// Base viewmodel used in settings view
    /// </summary>
    public abstract class SettingsViewModelBase : BaseViewModel
    {
        /// <summary>
        /// The shared settings object. Every change made here is persisted through SaveSettings.
        /// </summary>
        private readonly BaseSettings _settings;
        private readonly AppInformation _appInfo;
        private readonly AbLog.Interfaces.IAbLog _logger;

        private readonly LanguageViewModel _languageViewModel;
        private RelayCommand _openTranslatorCommand;
        private RelayCommand _collectSystemInformationCommand;

        /// <summary>
        /// The status text shown to the user. Null means no message is shown.
        /// </summary>
        private string _collectSystemInformationInfo;

        /// <summary>
        /// The additional log files which should also be added to the system information log file
        /// </summary>
        protected List<string> AdditionalLogFiles = new List<string>();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="appInfo"></param>
        /// <param name="settings"></param>
        /// <param name="logger"></param>
        protected SettingsViewModelBase(AppInformation appInfo, BaseSettings settings, AbLog.Interfaces.IAbLog logger)
        {
            _settings = settings;
            _appInfo = appInfo;
            _logger = logger;
            _languageViewModel = new LanguageViewModel();
            // Keeps the settings in step with the language chosen in the language view model.
            _languageViewModel.PropertyChanged += _languageViewModel_PropertyChanged;
        }

        /// <summary>
        /// Handles the PropertyChanged event of the _languageViewModel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void _languageViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals(nameof(LanguageViewModel.CurrentLanguage)))
            {
                // Saves only when the name really differs, so repeated notifications for the same
                // language do not rewrite the file. If no language is selected, the stored
                // language becomes null.
                if (_languageViewModel.CurrentLanguage?.LanguageName != _settings.Language)
                {
                    _settings.Language = _languageViewModel.CurrentLanguage?.LanguageName;
                    SaveSettings();
                }
            }
        }

        /// <summary>
        /// All relevant application info
        /// </summary>
        /// <value>
        /// All relevant application info
        /// </value>
        public AppInformation AppInformation => _appInfo;

        /// <summary>
        /// Gets the language view model.
        /// </summary>
        /// <value>
        /// The language view model.
        /// </value>
        public LanguageViewModel LanguageViewModel => _languageViewModel;
        /// <summary>
        /// Additional info like the version
        /// </summary>
        public string Version => $"{_appInfo.Year} ({_appInfo.Version})";

        public string CompanyName => _appInfo.CompanyName;
        /// <summary>
        /// Gets the build number.
        /// </summary>
        /// <value>
        /// The build number.
        /// </value>
        public string BuildNumber => _appInfo.BuildNumber;

        /// <summary>
        /// Gets the build number visibility.
        /// </summary>
        /// <value>
        /// The build number visibility.
        /// </value>
        public Visibility BuildNumberVisibility
        {
            get
            {
                // Null or empty build numbers collapse the field so that it takes no space.
                if (string.IsNullOrEmpty(BuildNumber))
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is automatic update enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is automatic update enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsAutomaticUpdateEnabled
        {
            get { return _settings.IsAutomaticUpdateEnabled; }
            set
            {
                // Writes the file only on a real change, but PropertyChanged is raised on every
                // set.
                if (value != _settings.IsAutomaticUpdateEnabled)
                {
                    _settings.IsAutomaticUpdateEnabled = value;
                    SaveSettings();
                }
                InvokePropertyChanged();
            }
        }

        /// <summary>
        /// Gets the collect system information command.
        /// </summary>
        /// <value>
        /// The collect system information command.
        /// </value>
        public ICommand CollectSystemInformationCommand
        {
            get
            {
                // Created on first use and reused afterwards.
                if (_collectSystemInformationCommand == null)
                {
                    _collectSystemInformationCommand = new RelayCommand(CollectSystemInformation);
                }
                return _collectSystemInformationCommand;
            }
        }
        /// <summary>
        /// Gets the collect system information information.
        /// </summary>
        /// <value>
        /// The collect system information information.
        /// </value>
        public string CollectSystemInformationInfo
        {
            get { return _collectSystemInformationInfo; }
            set
            {
                _collectSystemInformationInfo = value;
                InvokePropertyChanged();
            }
        }

        /// <summary>
        /// Collects the system information and writes it to file
        /// </summary>
        /// <param name="o"></param>
        private async void CollectSystemInformation(object o)
        {
            string fileName = "SystemInformation.zip";
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), fileName);

            // The write task is started before the progress text is set, so collecting proceeds
            // while the text updates. The zip is written to the desktop as SystemInformation.zip.
            Task<bool> writeTask = Helper.SystemInfoHelper.WriteSysInfoToFile(path, _appInfo, _logger, AdditionalLogFiles);
            // TryFindResource returns null for a missing key, and the text then reads just " ...".
            CollectSystemInformationInfo = (Application.Current.TryFindResource("MinoDor.SupportSettings.SystemInfoCollection") as string) + " ...";

            if (await writeTask)
            {
                //File sucessfully created
                string successText = Application.Current.TryFindResource("MinoDor.SupportSettings.SystemInfoCollectionSucces") as string;
                if (!string.IsNullOrEmpty(successText))
                {
                    // The success text is a format string whose {0} receives the file name.
                    CollectSystemInformationInfo = string.Format(successText, fileName);
                }
                else
                {
                    CollectSystemInformationInfo = null;
                }
            }
            else
            {
                //Deletes the half-complete zip files
                try
                {
                    // Removes a partly written zip. Any error while deleting is ignored so the
                    // user still sees a message.
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                }
                catch (Exception)
                {
                    //Ignored
                }

                //User has to take log files instead
                string errorText = Application.Current.TryFindResource("MinoDor.SupportSettings.SystemInfoCollectionError") as string;
                if (!string.IsNullOrEmpty(errorText))
                {
                    string logFolder = ApplicationHelper.GetApplicationLocalAppDataPath(_appInfo);
                    // Points the user to the log folder only if it exists and holds at least one
                    // .log file. Otherwise the fatal-error text is shown.
                    if (!string.IsNullOrEmpty(logFolder) && Directory.Exists(logFolder) && Directory.GetFiles(logFolder, "*.log").Length != 0)
                    {
                        CollectSystemInformationInfo = string.Format(errorText, logFolder);
                    }
                    else
                    {
                        CollectSystemInformationInfo = Application.Current.TryFindResource("MinoDor.SupportSettings.SystemInfoCollectionFatalError") as string;
                    }
                }
                else
                {
                    CollectSystemInformationInfo = null;
                }
            }

            // Waits 20 seconds on a background thread, then clears the text only if it is still
            // the one that was shown. A newer message from a later run is therefore kept.
            await Task.Factory.StartNew(() =>
            {
                string shownInfo = CollectSystemInformationInfo;
                Thread.Sleep(20000);
                if (CollectSystemInformationInfo == shownInfo)
                {
                    CollectSystemInformationInfo = null;
                }
            });
        }

        /// <summary>
        /// Gets the open translator command.
        /// </summary>
        /// <value>
        /// The open translator command.
        /// </value>
        public ICommand OpenTranslatorCommand
        {
            get
            {
                if (_openTranslatorCommand == null)
                {
                    _openTranslatorCommand = new RelayCommand(o =>
                    {
                        // Without the translator executable the command does nothing.
                        if (File.Exists(ApplicationHelper.GetTranslatorPath()))
                        {
                            //if there is a language openened, the translator will open that instead of the default language selected in the settings
                            if (!string.IsNullOrEmpty(LanguageHelper.Instance.SelectedLanguage.FilePath))
                            {
                                // Opens the translator on the selected language's file, quoted so
                                // that paths with spaces stay one argument. Without a file path,
                                // it opens on the application's language folder.
                                System.Diagnostics.Process.Start(ApplicationHelper.GetTranslatorPath(), "\"" + LanguageHelper.Instance.SelectedLanguage.FilePath + "\"");
                            }
                            else
                            {
                                string language = ApplicationHelper.GetLanguageFolderPath(_appInfo);
                                System.Diagnostics.Process.Start(ApplicationHelper.GetTranslatorPath(), "\"" + language + "\"");
                            }
                        }
                    });
                }
                return _openTranslatorCommand;
            }
        }

        /// <summary>
        /// Gets the translator link visibility.
        /// </summary>
        /// <value>
        /// The translator link visibility.
        /// </value>
        public Visibility TranslatorLinkVisibility
        {
            get
            {
                if(File.Exists(ApplicationHelper.GetTranslatorPath()))
                {
                    return Visibility.Visible;
                }
                // Hidden rather than Collapsed, so the link's space in the layout is kept.
                return Visibility.Hidden;
            }
        }

        /// <summary>
        /// Saves the settings.
        /// </summary>
        protected void SaveSettings()
        {
            // Writes the whole settings object to the application's JSON settings path.
            _settings.Save(ApplicationHelper.GetApplicationJsonSettingsPath(_appInfo));
        }
    }
}
