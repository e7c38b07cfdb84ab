namespace Zenmetor.ContractKiller3.StateMachine.Events
{
    /// <summary>
    /// Something done to the unit by others (a grenade stuck on it) puts it on alert.
    /// </summary>
    public class AlertedByOthers : BaseEvent<AlertedByOthers>
    {
    }
}
