namespace Zenmetor.ContractKiller3.StateMachine.Events
{
    /// <summary>
    /// The unit finished a shooting sequence (or gave it up).
    /// </summary>
    public class ShootingSequenceFinished : BaseEvent<ShootingSequenceFinished>
    {
    }
}
