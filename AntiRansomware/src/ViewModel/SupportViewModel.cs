/*
 * Lists files changed since the saved settings timestamp, for the sixth support step. Creating the
 * singleton subscribes to the main state machine, and entering SupportStep6 with an empty list and
 * no scan running starts a load. The load scans all drives on a worker task and keeps files
 * outside excluded paths that were modified after the cutoff. The results are then added to the
 * observable Files. If anything was found, the Step6 handle's StartStopAnimation is called with
 * false.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using KKCore.Model;
using AbLog;
using AntiRansomware.Model;
using System.Linq;
using AbMft;
using AntiRansomware.View.Fragments.Support;

namespace AntiRansomware.ViewModel
{
    public class SupportViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Matched with a case-sensitive StartsWith, so a path beginning with a differently cased
        /// Windows folder is not excluded.
        /// </summary>
        private const string WINFOLDER = "C:\\Windows";
        /// <summary>
        /// This and the other folder names below match anywhere in the path, ignoring case; for
        /// example D:\Docs\ransomware-notes.txt is excluded as well.
        /// </summary>
        private const string ARWFOLDER = "Ransomware";
        private const string ARW2FOLDER = "Ransomeware";
        private const string APPDATAFOLDER = "AppData";
        private const string HFOLDER = "Honey";
        private ObservableCollection<FileSystemScanner.FileEntry> files;
        private bool loading;
        /// <summary>
        /// Static initialization runs the constructor, which reads MainViewModel.Instance and its
        /// state machine, so both must already exist when this type is first used.
        /// </summary>
        public static SupportViewModel Instance = new SupportViewModel();
        public ObservableCollection<FileSystemScanner.FileEntry> Files
        {
            get { return files; }
            // Replacing the collection raises no PropertyChanged, so bindings keep showing the old
            // collection.
            set { files = value; }
        }

        public SupportViewModel()
        {
            files = new ObservableCollection<FileSystemScanner.FileEntry>();
            MainViewModel.Instance.FiniteStateMaschiene.StateChanged += FiniteStateMaschieneOnStateChanged;
        }

        private async void FiniteStateMaschieneOnStateChanged(object sender, System.EventArgs e)
        {
            // The handler expects the event's sender to be the state machine itself.
            var stm = sender as StateMaschiene;
            if (stm.AppState.Equals(Model.State.SupportStep6))
            {
                try
                {
                    // Loads only while the list is empty and no scan runs, so a filled list is
                    // never refreshed and a second entry does not list the files twice.
                    if (files != null)
                        if (!files.Any() && !loading)
                            await firstLoadAsync();
                }
                catch (System.ArgumentNullException)
                {
                    Log.Info(stm.AppState + " : files is null");
                }
            }
        }

        private async Task firstLoadAsync()
        {
            // The flag keeps a second state change from starting another scan while this one is
            // still running.
            loading = true;
            // Task.Run keeps the drive scan off the calling thread; the await then resumes on the
            // context that raised the state change, where the items are added.
            var changedFiles = await Task.Run(() => FillMFTList());
            loading = false;
            foreach (var item in changedFiles)
            {
                files.Add(item);
            }
            // With no matches the list stays empty and the Step6 call is skipped, so a later entry
            // into the step scans again.
            if (files.Count != 0)
                Step6.handle.StartStopAnimation(false);
        }

        private List<FileSystemScanner.FileEntry> FillMFTList()
        {
            var changedFiles = new List<FileSystemScanner.FileEntry>();
            using (var driveScanner = new DriveScanner())
            {

                var scanresult = driveScanner.ScanAll(false);
                System.DateTime dt = MainViewModel.Instance.Settings.TimeStamp;
                // A default timestamp means none was saved; nothing is filtered, an error is
                // logged, and an empty list is returned.
                if (!System.DateTime.Equals(default(System.DateTime), dt))
                {
                    // A 10-second margin: a timestamp of 12:00:10 gives a cutoff of 12:00:00,
                    // converted to UTC below, and only files modified strictly after that cutoff
                    // are kept.
                    dt = dt.AddSeconds(-10);
                    foreach (var item in scanresult)
                    {
                        // A file is kept only if it is outside the Windows folder, none of the
                        // three names occurs in its path, and it changed after the cutoff.
                        if ((!item.FullPath.StartsWith(WINFOLDER))
                            && (item.FullPath.IndexOf(ARWFOLDER, System.StringComparison.InvariantCultureIgnoreCase) == -1)
                            && (item.FullPath.IndexOf(APPDATAFOLDER, System.StringComparison.InvariantCultureIgnoreCase) == -1)
                            && (item.FullPath.IndexOf(ARW2FOLDER, System.StringComparison.InvariantCultureIgnoreCase) == -1)
                            && (System.DateTime.Compare(dt.ToUniversalTime(), item.ModificationTime) < 0))
                        {
                            changedFiles.Add(item);
                            // Each kept path is also written to the log.
                            Log.Info(item.FullPath);
                        }

                    }
                }
                else
                {
                    Log.Error("Datetime null");
                }
            }
            return changedFiles;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
