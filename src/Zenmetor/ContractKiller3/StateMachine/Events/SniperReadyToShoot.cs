namespace Zenmetor.ContractKiller3.StateMachine.Events
{
    /// <summary>
    /// The sniper has aimed and is about to shoot the player.
    /// </summary>
    public class SniperReadyToShoot : BaseEvent<SniperReadyToShoot>
    {
    }
}
