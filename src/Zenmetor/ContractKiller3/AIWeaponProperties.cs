namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// What an enemy's weapon is set up with, from the unit's template and level (rockets add
	/// their blast radii and flight time).
	/// </summary>
	public class AIWeaponProperties
	{
		public int ammoCapacity;
		public int burstSize;
		public float damage;
		public float damageInCover;
		public float dispersion;
		public int pelletsPerShot;
		public float reloadTime;
		public float shotInterval;
		public string shotSound;
		public float projectileVelocity;
		public float playHitEffectProbability;
		public float fullDamageRadius;
		public float reducedDamageRadius;
		public float reducedDamage;
		public float rocketFlightTime;
	}
}
