namespace Zenmetor.ContractKiller3.StateMachine.Events
{
    /// <summary>
    /// The unit was spawned.
    /// </summary>
    public class JustBorn : BaseEvent<JustBorn>
    {
    }
}
