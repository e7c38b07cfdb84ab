namespace Zenmetor.ContractKiller3.StateMachine.Events
{
    /// <summary>
    /// The peaceful unit is done with its node and may go on.
    /// </summary>
    public class PeaceNodeProcessed : BaseEvent<PeaceNodeProcessed>
    {
    }
}
