using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Monitor.Model.DataTransferObjects;

namespace AntiRansomware.ViewModel.ValueObjects
{
    /// <summary>
    /// The user's choice of one ransomware template, stored with the settings.
    /// </summary>
    public class UsedTemplates : INotifyPropertyChanged
    {
        private bool _isUsed;

        public event PropertyChangedEventHandler PropertyChanged;

        public string TemplateId { get; set; }

        public bool IsUsed
        {
            get { return _isUsed; }
            set
            {
                if (value == _isUsed) return;
                _isUsed = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Whether the monitors guard against the template now.
        /// </summary>
        [XmlIgnore]
        public bool IsActivated { get; set; }

        [XmlIgnore]
        public GuardingTemplate Template { get; set; }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
