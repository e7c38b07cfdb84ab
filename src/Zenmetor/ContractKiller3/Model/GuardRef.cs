/*
 * Guard damage values for normal and elite variants; stun comes from the guard template.
 */
namespace Zenmetor.ContractKiller3.Model
{
    public class GuardRef : DefensiveUnitRef, IBaseDamageRef, IDamageRef
    {
        /// <summary>
        /// Needs template_ref to be a GuardTemplateRef; values assigned through the setter are
        /// discarded.
        /// </summary>
        public bool is_stun { get { return (template_ref as GuardTemplateRef).is_stun; } set { } }

        public float damage_value { get; set; }

        public float cover_damage_value;

        public float damage_value_elite { get; set; }

        public float cover_damage_value_elite;
    }
}
