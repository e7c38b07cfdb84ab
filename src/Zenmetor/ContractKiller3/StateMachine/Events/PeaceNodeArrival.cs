namespace Zenmetor.ContractKiller3.StateMachine.Events
{
    /// <summary>
    /// The peaceful unit arrived at its next node.
    /// </summary>
    public class PeaceNodeArrival : BaseEvent<PeaceNodeArrival>
    {
    }
}
