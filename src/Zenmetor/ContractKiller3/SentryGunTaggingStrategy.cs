/*
 * Qualifies every Unit that is not human, and rejects actors that are not Units.
 */
using Zenmetor.Destructible;
using Zenmetor.Actor;

namespace Zenmetor.ContractKiller3
{
    public class SentryGunTaggingStrategy : PointingTaggingStrategy
    {
        public SentryGunTaggingStrategy(HUD.UnitPlate.PlateType plateType, int priority) : base(plateType, priority)
        {

        }

        public override bool ShouldBeTargetted(DestructibleActor actor)
        {
            Unit unit = actor as Unit;
            if (unit == null)
            {
                return false;
            }

            return !unit.IsHuman;
        }
    }

}
