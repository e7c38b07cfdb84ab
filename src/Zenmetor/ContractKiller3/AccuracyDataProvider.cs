/*
 * Builds two accuracy sets once, in the constructor: one for hip fire and one for zoomed aiming.
 * Dispersion values and recoil caps and decay come from the weapon ref's getters. The vertical and
 * horizontal recoil come from the descriptor's upgradeable parameters and are cast to float. The
 * sets are never rebuilt, so a later upgrade needs a new provider.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The hip and zoom accuracy of a weapon: spread from its ref, kick from its descriptor, so
	/// that the upgrades of the recoil parameters count.
	/// </summary>
	public class AccuracyDataProvider
	{
		public AccuracyDataSet hip { get; private set; }
		public AccuracyDataSet zoom { get; private set; }

		public AccuracyDataProvider(PlayerWeaponDescriptor descriptor, PlayerWeaponRef weaponRef)
		{
			// Only the two recoil amounts come from the descriptor; their maxima and decay stay
			// those of the ref.
			hip = new AccuracyDataSet
			{
				dispersion = weaponRef.Get_dispersion(),
				maxDispersion = weaponRef.Get_maxDispersion(),
				dispersion_inc_by_shot = weaponRef.Get_dispersion_inc_by_shot(),
				dispersion_inc_by_moving = weaponRef.Get_dispersion_inc_by_moving(),
				dispersion_dec_per_sec = weaponRef.Get_dispersion_dec_per_sec(),
				recoil_vertical = (float)descriptor.GetValue(UpgradeType.weapon_parameter_recoil_vertical),
				recoil_vertical_max = weaponRef.Get_recoil_vertical_max(),
				recoil_horizontal = (float)descriptor.GetValue(UpgradeType.weapon_parameter_recoil_horizontal),
				recoil_horizontal_max = weaponRef.Get_recoil_horizontal_max(),
				recoil_dec_per_sec = weaponRef.Get_recoil_dec_per_sec(),
			};
			// Same layout, taken from the zoom getters and the zoom recoil upgrade types.
			zoom = new AccuracyDataSet
			{
				dispersion = weaponRef.Get_zoom_dispersion(),
				maxDispersion = weaponRef.Get_zoom_maxDispersion(),
				dispersion_inc_by_shot = weaponRef.Get_zoom_dispersion_inc_by_shot(),
				dispersion_inc_by_moving = weaponRef.Get_zoom_dispersion_inc_by_moving(),
				dispersion_dec_per_sec = weaponRef.Get_zoom_dispersion_dec_per_sec(),
				recoil_vertical = (float)descriptor.GetValue(UpgradeType.weapon_parameter_zoom_recoil_vertical),
				recoil_vertical_max = weaponRef.Get_zoom_recoil_vertical_max(),
				recoil_horizontal = (float)descriptor.GetValue(UpgradeType.weapon_parameter_zoom_recoil_horizontal),
				recoil_horizontal_max = weaponRef.Get_zoom_recoil_horizontal_max(),
				recoil_dec_per_sec = weaponRef.Get_zoom_recoil_dec_per_sec(),
			};
		}
	}
}
