/*
 * Prefix for weapon parameter ids; "weapon_parameter_" followed by "x" gives "weapon_parameter_x".
 */
namespace Zenmetor.ContractKiller3
{
	public static class WeaponParameter
	{
		public const string IdPrefix = "weapon_parameter_";
	}
}
