using Zenmetor.Actor;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
	/// <summary>
	/// Player health bar that also shows effect indicators. It binds to the first PlayerUnit whose
	/// health changes, reports that health to analytics, and hides itself during a stealth-sneak
	/// objective. Gameplay effects turn on the trap indicator, and permanent health changes also
	/// show the blocked-health slider.
	/// </summary>
	public class PlayerHealthInfo : UnitHealthInfo, GameplayEffectAppliedMessage.ISubscriber
	{
		public UISlider blockedHealthIndicator;
		public GameObject activatedTrapIndicator;

		protected override void Start()
		{
			// Both indicators start hidden and appear only when a matching gameplay effect is
			// applied.
			if( activatedTrapIndicator != null )
			{
				activatedTrapIndicator.SetActive(false);
			}

			if (blockedHealthIndicator != null)
			{
				blockedHealthIndicator.gameObject.SetActive(false);
			}

			base.Start();
			GameMessenger.Get<GameplayEffectAppliedMessage>().Subscribe(this);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			GameMessenger.Get<GameplayEffectAppliedMessage>().Unsubscribe(this);
		}

		public override void OnUnitHealthChanged(DestructibleActor actor)
		{
			if( GameplayController.ObjectiveController.Objective is ObjectiveStealthSneak )
			{
				gameObject.SetActive( false );
			}

			// No actor is set until a health message arrives, so the first PlayerUnit to report
			// becomes the tracked actor.
			if(_actor == null && actor is PlayerUnit)
				Init(actor);

			if (actor is PlayerUnit)
				Analytics.Calculator.SetCurrentPlayerHealth((int)actor.destructible.hp);

			base.OnUnitHealthChanged(actor);
		}

		public virtual void OnGameplayEffectApplied(GameplayEffect eff)
		{
			switch (eff.conf.type)
			{
				case GameplayEffectType.PermanentHealthChange:
					blockedHealthIndicator.value = (_actor.destructible.blockedHP * _actor.destructible.totalHP) / _actor.destructible.totalHP;
					activatedTrapIndicator.SetActive(true);
					blockedHealthIndicator.gameObject.SetActive(true);
					break;
				case GameplayEffectType.OneTimeHealthChange:
					// One-time health changes show only the trap indicator, not the blocked-health
					// slider.
					activatedTrapIndicator.SetActive(true);
					break;
				default:
					break;
			}
		}
	}
}
