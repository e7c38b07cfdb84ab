/*
 * Base tagging strategy that tags an actor when the player aims at it while neither covering nor
 * moving, and whenever its health changes while hp stays above zero. A raised shield untags the
 * actor, and shots are ignored. It subscribes to attention messages on Start and drops every
 * subscription on Finish.
 */
using Zenmetor.Actor;
using Zenmetor.ContractKiller3.HUD;

namespace Zenmetor.ContractKiller3
{
	public abstract class PointingTaggingStrategy : TaggingStrategy
		, MessageUnitAttention.ISubscriber
	{
		public PointingTaggingStrategy(UnitPlate.PlateType plateType, int priority) : base(plateType, priority)
		{
		}

		public override void Start()
		{
			base.Start();
			GameMessenger.Get<MessageUnitAttention>().Subscribe(this);
		}

		public override void Finish()
		{
			GameMessenger.UnsubscribeFromAll(this);
			base.Finish();
		}

		public virtual void OnUnitAttentionChanged(DestructibleActor actor, AttentionType type, bool active)
		{
			if (type == AttentionType.Shield)
			{
				// Only a raised shield is handled here. BossTaggingStrategy overrides this to also
				// tag when the shield drops.
				if( active )
					UntagAndRemoveIfNeeded(actor);
			}
		}

		public override void OnShooted(Unit unit)
		{
		}

		public override void OnAimingTo(DestructibleActor actor)
		{
			bool isCovering = GameplayController.PlayerController.Protagonist.coveringBehaviour.IsCovering();
			bool isPlayerMoving = GameplayController.PlayerController.IsPlayerMoving();
			if (!isCovering && !isPlayerMoving)
			{
				TagAndAdd(actor);		
			}
		}

		public override void OnHealthChanged(DestructibleActor actor)
		{
			// An actor whose hp has dropped to zero or below is not tagged again.
			if (actor.destructible.hp > 0)
			{
				TagAndAdd(actor);
			}
		}
	}
}
