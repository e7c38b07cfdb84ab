namespace Zenmetor.ContractKiller3.StateMachine.Events
{
    /// <summary>
    /// The unit saw a corpse.
    /// </summary>
    public class SpottedCorpse : BaseEvent<SpottedCorpse>
    {
    }
}
