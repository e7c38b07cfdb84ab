using Zenmetor.Actor;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Tags an aimed-at unit while it is invulnerable, and drops it when its shield attention ends
    /// and it no longer qualifies.
    /// </summary>
    public class ShieldTaggingStrategy : PointingTaggingStrategy
    {
        public ShieldTaggingStrategy(HUD.UnitPlate.PlateType plateType, int priority) : base(plateType, priority)
        {

        }

        public override void OnAimingTo(DestructibleActor actor)
        {
            // TagAndAdd still rejects actors that fail ShouldBeTargetted, so aiming at an
            // unshielded unit adds nothing.
            TagAndAdd(actor);
        }

        public override bool ShouldBeTargetted(DestructibleActor actor)
        {
            Unit unit = actor as Unit;
            if (unit == null)
            {
                return false;
            }

            return unit.destructible.IsInvulnerable();
        }

        public override void OnUnitAttentionChanged(DestructibleActor actor, HUD.AttentionType type, bool active)
        {
            if (type == HUD.AttentionType.Shield && !active)
            {
                // If the unit is still invulnerable when the signal arrives, it stays tagged.
                UntagAndRemoveIfNeeded(actor);
            }
        }
    }

}
