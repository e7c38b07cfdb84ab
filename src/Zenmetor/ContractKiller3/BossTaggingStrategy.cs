/*
 * Tags boss units that are not invulnerable, driven by shield attention changes: when a shield
 * drops the actor is tagged, and when it rises the actor is untagged. Each tag of an actor that
 * passes ShouldBeTargetted also sends a boss-tagged message.
 */
using Zenmetor.Actor;

using Zenmetor.ContractKiller3.HUD;

namespace Zenmetor.ContractKiller3
{
	public class BossTaggingStrategy : PointingTaggingStrategy
	{
		public BossTaggingStrategy(UnitPlate.PlateType plateType, int priority) : base(plateType, priority)
		{
		}

		public override void OnUnitAttentionChanged(DestructibleActor actor, AttentionType type, bool active)
		{
			if (type == AttentionType.Shield)
			{
				if (!active)
					TagAndAdd(actor);
				else
					UntagAndRemoveIfNeeded(actor);
			}
		}

		public override bool ShouldBeTargetted(DestructibleActor actor)
		{
			var unit = actor as Unit;
			if (unit == null)
			{
				return false;
			}
			// Anything that is not a Unit, such as an explosive, is never a target here.
			return unit.IsBoss && !unit.destructible.IsInvulnerable();
		}

		protected override void TagAndAdd(DestructibleActor actor)
		{
			base.TagAndAdd(actor);
			if (ShouldBeTargetted(actor))
			{
				GameMessenger.Get<MessageBossTagged>().Send();
			}
		}
	}
}
