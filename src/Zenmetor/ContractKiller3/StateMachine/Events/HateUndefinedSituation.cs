namespace Zenmetor.ContractKiller3.StateMachine.Events
{
    /// <summary>
    /// The unit could find nothing to do and asks to be placed again.
    /// </summary>
    public class HateUndefinedSituation : BaseEvent<HateUndefinedSituation>
    {
    }
}
