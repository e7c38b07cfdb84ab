/*
 * Upgrade effect kinds: the weapon_parameter_ members take 0 to 23, the base_parameter_ members
 * take 24 to 32, and weapon_upgrade_whole_tier takes 33.
 */
namespace Zenmetor.ContractKiller3.Model
{
public enum UpgradeType
{
	weapon_parameter_damage,
	weapon_parameter_damage_per_charge,
	weapon_parameter_clip_size,
	weapon_parameter_fire_rate,
	weapon_parameter_overheat_time,
	weapon_parameter_crit_chance,
	weapon_parameter_crit_damage,
	weapon_parameter_max_charges,
	weapon_parameter_charges_per_second,
	weapon_parameter_reload_time,
	weapon_parameter_zooming_fov,
	weapon_parameter_zomming_fov_max,
	weapon_parameter_recoil_vertical,
	weapon_parameter_recoil_horizontal,
	weapon_parameter_zoom_recoil_vertical,
	weapon_parameter_zoom_recoil_horizontal,
	weapon_parameter_crosshair_wander,
	weapon_parameter_crosshair_wander_slowdown,
	weapon_parameter_evolution_tier,
	weapon_parameter_robot_shield_damage,
	weapon_parameter_robot_shield_critical_chance,
	weapon_parameter_robot_shield_critical_damage,
	weapon_parameter_robot_shield_distortion,
	weapon_parameter_robot_shield_bleed_through,
	/// <summary>
	/// The explicit 24 equals the value the sequence would give anyway. It pins the base block, so
	/// a weapon member added above this line would also get 24 and duplicate this value.
	/// </summary>
	base_parameter_player_health = 24,
	base_parameter_ai_level,
	base_parameter_sentry_gun_level,
	base_parameter_tier,
	base_parameter_economy,
	base_parameter_tc_generation_per_hour,
	base_parameter_steal_cap,
	base_parameter_supply_cap,
	base_parameter_vault_cap,
	/// <summary>
	/// 33 likewise continues straight on from base_parameter_vault_cap at 32.
	/// </summary>
	weapon_upgrade_whole_tier = 33
}
}
