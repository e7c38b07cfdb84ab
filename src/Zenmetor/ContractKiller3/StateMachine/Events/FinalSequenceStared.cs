namespace Zenmetor.ContractKiller3.StateMachine.Events
{
    /// <summary>
    /// The mission's final sequence began: units stop fighting.
    /// </summary>
    public class FinalSequenceStared : BaseEvent<FinalSequenceStared>
    {
    }
}
