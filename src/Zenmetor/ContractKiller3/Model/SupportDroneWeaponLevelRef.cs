/*
 * One level of a support drone weapon. It holds damage and cooldowns, fusion values for drone and
 * drone weapon, robot shield stats, and level, power and xp data. Caching looks up the weapon by
 * item_id into droneWeapon, which stays null until then.
 */
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
    public class SupportDroneWeaponLevelRef : EntityRef, IFusedItemRef, ILevelRef, IPowerRef, IUpgradableLevelRef
    {
        public float damage;
        public float cooldown;
        public float initial_cooldown;
        public bool hidden;


        public InternedString item_id { get; set; }

        public long power { get; set; }

        public long fusion_value_for_drone { get; set; }

        public long fusion_value_for_drone_weapon { get; set; }

        public int level { get; set; }

        public long xp_req { get; set; }

        public bool Get_hidden()
        {
            return GetOverrideOrDefault<bool>("hidden", hidden);
        }

        public float robot_shield_basic_damage { get; set; }

        public float robot_shield_damage { get; set; }

        public float robot_shield_critical_chance { get; set; }

        public float robot_shield_critical_damage { get; set; }

        public float robot_shield_distortion { get; set; }

        public float robot_shield_bleed_through { get; set; }

        public override void CacheReference(IReference iReference)
        {
            base.CacheReference(iReference);
            // Sets droneWeapon; code reading it before caching gets null.
            droneWeapon = iReference.Get<SupportDroneWeaponRef>(item_id);
        }

        public SupportDroneWeaponRef droneWeapon { get; private set; }
    }
}
