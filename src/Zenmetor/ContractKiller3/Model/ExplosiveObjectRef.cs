/*
 * Data for explosive objects: prefab, health, price, type, radius and shield damage, plus a level
 * and localization id.
 */
namespace Zenmetor.ContractKiller3.Model
{
    public class ExplosiveObjectRef : WeaponRef, ILocRef, ILevelRef
    {
        [LocalizableField]
        public string lid { get; set; }

        public int level { get; set; }

        public string prefab_path;
        public long health;
        public int price;
        public string type;
        public float radius;

        public float robot_shield_basic_damage { get; set; }
	}
}
