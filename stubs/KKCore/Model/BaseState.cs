// Stand-in for the vendor's WPF framework: the states and events of an application's state machine.
namespace KKCore.Model
{
    public class BaseState
    {
        public static readonly BaseState Initial = new BaseState(nameof(Initial));
        /// <summary>No user settings yet: the user sets the program up first.</summary>
        public static readonly BaseState NoUser = new BaseState(nameof(NoUser));
        public static readonly BaseState Running = new BaseState(nameof(Running));

        protected BaseState(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public override string ToString() => Name;
    }

    public class BaseEvent
    {
        public static readonly BaseEvent StartEvent = new BaseEvent(nameof(StartEvent));
        public static readonly BaseEvent FirstStartEvent = new BaseEvent(nameof(FirstStartEvent));
        public static readonly BaseEvent ConfirmEvent = new BaseEvent(nameof(ConfirmEvent));

        public BaseEvent(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public override string ToString() => Name;
    }
}
