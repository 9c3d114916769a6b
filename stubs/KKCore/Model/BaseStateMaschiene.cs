// Stand-in for the vendor's WPF framework: a finite state machine of states and events.
using System;
using System.Collections.Generic;

namespace KKCore.Model
{
    public class BaseStateMaschiene
    {
        private readonly Dictionary<Tuple<BaseState, BaseEvent>, BaseState> _transitions =
            new Dictionary<Tuple<BaseState, BaseEvent>, BaseState>();

        public BaseState AppState { get; private set; } = BaseState.Initial;

        public event EventHandler StateChanged;

        protected void AddTransition(BaseState from, BaseEvent fired, BaseState to)
        {
            _transitions[Tuple.Create(from, fired)] = to;
        }

        public bool CanFire(BaseEvent fired) => fired != null && _transitions.ContainsKey(Tuple.Create(AppState, fired));

        /// <summary>Moves to the state the event leads to from the current one.</summary>
        public void Fire(BaseEvent fired)
        {
            if (!CanFire(fired))
                throw new InvalidOperationException($"{fired} does not lead anywhere from {AppState}");
            AppState = _transitions[Tuple.Create(AppState, fired)];
            StateChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
