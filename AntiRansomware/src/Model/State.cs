using KKCore.Model;

namespace AntiRansomware.Model
{
    /// <summary>
    /// The states of AntiRansomware beside KKCore's BaseState.
    /// </summary>
    public class State : BaseState
    {
        /// <summary>
        /// Started in safe mode after an attack: the support step lists the changed files.
        /// </summary>
        public static readonly State SupportStep6 = new State(nameof(SupportStep6));

        private State(string name) : base(name)
        {
        }
    }
}
