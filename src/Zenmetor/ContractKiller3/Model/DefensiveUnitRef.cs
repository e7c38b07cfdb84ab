/*
 * Base data for defensive units: health for normal and elite, shield values, and ids of a normal
 * and an elite template, which caching resolves into template objects.
 */
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// Common class for all defensive unit refs like drone, sentra gun, guard e.t.c.
    /// </summary>
    public abstract class DefensiveUnitRef : EntityRef, ILevelRef
    {
        public float health;

        public float health_elite;

        public InternedString template_id;

        public InternedString elite_template_id;

        public int robot_shield_capacity;

        public float robot_shield_recovery_delay_sec;

        public float robot_shield_recovery_base_n;

        public DefensiveUnitTemplateRef template_ref;

        public DefensiveUnitTemplateRef elite_template_ref;

        public int level { get; set; }

        public override void CacheReference(IReference iReference)
        {
            base.CacheReference(iReference);
            // Both templates are looked up after the base stores the reference; GuardRef and
            // SentryGunRef read template_ref to answer is_stun.
            template_ref = iReference.Get<DefensiveUnitTemplateRef>(template_id);
            elite_template_ref = iReference.Get<DefensiveUnitTemplateRef>(elite_template_id);
        }
    }
}
