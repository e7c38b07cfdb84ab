namespace Zenmetor.ContractKiller3.StateMachine.Events
{
    /// <summary>
    /// The sniper has aimed at the player's drone.
    /// </summary>
    public class SniperReadyToShootToDrone : BaseEvent<SniperReadyToShootToDrone>
    {
    }
}
