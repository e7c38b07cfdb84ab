using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// Bonus item pack given with a real-money purchase, at most count times (0: no limit).
    /// </summary>
    public class IAPRewardRef : EntityRef
    {
        public InternedString pack_id;
        public int count;
    }
}
