/*
 * Data for a throwable weapon: prefab path, sound ids, localizable description, range and robot
 * shield base damage, on top of the shared WeaponRef fields.
 */
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
	public class ThrowableWeaponRef : WeaponRef
	{
		public ThrowableWeaponRef()
		{
		}

		public float robot_shield_basic_damage { get; set; }

		public string prefab_path;
		public string sound_id;
		public string throw_sound_id;
		public string fetch_sound_id;
		[LocalizableField]
		public string lid_description;
		public float range;
	}
}
