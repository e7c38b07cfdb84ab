/*
 * Data-only ref holding a single percent value.
 */
namespace Zenmetor.ContractKiller3.Model
{
    public class VaultCurrencyPercentRef : EntityRef
    {
        public float percent;
    }
}
