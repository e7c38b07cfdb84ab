/*
 * Reward tier for the event above. It adds an hc_goal that rewards are sorted by, a level,
 * progress, an exclusive flag and localized badge and level ids.
 */
namespace Zenmetor.ContractKiller3.Model
{
    public class VIPEventRewardRef : RewardRef
    {
        public long hc_goal;
        public int level;
        public float progress;
        public bool exclusive;
        [LocalizableField] public string lid_badge;
        [LocalizableField] public string lid_level;

        public override void CacheReference(IReference iReference)
        {
            base.CacheReference(iReference);
        }
    }
}
