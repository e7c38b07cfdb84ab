namespace Zenmetor.ContractKiller3.StateMachine.Events
{
    /// <summary>
    /// The unit was spawned; warStateRequested when it is to start fighting at once.
    /// </summary>
    public class JustBorn
    {
        public bool warStateRequested;
    }
}
