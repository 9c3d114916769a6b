// Stand-in for the vendor's language system: the language chosen in a view.
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace LordaNia.ViewModels
{
    /// <summary>
    /// The current language; setting it loads that language.
    /// </summary>
    public class LanguageViewModel : INotifyPropertyChanged
    {
        private Language _currentLanguage = LanguageHelper.Instance.SelectedLanguage;

        public event PropertyChangedEventHandler PropertyChanged;

        public Language CurrentLanguage
        {
            get { return _currentLanguage; }
            set
            {
                _currentLanguage = value;
                if (value != null)
                    LanguageHelper.Instance.SetLanguage(value.LanguageName);
                OnPropertyChanged();
            }
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
