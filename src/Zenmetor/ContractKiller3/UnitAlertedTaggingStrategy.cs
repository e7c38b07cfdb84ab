/*
 * Puts the alert plate on units that shoot at the player. It removes the plate when the player
 * aims at them while standing still, when their health changes, or when their shield attention
 * becomes active. It subscribes to attention messages in Start and unsubscribes in Finish. It asks
 * the controller, so a shooter already tagged by a pointing strategy is left alone.
 */
using Zenmetor.Actor;

namespace Zenmetor.ContractKiller3
{
	public class UnitAlertedTaggingStrategy : TaggingStrategy, 
		MessageUnitAttention.ISubscriber
	{
		private UnitTagsController _tagsController;

		public UnitAlertedTaggingStrategy(HUD.UnitPlate.PlateType plateType, UnitTagsController tagsController, int priority) : base(plateType, priority)
		{
			_tagsController = tagsController;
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

		#region MessageUnitAttention.ISubscriber
		public virtual void OnUnitAttentionChanged(DestructibleActor actor, HUD.AttentionType type, bool active)
		{
			if (type == HUD.AttentionType.Shield)
			{
				if (active)
				{
					UntagAndRemove(actor);
				}
			}
		}
		#endregion

		#region UnitTagsController.Strategy

		public override void OnShooted(Unit unit)
		{
			if(!_tagsController.WasTaggedByPointingTaggingStrategy(unit))
				TagAndAdd(unit);
		}

		public override void OnAimingTo(DestructibleActor actor)
		{
			var isCovering = GameplayController.PlayerController.Protagonist.coveringBehaviour.IsCovering();
			var isMoving = GameplayController.PlayerController.IsPlayerMoving();

			// An aim clears the alert only when the player is neither in cover nor moving.
			if(!isCovering && !isMoving)
				UntagAndRemove(actor);
		}

		public override void OnHealthChanged(DestructibleActor actor)
		{
			// Any health change clears the alert, whatever the new value.
			UntagAndRemove(actor);
		}

		public override bool ShouldBeTargetted(DestructibleActor actor)
		{
			return actor is Unit;
		}

		#endregion
	}
}
