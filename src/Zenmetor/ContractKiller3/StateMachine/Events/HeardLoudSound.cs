namespace Zenmetor.ContractKiller3.StateMachine.Events
{
    /// <summary>
    /// The unit heard a shot or an explosion.
    /// </summary>
    public class HeardLoudSound : BaseEvent<HeardLoudSound>
    {
    }
}
