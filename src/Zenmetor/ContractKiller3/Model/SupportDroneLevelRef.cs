/*
 * One level of a support drone: weapon slots, health, a hidden flag, and level, power and xp
 * values. Caching links the level to its drone by item_id.
 */
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
    public class SupportDroneLevelRef : EntityRef, ILevelRef, IPowerRef, IUpgradableLevelRef
    {
        public int weapon_slots;
        public float health;
        public bool hidden;


        public InternedString item_id { get; set; }

        public long power { get; set; }

        public int level { get; set; }

        public long xp_req { get; set; }

        public float tier_for_formula { get; set; }

        public float tier_for_fuse_conversion_formula { get; set; }

        public bool Get_hidden()
        {
            return GetOverrideOrDefault<bool>("hidden", hidden);
        }

        public override void CacheReference(IReference iReference)
        {
            base.CacheReference(iReference);
            // supportDrone is null until this runs; afterwards it holds the drone that item_id
            // resolves to.
            supportDrone = iReference.Get<SupportDroneRef>(item_id);
        }

        public SupportDroneRef supportDrone { get; private set; }
    }
}
