/*
 * Support drone weapons, one for each shoot call of ISupportDroneSoundModel.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public enum DroneWeaponType
	{
		minigun,
		rocket_launcher,
		heal_gun,
		shield_gun
	}
}
