/*
 * Holds the shared stat set for a weapon template: fire, dispersion, recoil, zoom, sound,
 * throwing, charge and robot shield values. PlayerWeaponRef finds a template by template_id and
 * forwards nearly all its Get_ methods and its stun and target multiplier overrides to these
 * members, so a change here applies to every player weapon using this template.
 */
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
	public class WeaponTemplateRef : EntityRef, IShootSoundRef
	{
		public WeaponTemplateRef()
		{

		}

		/// <summary>
		/// The public fields and the auto properties below are both read the same way by
		/// PlayerWeaponRef; none of them has logic or validation here.
		/// </summary>
		public float bullet_speed;
		public string prefab_slider;
		public string prefab_silencer;
		public InternedString shell_case_sound_id;
		public string icon_special;
		[LocalizableField]
		public string lid_special;
		public InternedString special_back_color;
		public InternedString special_text_color;
		public FireType fire_type;
		/// <summary>
		/// Also selects the PlayerWeaponTypeRef: CacheReference takes the first type entry whose
		/// weapon_type equals this value.
		/// </summary>
		public WeaponType type;
		/// <summary>
		/// The charge values reach callers unchanged through PlayerWeaponRef getters such as
		/// Get_max_charges; nothing in these files combines them.
		/// </summary>
		public float charges_per_second;
		public float damage_multiplier_per_charge;
		public float damage_multiplier_uncharged;
		public int max_charges;

		public float fire_rate { get; set; }
		public int clip_size { get; set; }
		public float reload_time { get; set; }
		public float crit_chance { get; set; }
		public float crit_damage_multiplier { get; set; }
		public float crit_cooldown { get; set; }
		public float headshot_damage_multiplier { get; set; }
		/// <summary>
		/// The zoomed variants of dispersion and recoil are separate values, each with its own
		/// getter, and are not derived from the unzoomed ones.
		/// </summary>
		public float dispersion { get; set; }
		public float maxDispersion { get; set; }
		public float dispersion_inc_by_shot { get; set; }
		public float dispersion_inc_by_moving { get; set; }
		public float dispersion_dec_per_sec { get; set; }
		public float zoom_dispersion { get; set; }
		public float zoom_maxDispersion { get; set; }
		public float zoom_dispersion_inc_by_shot { get; set; }
		public float zoom_dispersion_inc_by_moving { get; set; }
		public float zoom_dispersion_dec_per_sec { get; set; }
		public float crosshair_wander { get; set; }
		public float crosshair_wander_min { get; set; }
		public float crosshair_wander_slowdown { get; set; }
		public float recoil_vertical { get; set; }
		public float recoil_vertical_max { get; set; }
		public float recoil_horizontal { get; set; }
		public float recoil_horizontal_max { get; set; }
		public float recoil_dec_per_sec { get; set; }
		public float zoom_recoil_vertical { get; set; }
		public float zoom_recoil_vertical_max { get; set; }
		public float zoom_recoil_horizontal { get; set; }
		public float zoom_recoil_horizontal_max { get; set; }
		public float zoom_recoil_dec_per_sec { get; set; }
		public int bullets_per_shot { get; set; }
		public int bullets_in_burst { get; set; }
		public float damage_delta { get; set; }
		public float zooming_fov { get; set; }
		public float zooming_fov_max { get; set; }
		public float fake_zooming_fov_min_multiplier { get; set; }
		public float fake_zooming_fov_max_multiplier { get; set; }
		public float timeBeforeReloadOnScope { get; set; }
		public float overheat_time { get; set; }
		public float cooling_time { get; set; }
		public float rotate_speed_in_shooting { get; set; }
		public float delay_before_start_shooting { get; set; }
		public float delay_after_stop_shooting { get; set; }
		public InternedString explosion_sound_id { get; set; }
		public float explosion_radius { get; set; }
		public string throwing_object_path { get; set; }
		public float throwing_object_lifetime { get; set; }
		public float throw_strength { get; set; }
		public bool have_scope { get; set; }
		public bool break_scope_on_shot { get; set; }
		public CountableItemType consumableType { get; set; }
		/// <summary>
		/// GetBaseRobotParameterValue in PlayerWeaponRef uses these four only for evolved weapons
		/// and gives 0 otherwise.
		/// </summary>
		public float robot_shield_critical_chance { get; set; }
		public float robot_shield_critical_damage { get; set; }
		public float robot_shield_distortion { get; set; }
		public float robot_shield_bleed_through { get; set; }
		public InternedString shoot_sound_id { get; set; }
		public InternedString silenced_shoot_sound_id { get; set; }
		public InternedString reload_sound_id { get; set; }
		public float chargingRadius { get; set; }
		/// <summary>
		/// These four back the PlayerWeaponRef overrides of the WeaponRef members of the same
		/// names, whose own setters ignore writes.
		/// </summary>
		public bool is_stun { get; set; }
		public float human_multiplier { get; set; }
		public float turrets_multiplier { get; set; }
		public float explosives_multiplier { get; set; }
	}
}
