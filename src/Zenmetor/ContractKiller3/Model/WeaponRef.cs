/*
 * Base weapon data: silenced flag, damage, power, evolvePower, effect prefab and four virtual
 * combat values. PlayerWeaponRef overrides those four to read its template and ignore writes.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public class WeaponRef : EntityRef, IBaseDamageRef, IDamageRef, IEvolvePowerRef, IPowerRef
	{
		public WeaponRef()
		{
		}

		public bool silenced;

		public virtual bool is_stun { get; set; }

		public virtual float human_multiplier { get; set; }

		public virtual float turrets_multiplier { get; set; }

		public virtual float explosives_multiplier { get; set; }

		public float damage_value { get; set; }

		public long power { get; set; }

		public long evolvePower { get; set; }

		public string shot_effect_prefab
		{
			get;
			set;
		}
	}
}
