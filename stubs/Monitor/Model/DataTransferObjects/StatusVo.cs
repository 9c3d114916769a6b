// Stand-in for the vendor's ransomware detection engine: the threat it sees.
using System.ComponentModel;

namespace Monitor.Model.DataTransferObjects
{
    public enum ThreatLevel
    {
        None,
        Low,
        Warning,
        Critical
    }

    /// <summary>
    /// The threat score and its level: 50 and more is Warning, 100 and more Critical.
    /// </summary>
    public class StatusVo : INotifyPropertyChanged
    {
        private int _threat;

        public event PropertyChangedEventHandler PropertyChanged;

        public int Threat
        {
            get => _threat;
            set
            {
                if (value == _threat)
                    return;
                var level = Level;
                _threat = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Threat)));
                if (Level != level)
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Level)));
            }
        }

        public ThreatLevel Level =>
            _threat >= 100 ? ThreatLevel.Critical : _threat >= 50 ? ThreatLevel.Warning : _threat > 0 ? ThreatLevel.Low : ThreatLevel.None;
    }
}
