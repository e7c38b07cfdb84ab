/*
 * Recolors the timer icon, label and background when a time-decrease gameplay effect is applied.
 * Nothing in this class restores the original colors.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
	public class TimerReductionIndicator : MonoBehaviour, GameplayEffectAppliedMessage.ISubscriber
	{
		public UISprite timerIcon;
		public UILabel timerLabel;
		public UISprite timerBg;
		public Color bgActiveColor;
		public Color textActiveColor;

		private void Awake()
		{
			GameMessenger.Get<GameplayEffectAppliedMessage>().Subscribe(this);
		}

		private void OnDestroy()
		{
			GameMessenger.Get<GameplayEffectAppliedMessage>().Unsubscribe(this);
		}

		public void OnGameplayEffectApplied(GameplayEffect eff)
		{
			// Effects of any other type are ignored.
			if (eff.conf.type != GameplayEffectType.TimeDecrease)
			{
				return;
			}

			timerBg.color = bgActiveColor;
			timerIcon.color = textActiveColor;
			timerLabel.color = textActiveColor;
		}
	}
}
