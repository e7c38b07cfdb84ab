namespace Zenmetor.ContractKiller3.StateMachine.Events
{
    /// <summary>
    /// The unit saw the player.
    /// </summary>
    public class SpottedEnemy : BaseEvent<SpottedEnemy>
    {
    }
}
