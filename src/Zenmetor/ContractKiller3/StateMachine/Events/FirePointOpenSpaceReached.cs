namespace Zenmetor.ContractKiller3.StateMachine.Events
{
    /// <summary>
    /// The unit arrived at a firing node in the open.
    /// </summary>
    public class FirePointOpenSpaceReached : BaseEvent<FirePointOpenSpaceReached>
    {
    }
}
