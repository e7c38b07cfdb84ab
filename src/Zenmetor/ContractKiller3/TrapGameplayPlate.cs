/*
 * Shows one trap inside one of four state sub-plates. SetState hides all of them, picks one by
 * state and fills it with the trap's description, level, first effect value and icon. The effect
 * text comes from the gameplay effect's per-level value table.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3
{
	public class TrapGameplayPlate : MonoBehaviour 
	{
		public TrapStatePlate disabledState;
		public TrapStatePlate deactivateState;
		public TrapStatePlate avoidedState;
		public TrapStatePlate activatedState;

        public void SetState(State state, StoreItemRef trapStoreItemRef, TrapRef trapRef, int level)
		{
			disabledState.gameObject.SetActive(false);
			deactivateState.gameObject.SetActive(false);
			avoidedState.gameObject.SetActive(false);
			activatedState.gameObject.SetActive(false);

			TrapStatePlate plateForState;

			switch(state)
			{
			case State.ACTIVATED:
				plateForState = activatedState;
				break;
			case State.AVOIDED:
				plateForState = avoidedState;
				break;
			case State.DEACTIVATED:
				plateForState = deactivateState;
				break;
			// DISABLED and any other value fall back to the disabled plate.
			default:
				plateForState = disabledState;
				break;
			}

			plateForState.gameObject.SetActive(true);
			UpdatePlate(plateForState, trapStoreItemRef, trapRef, level);
		}

        public enum State
		{
			DISABLED,
			DEACTIVATED,
			AVOIDED,
			ACTIVATED
		}

		private void UpdatePlate(TrapStatePlate statePlate, StoreItemRef trapStoreItemRef, TrapRef trapRef, int level)
		{
			statePlate.descriptionLabel.nonLocalizedText = Localization.Strings.GetString(trapRef.lid_description_for_enemy);
			statePlate.levelLabel.nonLocalizedText =  Localization.Strings.GetString("LID_LEVEL") + " " + level;
			// Only the trap's first gameplay effect is shown.
			statePlate.effectLabel.nonLocalizedText = GetEffectValueByString(trapRef.gameplayEffects[0], level);
			statePlate.itemIcon.gameObject.SetActive(true);
			UIUtil.InitItemIconWithStoreItem(statePlate.itemIcon, trapStoreItemRef);
		}

		private string GetEffectValueByString(string gameplayEffectId, int level)
		{
			GameplayEffectRef gameplayRef = Env.play.reference.Get<GameplayEffectRef>((InternedString)gameplayEffectId);

			float value = 0;

			// A level of 0 or below gives 0, and levels past the table end use the last entry.
			// With values [5, 10, 15], level 2 gives 10 and level 5 gives 15.
			if (level > 0)
			{
				if(level > gameplayRef.valuesByLevel.Count)
				{
					value = gameplayRef.valuesByLevel[gameplayRef.valuesByLevel.Count - 1];
				}
				else
				{
					value = gameplayRef.valuesByLevel[level - 1];
				}
			}
				
			// Relative effects print as a percentage with at least two digits, so 0.05 becomes "-
			// 05%". Absolute effects print the value followed by the localised parameter name.
			string effectValue = "- " + ( gameplayRef.relative ? string.Format("{0:00}%", value * 100f) : value + " " + Localization.Strings.GetString(gameplayRef.lid_parameter));

			return effectValue;
		}
	}
}
