/*
 * Per-gun values read in SentryGun.InitByRef for health and shield setup, and passed whole to the
 * weapon's Init.
 */
namespace Zenmetor.ContractKiller3.SentryGun
{
	public class SentryGunInitialData
	{
		public int Level;
		public float Health;
		public float Damage;
		public float DamageThroughCover;
		public float DamageReduced;
		public bool WithShield;
		public int RobotShieldCapacity;
		public float RobotShieldRecoveryDelaySec;
		public float RobotShieldRecoveryBaseN;
	}
}
