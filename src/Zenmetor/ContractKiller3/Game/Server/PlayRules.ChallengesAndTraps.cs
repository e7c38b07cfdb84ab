/*
 * Game rules for several features that share the rule object's `gameState`, `reference` data and
 * `consts`: mission double-reward and free-item offers, currency conversion, daily challenge
 * duels, subscription currency caps, clan push messages, prize grants, trap levels and a one-time
 * rate-me prize. Offer cooldowns are kept as watchdog items keyed by the offer id. A double reward
 * is earned through `SaveDoubleRewardCVAMission` and paid later by `GiveCVADoubleMissionReward`. A
 * duel runs in the order `CreateChallengeDuelData`, `StartChallengeDuel`, `GetDropForChallenge`,
 * `FinishChallengeDuel`. Trap evolution reads the step for the current level before raising it.
 */
using System;
using System.Collections.Generic;
using Zenmetor;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public partial class PlayRules : IItemVendor
	{
		/// <summary>
		/// Nested singleton logger whose only setup is its logger name.
		/// </summary>
		public class Logger : LoggerSingleton<Logger>
		{
			public Logger() : base()
			{
				SetLoggerName("GlobalLogger.PlayRules");
			}
		}

		/// <summary>
		/// Push message limits read from reference data; Timeout is filled in minutes.
		/// </summary>
		public struct ClanPushNotificationSettings
		{
			public int MessageLength;
			public int Timeout;
			public int HCCost;
		}

		/// <summary>
		/// Returns the first success offer for the mission's type, or null when the mission is
		/// unknown, is a `PVPWalledGardenBotRef`, has `block_cva` set, or no offer is available.
		/// </summary>
		public CVAOfferRef GetDoubleMissionRewardCVAOffer(string missionId)
		{
			MissionRef missionRef = reference.Get<MissionRef>(missionId);
			if (missionRef != null && !(missionRef is PVPWalledGardenBotRef) && !missionRef.block_cva)
			{
				List<CVAMissionDoubleRewardRef> availableMissionDoubleRewardOffers = GetAvailableMissionDoubleRewardOffers(CVAMissionResultType.Success, 1, missionRef.mission_type.ToString());
				return (availableMissionDoubleRewardOffers == null || availableMissionDoubleRewardOffers.Count <= 0) ? null : availableMissionDoubleRewardOffers[0];
			}
			return null;
		}

		/// <summary>
		/// The offer can be taken only while no watchdog item exists for its id;
		/// `GiveFreeItemsReward` creates that item as a cooldown.
		/// </summary>
		public CVAOfferRef GetFreeItemsCVAOffer()
		{
			CVAFreeItemsRef freeItemsOffer = reference.Get<CVAFreeItemsRef>(RefUtils.GetString(reference, "free_items_cva_offer_id"));
			if (GetWatchdogItem((string)freeItemsOffer.id) == null)
			{
				return freeItemsOffer;
			}
			return null;
		}

		/// <summary>
		/// Returns when the cooldown ends, or `currentTime` when there is no cooldown, meaning the
		/// offer is available now.
		/// </summary>
		public DateTime GetFreeItemsCVAOfferAvailableTime(DateTime currentTime)
		{
			CVAFreeItemsRef freeItemsOffer = reference.Get<CVAFreeItemsRef>(RefUtils.GetString(reference, "free_items_cva_offer_id"));
			WatchdogItem watchdogItem = GetWatchdogItem((string)freeItemsOffer.id);
			if (watchdogItem != null)
			{
				return watchdogItem.ExpirationTime;
			}
			return currentTime;
		}

		/// <summary>
		/// A cooldown is set only for a positive period, e.g. 24 hours claimed at noon expires at
		/// noon the next day; one unit of the reward item is always granted.
		/// </summary>
		public void GiveFreeItemsReward(CVAFreeItemsRef offer, DateTime currentTime)
		{
			if (offer.periodInHours > 0f)
			{
				AddWatchdogItem((string)offer.id, currentTime.AddHours(offer.periodInHours));
			}
			AddCountable(offer.rewardItemId, 1L);
		}

		/// <summary>
		/// Records a double reward only for the last played mission once it is completed and has an
		/// offer. The saved id is what `GiveCVADoubleMissionReward` later pays out.
		/// </summary>
		public bool SaveDoubleRewardCVAMission(string missionId, DateTime completeTime)
		{
			if (gameState.LastPlayedMissionID == missionId && IsMissionCompleted(missionId))
			{
				CVAOfferRef doubleRewardOffer = GetDoubleMissionRewardCVAOffer(missionId);
				if (doubleRewardOffer != null)
				{
					if (doubleRewardOffer.periodInHours > 0f)
					{
						AddWatchdogItem((string)doubleRewardOffer.id, completeTime.AddHours(doubleRewardOffer.periodInHours));
					}
					gameState.doubleRewardCVAMissions.Add(missionId);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Adds each currency entry of the reward; a null reward or null currency list grants
		/// nothing.
		/// </summary>
		public void GiveCurrenciesFromReward(RewardRef reward, EventSource eventSource)
		{
			if (reward != null && reward.currencies != null)
			{
				for (int i = 0; i < reward.currencies.Count; i++)
				{
					CurrencyAmount currencyAmount = reward.currencies[i];
					AddCurrency(currencyAmount.amount, currencyAmount.currencyId, eventSource, true);
				}
			}
		}

		/// <summary>
		/// Pays the mission's win reward currencies a second time, then removes the saved id, so
		/// one save pays out once. The id is removed even when the mission is missing or blocked
		/// and nothing is paid.
		/// </summary>
		public virtual void GiveCVADoubleMissionReward(string missionId)
		{
			if (gameState.doubleRewardCVAMissions != null && !gameState.doubleRewardCVAMissions.Contains(missionId))
			{
				return;
			}
			MissionRef missionRef = reference.Find<MissionRef>(missionId);
			if (missionRef != null && !missionRef.block_cva)
			{
				RewardRef reward = reference.Find<RewardRef>(missionRef.reward_id_win);
				GiveCurrenciesFromReward(reward, EventSource.CVA);
			}
			gameState.doubleRewardCVAMissions.Remove(missionId);
		}

		/// <summary>
		/// A conversion exists when a matching `ConversionRef` is found; converting from the time
		/// currency also needs more than one point on its curve, since `GetConvertedTimePrice`
		/// interpolates between points.
		/// </summary>
		public bool IsConvertionAvailable(string fromCurrency, string toCurrency, long val)
		{
			ConversionRef conversionRef = GetConversionRef(fromCurrency, toCurrency);
			return conversionRef != null && ((InternedString)fromCurrency != GetCurrencyRules().GetTimeCurrency().id || conversionRef.points.Count > 1);
		}

		/// <summary>
		/// Piecewise linear lookup on the time conversion curve: it walks points until one has
		/// value above `val`. For the first point the lower bound is a fresh default Point, and
		/// past the last point the last two points extrapolate. E.g. points (0,0), (60,10),
		/// (300,30) with val 120 stop at (300,30) with (60,10) below, giving ceil(20/240*60+10) =
		/// 15.
		/// </summary>
		public long GetConvertedTimePrice(int val)
		{
			CurrencyRef timeCurrency = GetCurrencyRules().GetTimeCurrency();
			string timeConversionCurrency = GetCurrencyRules().GetTimeConversionCurrency();
			ConversionRef conversionRef = GetConversionRef((string)timeCurrency.id, timeConversionCurrency);
			ConversionRef.Point previousPoint = null;
			ConversionRef.Point point = new ConversionRef.Point();
			for (int i = 0; i < conversionRef.points.Count; i++)
			{
				previousPoint = point;
				point = conversionRef.points[i];
				if (point.value > val)
				{
					break;
				}
			}
			long price = (int)Math.Ceiling((double)((float)(point.result - previousPoint.result) / (float)(point.value - previousPoint.value) * (val - previousPoint.value) + previousPoint.result));
			return price;
		}

		/// <summary>
		/// Computes val * from money coeff / to money coeff / inflation * premium modifier, rounded
		/// up. E.g. 100 with coeffs 2 and 4, inflation 1.25 and premium 1.5 gives 100*2/4/1.25*1.5
		/// = 60.
		/// </summary>
		public long GetConvertedValue(string fromCurrencyId, TierCoefficientsRef coeffs, string toCurrencyId, long val)
		{
			ConversionRef conversionRef = GetConversionRef(fromCurrencyId, toCurrencyId);
			double inflationRatio = 1.0;
			// Inflation stays 1 when there are no coefficients or none for the source currency.
			if (coeffs.inflationCoefficients != null)
			{
				CurrencyConversionRatio currencyConversionRatio = coeffs.inflationCoefficients.Find((CurrencyConversionRatio c) => c.currencyId == fromCurrencyId);
				if (currencyConversionRatio != null)
				{
					inflationRatio = currencyConversionRatio.ratio;
				}
			}
			CurrencyRef fromCurrencyRef = reference.Get<CurrencyRef>(fromCurrencyId);
			CurrencyRef toCurrencyRef = reference.Get<CurrencyRef>(toCurrencyId);
			double result = val;
			result *= fromCurrencyRef.Get_money_coeff();
			result /= toCurrencyRef.Get_money_coeff();
			result /= inflationRatio;
			result *= conversionRef.Get_premium_modifier();
			return (int)Math.Ceiling(result);
		}

		/// <summary>
		/// First reference entry matching both currency types, or null.
		/// </summary>
		private ConversionRef GetConversionRef(string fromCurrency, string toCurrency)
		{
			return reference.GetAll<ConversionRef>().Find((ConversionRef r) => r.from_type == fromCurrency && r.to_type == toCurrency);
		}

		public void ResetEndlessModeRewardIndex()
		{
			gameState.endlessModeCurrentRewardIndex = -1;
		}

		/// <summary>
		/// The challenge day is updated first so a new day resets the daily count before the limit
		/// check. A non-empty mailId is rejected once that mail has already been revenged.
		/// </summary>
		public bool CanStartChallenge(string mailId, DateTime startTime, DateTime serverTime)
		{
			UpdateChallengesDay(startTime, serverTime);
			RevengedMailData revengedMailData = null;
			if (!string.IsNullOrEmpty(mailId))
			{
				revengedMailData = gameState.ChallengeRevengedMails.Find((RevengedMailData m) => m.Id == mailId);
			}
			return gameState.PlayerData.EnergyBars >= consts.challengeEnergyCost && gameState.PlayerData.ChallengesTodayCount < consts.challengePerDay && revengedMailData == null;
		}

		/// <summary>
		/// Both times are shifted forward by the refresh offset and cut to midnight, so the day
		/// turns at midnight minus the offset; with offset 3, 21:00 already counts as the next day.
		/// Day comparisons use day-of-year only.
		/// </summary>
		public void UpdateChallengesDay(DateTime startTime, DateTime serverTime)
		{
			DateTime lastChallengesDay = startTime + new TimeSpan(consts.challengeRefreshHoursOffset, 0, 0);
			lastChallengesDay = new DateTime(lastChallengesDay.Year, lastChallengesDay.Month, lastChallengesDay.Day, 0, 0, 0);
			DateTime lastChallengesToday = serverTime + new TimeSpan(consts.challengeRefreshHoursOffset, 0, 0);
			lastChallengesToday = new DateTime(lastChallengesToday.Year, lastChallengesToday.Month, lastChallengesToday.Day, 0, 0, 0);
			int dayOfYear = lastChallengesDay.AddDays(-1.0).DayOfYear;
			int dayOfYear2 = lastChallengesDay.DayOfYear;
			int dayOfYear3 = lastChallengesToday.DayOfYear;
			int dayOfYear4 = gameState.PlayerData.ChallengesDay.DayOfYear;
			// Start time is one day ahead of the server while the stored day is still the server's
			// day: the count resets and the day advances to the start day.
			if (dayOfYear == dayOfYear3 && dayOfYear2 != dayOfYear4 && dayOfYear3 == dayOfYear4)
			{
				RefreshChallenges(lastChallengesDay);
			}
			else if (lastChallengesToday > gameState.PlayerData.ChallengesDay)
			{
				RefreshChallenges(lastChallengesToday);
			}
			else
			{
				// No new day has started; the stored day is set without resetting the count.
				gameState.PlayerData.ChallengesDay = lastChallengesDay;
			}
		}

		/// <summary>
		/// Replaces any active duel; the base tier is kept so the drop uses the tier from the start
		/// of the duel.
		/// </summary>
		public void CreateChallengeDuelData(string opponentId, float baseTier)
		{
			GameState gameState = this.gameState;
			ChallengeDuelData challengeDuelData = new ChallengeDuelData();
			challengeDuelData.opponentId = opponentId;
			challengeDuelData.baseTierOnStartDuel = baseTier;
			gameState.ActiveChallengeDuelData = challengeDuelData;
		}

		/// <summary>
		/// Needs `CreateChallengeDuelData` first. It spends energy and counts the challenge without
		/// checking `CanStartChallenge`.
		/// </summary>
		public void StartChallengeDuel(string mailID, DateTime startTime)
		{
			gameState.ActiveChallengeDuelData.revengeMailId = mailID;
			ConsumeEnergy(consts.challengeEnergyCost, startTime);
			gameState.PlayerData.ChallengesTodayCount++;
		}

		/// <summary>
		/// Defaults when reference keys are missing are 2 points for a win and 0 for a loss.
		/// </summary>
		public int GetChallengeDuelVictoryPointsCount(bool win)
		{
			return (!win) ? RefUtils.GetIntOrDefault(reference, "vp_lose_challenge", 0) : RefUtils.GetIntOrDefault(reference, "vp_win_challenge", 2);
		}

		/// <summary>
		/// A won revenge duel stores the mail id, so `CanStartChallenge` refuses that mail
		/// afterwards. Points and drops are applied for every outcome, and the active duel is
		/// cleared at the end.
		/// </summary>
		public void FinishChallengeDuel(RewardData reward, List<StoreItemRef> droppedStoreItems, DateTime now)
		{
			if (reward.Win && !string.IsNullOrEmpty(gameState.ActiveChallengeDuelData.revengeMailId))
			{
				gameState.ChallengeRevengedMails.Add(new RevengedMailData
				{
					Id = gameState.ActiveChallengeDuelData.revengeMailId
				});
			}
			AddPVPWinPoints(reward.VictoryPoints);
			foreach (StoreItemRef droppedStoreItem in droppedStoreItems)
			{
				_storeRules.AddStoreItemGeneric(droppedStoreItem, false, true, EventSource.Game);
			}
			gameState.ActiveChallengeDuelData = null;
		}

		/// <summary>
		/// Must run before `FinishChallengeDuel`, which clears the duel data; a loss or no active
		/// duel yields an empty list.
		/// </summary>
		public List<StoreItemRef> GetDropForChallenge(bool win)
		{
			if (win && gameState.ActiveChallengeDuelData != null)
			{
				return GenerateDrop(GetChallengeDropGroup(gameState.ActiveChallengeDuelData.baseTierOnStartDuel));
			}
			return new List<StoreItemRef>();
		}

		/// <summary>
		/// Empty string when no rewards entry matches the tier.
		/// </summary>
		public string GetChallengeDropGroup(float tier)
		{
			string result = string.Empty;
			ChallengeRewardsRef challengeRewardRef = GetChallengeRewardRef(tier);
			if (challengeRewardRef != null)
			{
				result = challengeRewardRef.Get_dropGroup_id();
			}
			return result;
		}

		/// <summary>
		/// Matches `base_tier` by exact float equality; the first match wins.
		/// </summary>
		private ChallengeRewardsRef GetChallengeRewardRef(float tier)
		{
			List<ChallengeRewardsRef> all = reference.GetAll<ChallengeRewardsRef>();
			if (all != null)
			{
				return all.Find((ChallengeRewardsRef d) => d.base_tier == tier);
			}
			return null;
		}

		private void RefreshChallenges(DateTime dayChallenge)
		{
			RefreshChallengesCountToday();
			gameState.PlayerData.ChallengesDay = dayChallenge;
		}

		public void RefreshChallengesCountToday()
		{
			gameState.PlayerData.ChallengesTodayCount = 0;
		}

		/// <summary>
		/// Adds the skin, notifies the callback receiver, and sends an item-source analytics event
		/// only when asked.
		/// </summary>
		public void AddBoughtBodySkin(StoreItemRef storeItem, bool withAnalytic, EventSource eventSource, string sourceOverride)
		{
			string bodySkinId = (string)storeItem.item.id;
			gameState.Inventory.AddBodySkin(bodySkinId);
			_callbackReceiver.OnAddBodySkin(bodySkinId);
			if (withAnalytic)
			{
				Env.gameAnalytics.ECO__ITEM_SOURCE(storeItem, eventSource, sourceOverride, null, null);
			}
		}

		/// <summary>
		/// State, reference data and constants every rule here reads; they are settable only inside
		/// the class.
		/// </summary>
		public GameState gameState
		{
			get;
			private set;
		}

		public IReference reference
		{
			get;
			private set;
		}

		public PlayRulesConsts consts
		{
			get;
			private set;
		}

		/// <summary>
		/// Caps subscription currency grants at a total per period, with defaults of 6840 per 28
		/// days. Before any grant, only the single amount is checked. A start time later than now
		/// refuses the grant. After the first period, the allowance grows with each started period:
		/// 30 days of a 28-day period counts as 2 periods, a cap of 13680 for the running total.
		/// </summary>
		public bool CanAddHCBySubs(int amount, DateTime now)
		{
			long totalPerPeriod = RefUtils.GetIntOrDefault(reference, "SubsCurrencyTotalPerPeriod", 6840);
			if (!gameState.SubsStartHcAddTime.HasValue)
			{
				return totalPerPeriod >= amount;
			}
			DateTime startTime = gameState.SubsStartHcAddTime.Value.ToLocalTime();
			DateTime currentTime = now.ToLocalTime();
			if (startTime > currentTime)
			{
				return false;
			}
			int periodDays = RefUtils.GetIntOrDefault(reference, "SubsPeriod", 28);
			int daysPassed = (int)(currentTime - startTime).TotalDays;
			if (daysPassed < periodDays)
			{
				return gameState.SubsHcTotalAmount + amount <= totalPerPeriod;
			}
			int periodsCount = daysPassed / periodDays;
			if (daysPassed % periodDays != 0)
			{
				periodsCount++;
			}
			return periodsCount * totalPerPeriod >= gameState.SubsHcTotalAmount + amount;
		}

		/// <summary>
		/// Grants without a cap check and sets the period start on the first grant; callers use
		/// `CanAddHCBySubs` beforehand.
		/// </summary>
		public virtual void AddHCBySubs(int amount, DateTime now)
		{
			if (!gameState.SubsStartHcAddTime.HasValue)
			{
				gameState.SubsStartHcAddTime = now;
			}
			gameState.SubsHcTotalAmount += amount;
			AddCurrency(amount, GetCurrencyRules().GetSubscribersCurrency(), EventSource.Cheat, true);
		}

		/// <summary>
		/// Defaults are 128 characters, 60 minutes and a cost of 5.
		/// </summary>
		public ClanPushNotificationSettings GetClanPushNotificationSettings()
		{
			int messageLength = RefUtils.GetIntOrDefault(reference, "clan_push_notification_message_length", 128);
			int timeoutMinutes = RefUtils.GetIntOrDefault(reference, "clan_push_notification_timeout_minutes", 60);
			int hcCost = RefUtils.GetIntOrDefault(reference, "clan_push_notification_hc_cost", 5);
			return new ClanPushNotificationSettings
			{
				MessageLength = messageLength,
				Timeout = timeoutMinutes,
				HCCost = hcCost
			};
		}

		/// <summary>
		/// Checks run in order: cooldown, non-empty text, length, then funds. With timeout 60 and
		/// the last push at 10:00, 10:30 is rejected while 11:00 is allowed.
		/// </summary>
		public bool IsPushMessageValid(string message, DateTime time)
		{
			ClanPushNotificationSettings clanPushNotificationSettings = GetClanPushNotificationSettings();
			if (clanPushNotificationSettings.Timeout > 0 && gameState.lastPushNotificationTime + TimeSpan.FromMinutes(clanPushNotificationSettings.Timeout) > time)
			{
				return false;
			}
			if (string.IsNullOrEmpty(message))
			{
				return false;
			}
			if (message.Length > clanPushNotificationSettings.MessageLength)
			{
				return false;
			}
			if (!HasEnoughCurrency(GetCurrencyRules().GetClanPushCurrency(), clanPushNotificationSettings.HCCost))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Revalidates and silently does nothing when the message is invalid. Stamping the time
		/// starts the next cooldown.
		/// </summary>
		public void ConsumeResourcesForPushNotificationMessage(string message, DateTime time)
		{
			if (IsPushMessageValid(message, time))
			{
				ClanPushNotificationSettings clanPushNotificationSettings = GetClanPushNotificationSettings();
				ConsumeCurrency(GetCurrencyRules().GetClanPushCurrency(), clanPushNotificationSettings.HCCost, false);
				gameState.lastPushNotificationTime = time;
			}
		}

		/// <summary>
		/// Each reward id is looked up as a store item and granted with `EventSource.None`.
		/// </summary>
		public void GivePrizeRewards(List<RewardEventBody> rewards)
		{
			foreach (RewardEventBody reward in rewards)
			{
				foreach (string rewardId in reward.rewardIds)
				{
					StoreItemRef storeItemRef = reference.Get<StoreItemRef>(rewardId);
					_storeRules.AddStoreItemGeneric(storeItemRef, false, true, EventSource.None);
				}
			}
		}

		/// <summary>
		/// Traps with no level entry report level 0.
		/// </summary>
		public int GetTrapLevel(TrapRef trapRef)
		{
			int value = 0;
			return gameState.trapLevels.TryGetValue((string)trapRef.id, out value) ? value : 0;
		}

		/// <summary>
		/// The evolve step is read at the current level before the level rises, and that step's
		/// item count is then removed from inventory.
		/// </summary>
		public void EvolveTrap(TrapRef trapRef)
		{
			EvolveRef evolveRef = GetEvolveRef(trapRef);
			AddTrapLevel(trapRef);
			RemoveTrap(trapRef, evolveRef.Get_itemsCount());
		}

		/// <summary>
		/// Level 0 is treated as 1, and evolves[level-1] is used, clamped to the last entry; with 3
		/// evolves, level 5 uses evolves[2].
		/// </summary>
		public EvolveRef GetEvolveRef(TrapRef trapRef)
		{
			int level = GetTrapLevel(trapRef);
			if (level == 0)
			{
				level = 1;
			}
			string id = ((level - 1 < trapRef.evolves.Count) ? trapRef.evolves[level - 1] : trapRef.evolves[trapRef.evolves.Count - 1]);
			return reference.Get<EvolveRef>(id);
		}

		/// <summary>
		/// A new trap starts at level 1, and levels are capped at evolves count plus one, so 3
		/// evolves give a maximum of 4.
		/// </summary>
		public void AddTrapLevel(TrapRef trapRef)
		{
			string id = (string)trapRef.id;
			if (gameState.trapLevels.ContainsKey(id))
			{
				gameState.trapLevels[id]++;
			}
			else
			{
				gameState.trapLevels[id] = 1;
			}
			if (gameState.trapLevels[id] > trapRef.evolves.Count + 1)
			{
				gameState.trapLevels[id] = trapRef.evolves.Count + 1;
			}
			_callbackReceiver.OnTrapLevelsChanged(gameState.trapLevels);
		}

		public int GetTrapCount(TrapRef trapRef)
		{
			return gameState.Inventory.GetTrapCount(trapRef);
		}

		/// <summary>
		/// The first acquisition of a trap sets its level to 1 before adding it to inventory.
		/// </summary>
		public void AddTrap(TrapRef trapRef, int count)
		{
			if (!gameState.trapLevels.ContainsKey((string)trapRef.id))
			{
				AddTrapLevel(trapRef);
			}
			gameState.Inventory.AddTrap(trapRef, count);
			_callbackReceiver.OnAddTrap((string)trapRef.id);
		}

		public void RemoveTrap(TrapRef trapRef, int count)
		{
			gameState.Inventory.RemoveTrap(trapRef, count);
		}

		/// <summary>
		/// Pays only when the prize is positive and the player has not rated or denied; the flag is
		/// set either way, so later calls pay nothing.
		/// </summary>
		public virtual void IncentivizedRateMe()
		{
			if (consts.prizedRateMeValue > 0 && !gameState.RatedOrDenied)
			{
				AddCurrency(consts.prizedRateMeValue, GetCurrencyRules().GetRateMeCurrency(), EventSource.RateMe, true);
			}
			gameState.RatedOrDenied = true;
		}
	}
}
