/*
 * Weapon requirements whose caching stores the reference directly and splits upgrade_counts,
 * without calling the base CacheReference.
 */
namespace Zenmetor.ContractKiller3.Model
{
    public class WeaponUpgradeRequirementsRef : UpgradeRequirementsRef
    {
        public override void CacheReference(IReference iReference)
        {
            reference = iReference;

            if (!string.IsNullOrEmpty(upgrade_counts))
            {
                SplitCounts(reference);
            }
        }
    }
}
