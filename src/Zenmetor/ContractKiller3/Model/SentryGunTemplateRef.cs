/*
 * Shared sentry gun settings: dispersion, fire rate and rotation time, spin-up, damage radii,
 * min/max shooting intervals and durations, and sound ids for rotation, spin-up stages, activation
 * and death.
 */
namespace Zenmetor.ContractKiller3.Model
{
    public class SentryGunTemplateRef : DefensiveUnitTemplateRef
	{
        /// <summary>
        /// SentryGunRef.is_stun reads this value through its template_ref.
        /// </summary>
        public bool is_stun { get; set; }

        public float dispersion { get; set; }

        public float fire_rate { get; set; }

        public float rotation_time { get; set; }

        public float spinup_time { get; set; }

        public float full_dmg_radius { get; set; }

        public float reduced_dmg_radius { get; set; }

        public float shooting_interval_min { get; set; }

        public float shooting_interval_max { get; set; }

        public float shooting_duration_min { get; set; }

        public float shooting_duration_max { get; set; }

        public string rotation_sound_id { get; set; }

        public string spinup_start_sound_id { get; set; }

        public string spinup_end_sound_id { get; set; }

        public string spinup_loop_sound_id { get; set; }

        public string activate_sound_id { get; set; }

        public string death_sound_id { get; set; }
    }
}
