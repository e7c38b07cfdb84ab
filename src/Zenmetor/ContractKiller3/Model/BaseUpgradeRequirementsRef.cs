/*
 * Concrete requirements type; caching only runs the inherited count parsing.
 */
namespace Zenmetor.ContractKiller3.Model
{
    public class BaseUpgradeRequirementsRef : UpgradeRequirementsRef
    {
        public override void CacheReference(IReference reference)
        {
            base.CacheReference(reference);
        }
    }
}
