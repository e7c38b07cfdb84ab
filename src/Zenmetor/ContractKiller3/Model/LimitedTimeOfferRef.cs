/*
 * Offer data made of two item pack ids, a duration in hours, a level and a mission id. Caching
 * looks up both packs by id without storing them.
 */
namespace Zenmetor.ContractKiller3.Model
{
    public class LimitedTimeOfferRef : EntityRef
    {
        public string item_pack_1;
        public string item_pack_2;
        public int duration_hours;
        public int level;
        public string mission_id;

        public override void CacheReference(IReference reference)
        {
            base.CacheReference(reference);
            reference.Get<ItemPackRef>(item_pack_1);
            reference.Get<ItemPackRef>(item_pack_2);
        }
    }
}
