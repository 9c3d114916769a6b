// Stand-in for the vendor's WPF framework: the base of the main view model.
using System.ComponentModel;
using System.Runtime.CompilerServices;
using AlbeLix.Commands;
using AlbeLix.Models;
using KKCore.Model;
using KKCore.ViewModel.Commands;

namespace KKCore.ViewModel
{
    public abstract class BaseMainViewModel : INotifyPropertyChanged
    {
        private BaseStateMaschiene _finiteStateMaschiene;

        public event PropertyChangedEventHandler PropertyChanged;

        public AppInformation AppInformation => AbstractApplication.Information;

        /// <summary>The state machine; BaseCommands.FsmFireEventCommand fires its events.</summary>
        public BaseStateMaschiene FiniteStateMaschiene
        {
            get { return _finiteStateMaschiene; }
            set
            {
                _finiteStateMaschiene = value;
                value.StateChanged += (sender, args) => OnPropertyChanged(nameof(AppState));
                BaseCommands.FsmFireEventCommand = new RelayCommand(e => value.Fire((BaseEvent)e), e => value.CanFire(e as BaseEvent));
            }
        }

        public BaseState AppState => _finiteStateMaschiene?.AppState;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
