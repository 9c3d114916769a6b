using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using LordaNia.ViewModels;
using Monitor.Model.DataTransferObjects;
using Monitor.ViewModel;

namespace AntiRansomware.ViewModel.ValueObjects
{
    /// <summary>
    /// The settings of AntiRansomware, stored as XML by KKCore's XmlModelStorer.
    /// </summary>
    public class Settings : INotifyPropertyChanged
    {
        private bool _startWithWindows = true;
        private bool _setAsCriticalProcess;
        private bool _watchProcess = true;

        public event PropertyChangedEventHandler PropertyChanged;

        public LanguageViewModel Language { get; set; }

        public bool StartWithWindows
        {
            get { return _startWithWindows; }
            set { Set(ref _startWithWindows, value); }
        }

        public bool SetAsCriticalProcess
        {
            get { return _setAsCriticalProcess; }
            set { Set(ref _setAsCriticalProcess, value); }
        }

        /// <summary>
        /// Whether the watcher of processes runs.
        /// </summary>
        public bool WatchProcess
        {
            get { return _watchProcess; }
            set { Set(ref _watchProcess, value); }
        }

        /// <summary>
        /// The watched folders; null until the first start sets them.
        /// </summary>
        public List<FolderVo> Folders { get; set; }

        public int NumberOfDefaultFolder { get; set; }

        public ObservableCollection<UsedTemplates> Templates { get; set; } = new ObservableCollection<UsedTemplates>();

        /// <summary>
        /// The threat level that reboots into safe mode, after ShutdownTime seconds.
        /// </summary>
        public ThreatLevel ShutdownLevel { get; set; } = ThreatLevel.Critical;

        public int ShutdownTime { get; set; } = 60;

        public ThreatLevel WarningLevel { get; set; } = ThreatLevel.Warning;

        /// <summary>
        /// The time of the last attack (local time); the support step lists the files changed since.
        /// </summary>
        public DateTime TimeStamp { get; set; }

        private void Set(ref bool field, bool value, [CallerMemberName] string propertyName = null)
        {
            if (field == value) return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
