namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// A shield bought for the base, in force for duration hours.
    /// </summary>
    public class ShieldRef : EntityRef, IAlwaysAddableRef
    {
        public float duration;
    }
}
