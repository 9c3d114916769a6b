using KKCore.Model;

namespace AntiRansomware.Model
{
    /// <summary>
    /// The moves of AntiRansomware: a first run to NoUser, which ConfirmEvent leaves for Running; a
    /// start in safe mode to SupportStep6; any other start to Running.
    /// </summary>
    public class StateMaschiene : BaseStateMaschiene
    {
        public static readonly BaseEvent SafeModeEvent = new BaseEvent(nameof(SafeModeEvent));

        public StateMaschiene()
        {
            AddTransition(BaseState.Initial, BaseEvent.StartEvent, BaseState.Running);
            AddTransition(BaseState.Initial, BaseEvent.FirstStartEvent, BaseState.NoUser);
            AddTransition(BaseState.Initial, SafeModeEvent, State.SupportStep6);
            AddTransition(BaseState.NoUser, BaseEvent.ConfirmEvent, BaseState.Running);
        }

        public void Start(bool firstRun, bool isInSafeMode)
        {
            Fire(isInSafeMode ? SafeModeEvent : firstRun ? BaseEvent.FirstStartEvent : BaseEvent.StartEvent);
        }
    }
}
