/*
 * Shows one clan level as a plate with XP progress and bonus indicators. Awake gathers every
 * ClanLevelPlateState child, inactive ones included. Init then pushes the level number and XP bar
 * values into all of them, and fills the indicator plates with what this level adds over the
 * previous one. UpdateState makes visible only the child whose state matches, so the same data
 * appears in the previous, current, next or later style.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class ClanLevelPlate : MonoBehaviour 
	{
        public enum State
		{
			None,
			Previous,
			Current,
			Next,
			Later,
		}

        public UIDragScrollView dragScrollView;
        public UIWidget widget;
        public Collider bcollider;
        public Transform plateCenter;
        public Transform cxpIndicatorPlaceCenter;

		public List<ClanPerkIndicatorPlate> indicatorPlates = new List<ClanPerkIndicatorPlate>();

		/// <summary>
		/// Filled once in Awake, so Init must come after Awake.
		/// </summary>
		private List<ClanLevelPlateState> _states = new List<ClanLevelPlateState>();
		private int _level;
		private State _currentState;

		private void Awake()
		{
			_states.AddRange(GetComponentsInChildren<ClanLevelPlateState>(true));
		}
		
		public void Init(int level)
		{
			_level = level;
			UpdateCurrentValues();
			InitBonusPlates();
		}

		public void UpdateCurrentValues()
		{
			foreach (var state in _states)
			{
				state.SetLevel(_level);
			}

			// Reference for the previous level, whose xp_req is where this level's bar starts.
			var clanLevel = Env.clan.rules.GetClanLevelRefByLevel(_level - 1);
			// With no previous level, the plate keeps its level labels but gets no XP values, and
			// its drag, widget and collider components are destroyed.
			if (clanLevel == null)
			{
                if (dragScrollView != null)
                {
                    Destroy(dragScrollView);
                }
                if (widget != null)
                {
                    Destroy(widget);
                }
                if (bcollider != null)
                {
                    Destroy(bcollider);
                }
                return;
			}

			long overallXp = clanLevel == null ? 0 : clanLevel.xp_req;
		    // Requires a reference for _level itself.
		    long xpThisLevelGoal = Env.clan.rules.GetClanLevelRefByLevel(_level).xp_req;

            long clanCXP = Env.clan.rules.GetClanXP();
            // we do not want negative XP display
		    long xp = (long)Mathf.Max(0, clanCXP - overallXp);

            // Bar span: with a previous requirement of 1000, this one of 2500 and clan XP of 1800,
            // the bar shows 800 / 1500.
            long xpLevelDelta = xpThisLevelGoal - overallXp;

            foreach (var state in _states)
            {
                state.SetXpBarValues(xp, xpLevelDelta);
            }
		}

		public void InitBonusPlates()
		{
			if (indicatorPlates == null || indicatorPlates.Count == 0)
			{
				return;
			}

			int plateIndex = 0;
			var prevClanLevel = Env.clan.rules.GetClanLevelRefByLevel(_level - 1);
			var clanLevel = Env.clan.rules.GetClanLevelRefByLevel(_level);

			// The bridge bonus takes the first indicator when this level raises the bridge limit;
			// with no previous level, the whole limit counts as the rise.
			long maxBridgesCount = clanLevel.maxBridgesCount;
			long prevLevelMaxBridgesCount = prevClanLevel == null ? 0 : prevClanLevel.maxBridgesCount;

			long bridgesDiff = maxBridgesCount - prevLevelMaxBridgesCount;
			if (bridgesDiff > 0)
			{
				indicatorPlates[plateIndex].gameObject.SetActive(true);
				indicatorPlates[plateIndex].SetupBonus(string.Format("+{0}", bridgesDiff), "LID_HINT_BRIGES_PERK");
				plateIndex++;
			}

			List<string> perks = Env.clan.rules.GetGameplayEffectsFromPerks();
			
			// The remaining indicators go to perk effects that have a prefab and whose value rises
			// at this level, stopping when indicators run out; unused indicators keep whatever
			// active state they had.
			foreach (var perk in perks)
			{
				if (plateIndex >= indicatorPlates.Count)
				{
					break;
				}

				var gameplayEffect = Env.play.reference.Get<GameplayEffectRef>(perk);
				
				if (string.IsNullOrEmpty(gameplayEffect.prefab))
				{
					continue;
				}

				// valuesByLevel is zero-based, so level L reads index L-1 and compares it with
				// L-2, or with 0 at level 1.
				float curValue = gameplayEffect.valuesByLevel[_level - 1];
				float prevValue = _level - 1 <= 0 ? 0 : gameplayEffect.valuesByLevel[_level - 2];
				// Values are fractions shown as percent: 0.05 rising to 0.08 gives +3%.
				float diffValue = (curValue - prevValue) * 100f;

				if (diffValue > 0)
				{
					indicatorPlates[plateIndex].gameObject.SetActive(true);
					indicatorPlates[plateIndex].SetupIcon(gameplayEffect.prefab);
					indicatorPlates[plateIndex].SetupBonus(string.Format("+{0:0.##}%", diffValue), gameplayEffect.lid_hint);
					plateIndex++;
				}
			}
		}

		public void UpdateState(State newState)
		{
			// _currentState starts as None, so the first call with any other state always applies.
			if (_currentState == newState)
			{
				return;
			}

			_currentState = newState;
			foreach (var state in _states)
			{
				state.gameObject.SetActive(state.state == _currentState);
			}
		}
	}
}
