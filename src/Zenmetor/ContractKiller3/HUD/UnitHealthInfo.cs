/*
 * Fraction bar that shows the tracked actor's hp against its totalHP. It follows the
 * health-changed message, but only updates for the actor given to Init.
 */
using Zenmetor.Actor;
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
	public class UnitHealthInfo : FractionBar
		, MessageUnitHealthChanged.ISubscriber
	{
		protected DestructibleActor _actor;

		protected virtual void Start()
		{
			GameMessenger.Get<MessageUnitHealthChanged>().Subscribe(this);
		}

		protected virtual void OnDestroy()
		{
			GameMessenger.Get<MessageUnitHealthChanged>().Unsubscribe(this);
		}
		#region MessageUnitHealthChanged.ISubscriber
		public virtual void OnUnitHealthChanged(DestructibleActor actor)
		{
			// Messages about other actors are ignored, and nothing is shown before Init sets
			// _actor.
			if (actor == _actor)
				UpdateValue();
		}
		#endregion

		public virtual void Init(DestructibleActor actor)
		{
			_actor = actor;
			UpdateValue();

			if (Bar != null)
			{
				Bar.Reset();						// Forces tweening to target immediately; without, HealthBar will still be animating initial value
			}
		}

		public virtual void UpdateValue()
		{
			// Returns early on a missing actor or destructible, leaving the bar at its previous
			// value.
			if (_actor == null)
				return;
			if (_actor.destructible == null)
				return;

			SetValue(_actor.destructible.hp, _actor.destructible.totalHP);
		}
	}
}
