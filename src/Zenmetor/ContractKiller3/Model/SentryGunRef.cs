/*
 * Sentry gun damage values for normal and elite variants, covering direct, through-cover and
 * reduced damage; stun comes from the template.
 */
namespace Zenmetor.ContractKiller3.Model
{
    public class SentryGunRef : DefensiveUnitRef, IBaseDamageRef, IDamageRef
    {
        /// <summary>
        /// Needs template_ref to be a SentryGunTemplateRef; values assigned through the setter are
        /// discarded.
        /// </summary>
        public bool is_stun { get { return (template_ref as SentryGunTemplateRef).is_stun; } set { } }

        public float damage_value { get; set; }

        public float damage_through_cover { get; set; }

        public float damage_reduced { get; set; }

        public float damage_value_elite { get; set; }

        public float damage_through_cover_elite { get; set; }

        public float damage_reduced_elite { get; set; }
    }
}
