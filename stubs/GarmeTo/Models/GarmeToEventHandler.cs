// Stand-in for the vendor's web-API client: the base of every API event handler.
using AbLog.Interfaces;

namespace GarmeTo.Models
{
    public abstract class GarmeToEventHandler
    {
        public GarmeToEventData Data { get; set; }

        public IAbLog Logger { get; set; }

        /// <summary>Operations needed before execution, e.g. parsing Data.</summary>
        public abstract void Prepare();

        /// <summary>When false, the event is logged as rejected instead of executed.</summary>
        public abstract bool Validate();

        public abstract void ExecuteInternal();

        public void Execute()
        {
            Prepare();
            if (Validate())
                ExecuteInternal();
            else
                Logger?.Info($"API event rejected by {GetType().Name}: {Data}");
        }
    }
}
