/*
 * Drone data kept in flat per-unit properties: damage and its radii, fire rate, spin-up and
 * rotation timings, min/max ranges for shooting intervals, shooting durations and relocation
 * intervals, plus sound ids.
 */
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
    public class DroneRef : DefensiveUnitRef, IBaseDamageRef, IDamageRef, IDroneSoundRef
    {
        public DroneType drone_type { get; set; }

        /// <summary>
        /// Stored on the drone itself, whereas GuardRef and SentryGunRef read is_stun from their
        /// template_ref.
        /// </summary>
        public bool is_stun { get; set; }

        public float dispersion { get; set; }

        public string drone_link { get; set; }

        public float damage_value { get; set; }

        public float damage_through_cover { get; set; }

        public float damage_reduced { get; set; }

        public float full_dmg_radius { get; set; }

        public float reduced_dmg_radius { get; set; }

        public float fire_rate { get; set; }

        public float spin_up_time { get; set; }

        public float rotation_time { get; set; }

        /// <summary>
        /// Intervals and durations come as min and max pairs; this type holds both values as given
        /// and does not check or combine them.
        /// </summary>
        public float shooting_interval_min { get; set; }

        public float shooting_interval_max { get; set; }

        public float shooting_duration_min { get; set; }

        public float shooting_duration_max { get; set; }

        public float relocation_interval_min { get; set; }

        public float relocation_interval_max { get; set; }

        public InternedString activate_sound_id { get; set; }

        public InternedString death_sound_id { get; set; }

        public InternedString idle_sound_id { get; set; }

        public InternedString move_sound_id { get; set; }

        public InternedString shoot_sound_id { get; set; }

        public int rebate_tc { get; set; }
    }
}
