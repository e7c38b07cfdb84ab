namespace Zenmetor.ContractKiller3.StateMachine.Events
{
    /// <summary>
    /// The unit waiting in its loop may act; inactivityTime is how long it has waited.
    /// </summary>
    public class ReadyForWarAction
    {
        public float inactivityTime;
    }
}
