/*
 * Applies an update delivered as an installer. It is possible only when the download folder holds
 * exactly one setup.exe; a localized message box then tells the user before the check returns
 * true. The language comes from a JSON settings file found through AppName and CompanyName in the
 * executable's userSettings config. Translations are loaded from Assets\Languages under the
 * program folder, which still exists at check time. Applying moves the download folder to a fresh
 * temp path and starts setup.exe from there.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using AlbeLix.Helper;
using AlbeLix.Models;
using LordaNia;

namespace NordaZa.UpdateRoutines {
    public class SetupApplyUpdate : ApplyUpdateBase {
        protected override bool CanApplyUpdateInternal() {
            var di = new DirectoryInfo(Configuration.DownloadFolder);
            // MessageBox.Show is modal, so this check blocks until the user closes the message.
            if (di.GetFiles("setup.exe").Count() == 1)
                return ShowUpdateNotification();

            return false;
        }

        private bool ShowUpdateNotification() {
            string appName = null, companyName = null, language = null;
            try {
                if (!string.IsNullOrEmpty(Configuration.ExecutablePath) && File.Exists(Configuration.ExecutablePath)) {
                    var configuration = System.Configuration.ConfigurationManager.OpenExeConfiguration(Configuration.ExecutablePath);
                    var settingsGroup = configuration.SectionGroups["userSettings"];
                    if (settingsGroup != null && settingsGroup.Sections.Count > 0) {
                        // Only the first client settings section that has settings is read, even
                        // if it lacks AppName or CompanyName.
                        foreach (var section in settingsGroup.Sections) {
                            var clientSection = section as System.Configuration.ClientSettingsSection;
                            if (clientSection?.Settings.Count > 0) {
                                var appNameSetting = clientSection.Settings.Get("AppName");
                                var companyNameSetting = clientSection.Settings.Get("CompanyName");
                                appName = appNameSetting?.Value?.ValueXml?.InnerText;
                                companyName = companyNameSetting?.Value?.ValueXml?.InnerText;
                                break;
                            }
                        }
                    }
                }

                // Unless both names were found, language stays null and is passed on as null.
                if (!string.IsNullOrEmpty(companyName) && !string.IsNullOrEmpty(appName)) {
                    var path = ApplicationHelper.GetApplicationJsonSettingsPath(companyName, appName);
                    if (!string.IsNullOrEmpty(path) && File.Exists(path)) {
                        var baseSettings = SerializationHelper.JsonDeserializeFromFile<BaseSettings>(path);
                        language = baseSettings?.Language;
                    }
                }
            }
            catch (Exception) {
                //ignored
            }

            try {
                // The waits time out after 6 and 4 seconds and their results are ignored, so
                // translation continues even if loading has not finished.
                LanguageHelper.Instance.Init(language).Wait(6000);
                var applicationAssembly = Assembly.GetExecutingAssembly();
                LanguageHelper.Instance.AddDynamicAssembly(applicationAssembly,
                    Path.Combine(Configuration.ProgramFolder, @"Assets\Languages"));
                LanguageHelper.Instance.SetLanguage(language).Wait(4000);

                string title = LanguageHelper.Instance.GetTranslation("NordaZaUpdateRoutines",
                    "NordaZaUpdateRoutines.NewVersion");
                string message = LanguageHelper.Instance.GetTranslation("NordaZaUpdateRoutines",
                    "NordaZaUpdateRoutines.StartSetup");
                // The StartSetup text is used as a format string; a null appName fills its
                // placeholder with an empty string.
                if (!string.IsNullOrEmpty(message))
                    message = string.Format(message, appName);
                string buttonOk = LanguageHelper.Instance.GetTranslation("NordaZaUpdateRoutines",
                    "NordaZaUpdateRoutines.Ok");
                System.Windows.MessageBox.Show(message, title);
            }
            catch (Exception) {
                //ignored
            }

            // True is returned whatever happened above, since every failure is swallowed.
            return true;
        }

        protected override void ApplyUpdateInternal() {
            // Only an unused name is chosen here; the rename or its copy fallback creates the
            // folder.
            string updatePath = GetTempDirectory();

            try {
                RenameDirectoryWithOpenedAssemblies(Configuration.DownloadFolder, updatePath);
            }
            catch (Exception) {
                throw;
            }

            // The installer is started and not awaited, so ApplyUpdate returns right after
            // launching it.
            System.Diagnostics.Process.Start(Path.Combine(updatePath, "setup.exe"));
        }

        protected override void RevertUpdateInternal() {
            // Since the setup process will be executed, the current process will be killed and no further process need to be reverted
            // No need to write an implementation and this method is needed only, because the base class requires it
        }
    }
}
