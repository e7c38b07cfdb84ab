namespace Zenmetor.ContractKiller3.StateMachine.Events
{
    /// <summary>
    /// The unit's switch to war is over.
    /// </summary>
    public class WarStateIntroFinished : BaseEvent<WarStateIntroFinished>
    {
    }
}
