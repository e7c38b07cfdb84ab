namespace Zenmetor.ContractKiller3.StateMachine.Events
{
    /// <summary>
    /// The unit was hit (whether or not it lost health).
    /// </summary>
    public class DamageReceived : BaseEvent<DamageReceived>
    {
    }
}
