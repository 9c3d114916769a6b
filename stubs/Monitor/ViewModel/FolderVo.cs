// Stand-in for the vendor's ransomware detection engine: a folder to watch.
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Monitor.ViewModel
{
    public class FolderVo : INotifyPropertyChanged
    {
        private string _path;
        private string _name;
        private bool _customFolder;
        private bool _isWatched;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Path { get => _path; set => Set(ref _path, value); }
        public string Name { get => _name; set => Set(ref _name, value); }
        /// <summary>Added by the user, not one of the default folders.</summary>
        public bool CustomFolder { get => _customFolder; set => Set(ref _customFolder, value); }
        public bool IsWatched { get => _isWatched; set => Set(ref _isWatched, value); }

        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(field, value))
                return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
