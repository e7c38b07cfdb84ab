/*
 * Tags human units that are neither bosses nor invulnerable, and uses the shield attention signal
 * to add them to or drop them from that set.
 */
using Zenmetor.Destructible;
using Zenmetor.Actor;

namespace Zenmetor.ContractKiller3
{
    public class RegularHumanTaggingStrategy : PointingTaggingStrategy
    {
        public RegularHumanTaggingStrategy(HUD.UnitPlate.PlateType plateType, int priority) : base(plateType, priority)
        {

        }

        public override void OnUnitAttentionChanged(DestructibleActor actor, HUD.AttentionType type, bool active)
        {
            if (type == HUD.AttentionType.Shield)
            {
                // When shield attention turns off, the unit is tagged if it qualifies; when it
                // turns on, the unit is untagged once it fails ShouldBeTargetted.
                if (!active)
                {
                    TagAndAdd(actor);
                }
                else
                {
                    UntagAndRemoveIfNeeded(actor);
                }
            }
        }

        public override bool ShouldBeTargetted(DestructibleActor actor)
        {
            Unit unit = actor as Unit;
            if (unit == null)
            {
                return false;
            }

            return unit.IsHuman && !unit.IsBoss && !unit.destructible.IsInvulnerable();
        }
    }

}
