namespace Zenmetor.ContractKiller3.StateMachine
{
    /// <summary>
    /// A leaf state of a unit's machine: it drives the unit it was made for and ignores the
    /// events that no transition takes, unless it overrides OnEvent.
    /// </summary>
    public abstract class BaseSubstate : IDebugInfo
    {
        protected readonly IAIControllable me;

        protected BaseSubstate(IAIControllable me)
        {
            this.me = me;
        }

        public virtual void OnEvent(object triggeredEvent)
        {
        }

        public virtual string DebugInfo
        {
            get { return string.Empty; }
        }
    }
}
