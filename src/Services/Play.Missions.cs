/*
 * Runs the client side of missions, PVE and PVP duels, synchronous PVP matches and VIP event
 * reward checks on a partial Play service. Each flow sends a server command and applies the
 * matching local rules change inside the response callback, so local game state follows the
 * server's acknowledgement. Starting a flow clears the stored CVA offer id, sets the
 * GameplayRunning flag and pauses help notifications; the finishing flow resumes notifications and
 * may store a new offer id when a rewarded video is ready. Found opponents are kept in
 * _lastDuelOpponentStats, and the VIP reward check sets _checkVIPEventCommandInProgress until its
 * response has queued and shown every reward dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.AOps;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using static Zenmetor.ContractKiller3.GameplayController;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.PackagesExtensions.AOps;
using UnityEngine;

namespace Services
{
	public partial class Play : Service, IUserLevelProvider, IClanInventoryListener, IPlayRulesCallbackReceiver
	{
		public void StartMission(string id)
		{
			// Notifications stay paused until FinishMission's response callback resumes them.
			Env.helpShift.PauseDisplayNotifications();

			// Clears any offer id saved by an earlier finish, so a stale offer can't carry into
			// this mission.
			PlayerPrefs.SetString(CVA_OFFER_ID, string.Empty);

			Env.flags.Set(EnvFlags.GameplayRunning);

			// rules.StartMission runs only once the server has answered, using server time rather
			// than the device clock.
			Env.cgs.SendCmd_startMission(new Cmd_startMission.Request.Parameters { missionID = id }, response =>
			{
				rules.StartMission(id, Env.serverTime.UtcNow);

				var missionRef = reference.Get<MissionRef>(id);

				// Walled garden bot missions change energy here, so listeners get the new energy
				// bar value.
				if (missionRef is PVPWalledGardenBotRef)
				{
					GameMessenger.Get<MessageEnergyChanged>().Send(rules.gameState.PlayerData.EnergyBars);
				}

				// The analytics event is picked by the current PrototypeGame mission; a null
				// mission counts as non-PVP.
				if (PrototypeGame.Mission != null && PrototypeGame.Mission.IsPVP)
				{
					Env.gameAnalytics.PROG__MISSION_STARTED__PVP(0);
				}
				else
				{
					Env.gameAnalytics.PROG__MISSION_STARTED();
				}
			});
		}

		public void FinishMission(MissionResult missionResult)
		{
			// These static flags reset the post-mission UI state before the server answers.
			Env.staticData.LastMissionCompleted = missionResult.win;
			Env.staticData.MapChangesShowed = false;
			Env.staticData.RateMeShowed = false;

			DialogWait.ShowModal();

			ObjectiveResult objectiveResult = GameplayController.ObjectiveController.Objective.Result;
			// The objective result is saved as its integer enum value so it can be read back
			// later.
			PlayerPrefs.SetInt("LastMissionObjectiveResult", (int)objectiveResult);
			bool playerForfeitGame;

			playerForfeitGame = objectiveResult == ObjectiveResult.Forfeit;

			// The offer depends on the win flag; a null offer means no video offer for this
			// result.
			var cvaOffer = rules.GetCVAOffer(missionResult.win);
			bool shouldntShowVideoReward = TutorialProps.InProgress || (TutorialProps.EliteModeTutorialInProgress && !Env.eliteModeTutorial.CanShowDialogs);

			bool isOfferVideoAvailable = !shouldntShowVideoReward && !playerForfeitGame && cvaOffer != null;
			isOfferVideoAvailable = isOfferVideoAvailable && Env.videoAds != null && Env.videoAds.IsAdColonyVideoAvailableByZone(Env.ids.FindEndPointZoneId(cvaOffer.adColonyZoneIds));

			// This final assignment decides the flag: the offer must exist, the player must not
			// have forfeited, and an ad must be preloaded for the first zone id whose text
			// contains the lowercase environment name (FirstOrDefault yields null if none
			// matches).
			isOfferVideoAvailable = !playerForfeitGame && cvaOffer != null && AAds_Wrapper.Instance.IsVideoAdPreloaded(cvaOffer.adColonyZoneIds.Where(x => x.Contains(Env.ids.envName.ToString().ToLower())).FirstOrDefault());

			Env.cgs.SendCmd_finishMission(new Cmd_finishMission.Request.Parameters { result = missionResult, isOfferVideoAvailaible = isOfferVideoAvailable }, response =>
			{

				// Server time is updated before the completion handler runs, so that handler sees
				// the new time.
				Env.serverTime.UpdateServerTime(response.serverTime);
				// The response's win flag is overwritten with the client's result before it is
				// passed on.
				response.win = missionResult.win;
				OnFinishMissionCommandComplete(response, isOfferVideoAvailable, missionResult.armorSufferedDamage);

				// The offer id is saved only after a successful response, and only when the video
				// was reported as available.
				if (isOfferVideoAvailable) PlayerPrefs.SetString(CVA_OFFER_ID, cvaOffer.id);

                Env.helpShift.ResumeDisplayNotifications();
			});
		}

		/// <summary>
		/// Asks the server for a walled garden opponent, charges the search price once it answers,
		/// then builds the opponent's stats on the client and passes them to Done.
		/// </summary>
		public void FindWGOpponent(string currency, long price, bool withConversion, Action<OpponentStatsPVP> Done)
		{
			Env.cgs.SendCmd_findWGOpponent(() =>
			{
				rules.ConsumeCurrency(currency, price, withConversion);
				Env.gameAnalytics.ECO__CURRENCY_SINK(price, currency, Analytics.SINK_REASON.PVP_OPPONENT);

				// An empty id is passed because the walled garden opponent is a local bot, not a
				// server player.
				rules.ProcessFindingOpponent(string.Empty);

				var bot = Env.play.rules.GetCurrentWalledGardenBot();
				var opponentStats = Env.play.rules.CreateWalledGardenOpponent(bot);
				opponentStats.name = Env.play.GetPVPWalledGardenBotName(bot);

				var assaultId = PlayRulesTutorial.GetAssaultWeaponId(Env.play.rules.reference);
				// The bot's weapons come from the "initial" game state reference, not from the
				// player's inventory.
				GameStateRef refGameState = Env.play.reference.Get<GameStateRef>("initial");

				opponentStats.weapons = refGameState.GetWeapons().ToList();
				// The assault weapon is added only if there is one and it isn't already listed, so
				// the list holds no duplicate.
				if (!string.IsNullOrEmpty(assaultId) && !opponentStats.weapons.Contains(assaultId))
				{
					opponentStats.weapons.Add(assaultId);
				}

				// With null upgrades, both weapon powers are worked out from the base weapons
				// alone.
				opponentStats.weaponUpgrades = null;
				var sniper = Env.play.rules.GetEquippedWeaponByType(WeaponType.Sniper, opponentStats.weapons);
				opponentStats.sniperPower = Env.play.rules.GetPowerForOpponentWeapon(sniper, opponentStats.weaponUpgrades);

				var assault = Env.play.rules.GetEquippedWeaponByType(WeaponType.Assault, opponentStats.weapons);
				opponentStats.assaultPower = Env.play.rules.GetPowerForOpponentWeapon(assault, opponentStats.weaponUpgrades);

				// Kept so later duel steps can read the opponent that was last found.
				_lastDuelOpponentStats = opponentStats;

				Done(opponentStats);
			});
		}

		/// <summary>
		/// Buys the PVP search at the rules' price and currency, allowing currency conversion; on
		/// success the chosen currency, price and conversion flag go to findOpponent, otherwise
		/// onFail runs.
		/// </summary>
		public void TryToFindOpponent(Action<string, long, bool> findOpponent, Action onFail)
		{
			TryToBuy(null, rules.GetPvpFindCurrency(), rules.GetPvpFindPrice(), true, (StoreItemRef item, string currency, long price, bool withConversion) =>
			{
				findOpponent.Invoke(currency, price, withConversion);
			}, onFail);
		}
		
		public void FindOpponent(string id, string currency, long price, bool withConversion, Action<Cmd_findOpponent.Response> onFound)
		{
			Env.cgs.SendCmd_findOpponent(new Cmd_findOpponent.Request.Parameters { opponentID = id, withConversion = withConversion }, response =>
			{
				// When the server returns bot data, the opponent's stats are built locally from
				// the bot's power and id, replacing any stats in the response.
				if (response.botData != null)
				{
					response.opponentStats = CreateBotOpponent(response.botData.botPower, response.botData.botId);
				}

				if (response.opponentStats != null)
                {
                    Analytics.Calculator.SetOpponentVP(response.opponentStats.victoryPoints);
                    // Currency is charged only when no specific opponent id was requested; a
                    // targeted search by id is not charged here.
                    if (string.IsNullOrEmpty(id))
					{
						rules.ConsumeCurrency(currency, price, withConversion);
						Env.gameAnalytics.ECO__CURRENCY_SINK(price, currency, Analytics.SINK_REASON.PVP_OPPONENT);

                        rules.ProcessFindingOpponent(response.botData == null ? string.Empty : response.botData.botId);
                    }

					// Duel data is stored only when there is an opponent.
					rules.StoreDuelData(response.duelData);
				}

				// Set even when no opponent was found, so a null here clears the previous
				// opponent.
				_lastDuelOpponentStats = response.opponentStats;

				onFound(response);
			});
		}

		/// <summary>
		/// The base upgrades for the bot are scaled from weaponPower through the rules for the
		/// given unit set.
		/// </summary>
		private OpponentBasePVP CreateBotBase(long weaponPower, string unitSetId)
		{
			var baseData = new OpponentBasePVP
			{
				UnitSetId = unitSetId,
				Upgrades = rules.GetBotBaseUpgrades(weaponPower, unitSetId)
			};

			return baseData;
		}

		/// <summary>
		/// Builds a bot opponent that mirrors the player: the player's equipped weapons with their
		/// upgrades, support drone, level and up to three of the player's robots with randomised
		/// levels, plus a base whose upgrades come from weaponPower.
		/// </summary>
		private OpponentStatsPVP CreateBotOpponent(long weaponPower, string botId)
		{
			// Records the bot id in game state; with an empty id this stores that empty value.
			rules.gameState.PvPBot = botId;

			var opponentPvp = new OpponentStatsPVP
			{
				victoryPoints = UnityEngine.Random.Range((int)(rules.gameState.pvpWinPoints * 0.8f), (int)(rules.gameState.pvpWinPoints * 1.2f))
			};
			
			GameStateRef refGameState = reference.Find<GameStateRef>("initial");

			opponentPvp.weapons = rules.gameState.Inventory.GetEquippedWeaponIds().ToList();
			
			opponentPvp.weaponUpgrades = null;
			var sniper = Env.play.rules.GetEquippedWeaponByType(WeaponType.Sniper, opponentPvp.weapons);
			// Weapon power uses the player's own upgrades for the same weapon, unlike the walled
			// garden bot, which has none.
			opponentPvp.sniperPower = Env.play.rules.GetPowerForOpponentWeapon(sniper, rules.gameState.Inventory.GetUpgrades(sniper.id));

			var assault = Env.play.rules.GetEquippedWeaponByType(WeaponType.Assault, opponentPvp.weapons);
			opponentPvp.assaultPower = Env.play.rules.GetPowerForOpponentWeapon(assault, rules.gameState.Inventory.GetUpgrades(assault.id));

			// The base's unit set comes from the "initial" game state reference.
			opponentPvp.baseData = CreateBotBase(weaponPower, refGameState.base_unit_set);

			opponentPvp.id = botId;
			// Without a bot id no bot reference is looked up and a fixed default name is used.
			var bot = string.IsNullOrEmpty(botId) ? null : reference.Get<StaticBotRef>(botId);
			opponentPvp.name = bot == null ? "Semen" : bot.name;
			opponentPvp.level = rules.GetPlayerLevel();
			
            opponentPvp.equippedSupportDroneWeapons = rules.GetEquippedSupportDroneWeaponsData();
			opponentPvp.supportDrone = rules.gameState.Inventory.GetSupportDrone();
			opponentPvp.opponentSkin = RefUtils.GetString(reference, "default_player_body_skin_id");

			var robotsIdInInventory = rules.gameState.Inventory.GetRobotIdsInInventory().ToList();
			if (robotsIdInInventory != null && robotsIdInInventory.Count > 0)
			{
				// maxLevel is the highest robot level in the whole inventory, taken before any
				// robots are removed.
				int maxLevel = robotsIdInInventory.Select(id => rules.gameState.Inventory.GetRobotLevel(id)).Max();
				int deltaLevelMax = RefUtils.GetIntOrDefault(reference, "botMDULevelDeltaMax", 3);
				int deltaLevelMin = RefUtils.GetIntOrDefault(reference, "botMDULevelDeltaMin", 3);
				// Random robots are removed one at a time until exactly three remain; lists of
				// three or fewer are kept whole.
				if (robotsIdInInventory.Count > 3)
				{
					int mduIndex;
					do
					{
						mduIndex = UnityEngine.Random.Range(0, robotsIdInInventory.Count);
						robotsIdInInventory.RemoveAt(mduIndex);
					}
					while (robotsIdInInventory.Count > 3);
				}

				opponentPvp.baseData.robots = new Dictionary<string, int>(robotsIdInInventory.Count);
				for (var i = 0; i < robotsIdInInventory.Count; i++)
				{
					var robotRef = reference.Get<RobotRef>(robotsIdInInventory[i]);
					// The integer Range upper bound is exclusive, so the offset is from
					// -deltaLevelMin to deltaLevelMax inclusive; with maxLevel 5 and both deltas
					// 3, the level is 2 to 8 before clamping.
					var level = maxLevel + UnityEngine.Random.Range(-deltaLevelMin, deltaLevelMax + 1);
					// Clamping keeps the level within 0 and the robot's own maxLevel, so a level
					// of 8 on a robot capped at 6 becomes 6.
					level = UnityEngine.Mathf.Clamp(level, 0, robotRef.maxLevel);
					opponentPvp.baseData.robots.Add(robotsIdInInventory[i], level);
				}

				opponentPvp.techDefencePower = 0;
				// Tech defence is the largest shield capacity among the chosen robots' guards at
				// their assigned levels, not a sum.
				foreach (var robot in opponentPvp.baseData.robots)
				{
					var robotRef = reference.Get<RobotRef>(robot.Key);
					var robotEvolveRef = RobotRules.GetEvolveRef(robotRef, robot.Value);
					var guardRef = robotEvolveRef.guardRef;
					var shield = guardRef.robot_shield_capacity;
					opponentPvp.techDefencePower = Mathf.Max(shield, opponentPvp.techDefencePower);
				}
			}

			return opponentPvp;
		}

		/// <summary>
		/// Queued network operations are flushed before the duel start command is sent, while ad
		/// preloading for both win and loss offers starts at once without waiting.
		/// </summary>
		public void StartDuel(string mailId, bool allIn, Action onComplete)
		{
			PlayerPrefs.SetString(CVA_OFFER_ID, string.Empty);
			Env.flags.Set(EnvFlags.GameplayRunning);
			Env.netflow.FlushOperationsQueue(() => 
			{
				StartDuelImpl(mailId, allIn, onComplete);
			});
			
			if(AAds_Wrapper.Instance != null)
			{
				AAds_Wrapper.Instance.PreloadCurrentMissionCVAs(rules.GetCVAPVPOffer(true));
				AAds_Wrapper.Instance.PreloadCurrentMissionCVAs(rules.GetCVAPVPOffer(false));
			}
		}

		/// <summary>
		/// The opponent id comes from the active duel data saved when the opponent was found.
		/// </summary>
		private void StartDuelImpl(string mailID, bool allIn, Action onComplete)
		{
			Env.helpShift.PauseDisplayNotifications();

			Env.cgs.SendCmd_startDuel(new Cmd_startDuel.Request.Parameters { opponentID = rules.gameState.ActiveDuelData.opponentId, revengedMailID = mailID, allIn = allIn }, response =>
			{
				// The local duel start runs only after the server has answered, followed by an
				// energy update for listeners.
				rules.StartDuel(mailID, allIn, Env.serverTime.UtcNow);
				GameMessenger.Get<MessageEnergyChanged>().Send(rules.gameState.PlayerData.EnergyBars);

				LangUtils.InvokeEvent(onComplete);
			});
		}

		public void FinishDuel(MissionResult missionResult)
		{
            DialogWait.ShowModal();

            // A forfeit rules out the video offer.
            bool playerForfeitGame = GameplayController.ObjectiveController.Objective.Result == ObjectiveResult.Forfeit;
			bool shouldntShowVideoReward = TutorialProps.InProgress || (TutorialProps.EliteModeTutorialInProgress && !Env.eliteModeTutorial.CanShowDialogs);
			var cvaOffer = rules.GetCVAPVPOffer(missionResult.win);
			// Same availability test as for missions, using the PVP offer for this result.
			bool isOfferVideoAvailable = !playerForfeitGame && cvaOffer != null && AAds_Wrapper.Instance.IsVideoAdPreloaded(cvaOffer.adColonyZoneIds.Where(x => x.Contains(Env.ids.envName.ToString().ToLower())).FirstOrDefault());

			Env.cgs.SendCmd_finishDuel(new Cmd_finishDuel.Request.Parameters { result = missionResult, isOfferVideoAvailaible = isOfferVideoAvailable }, response =>
			{
				// The wait dialog is hidden before the completion handler runs.
				DialogWait.HideModal();
				Env.serverTime.UpdateServerTime(response.serverTime);
				OnFinishDuelCommandComplete(response, isOfferVideoAvailable, missionResult.armorSufferedDamage);

				if (isOfferVideoAvailable) PlayerPrefs.SetString(CVA_OFFER_ID, cvaOffer.id);				
                Env.helpShift.ResumeDisplayNotifications();
            });
		}

		/// <summary>
		/// Returns a pending operation whose result is the weapon id from the server; the local
		/// sync PVP start runs only after the command succeeds.
		/// </summary>
		public IFunc<string> StartSyncPvp(string missionId, long activeBoostsCount)
		{
			PlayerPrefs.SetString(CVA_OFFER_ID, string.Empty);
			Env.flags.Set(EnvFlags.GameplayRunning);
			Env.helpShift.PauseDisplayNotifications();

			return Env.cgs.SendCmd_startSyncPVPMission(new Cmd_startSyncPVPMission.Request.Parameters { missionID = missionId, activeBoostsCount = activeBoostsCount })
				.Do(op => rules.StartSyncPvpMission(missionId, activeBoostsCount)).ToFunc(op => op.result.weaponId);
		}

		public void FinishSyncPvp(MissionResult missionResult)
		{
			DialogWait.ShowModal();

			// The cast assumes the current objective is a sync-opponent kill objective; any other
			// objective throws InvalidCastException.
			bool headShot = ((ObjectiveKillSyncOpponent)GameplayController.ObjectiveController.Objective).isHeadshot;

			Env.cgs.SendCmd_finishSyncPVPMission(new Cmd_finishSyncPVPMisssion.Request.Parameters { result = missionResult, isHeadshot = headShot }, response =>
			{
				Env.serverTime.UpdateServerTime(response.serverTime);

				DialogWait.HideModal();

				// Clears the running flag set when the match started and drops the current mission
				// before the rules apply the result.
				Env.flags.Reset(EnvFlags.GameplayRunning);
				PrototypeGame.Mission = null;
                
				rules.FinishSyncPvpMission(response.rewardId, response.win, headShot, response.serverTime);

				// An empty reward id means no reward is shown in the result dialog.
				RewardRef reward = !string.IsNullOrEmpty(response.rewardId) ? reference.Find<RewardRef>(response.rewardId) : null;

				var op = new FutureOperation();
				// The result dialog gets op.Finish as its close callback, so the closed message
				// and FinalizeMission run only after the player closes it, in that order.
				op.Do(op2 => GameMessenger.Get<MessageGame>().Send(MessageGame.Type.ResultDialogClosed)).Do(op2 => FinalizeMission());
				ResultPVEDialog.Create(response.win, reward, new List<string>(), op.Finish);

                Env.helpShift.ResumeDisplayNotifications();
			});
		}

		public StoreItemRef GetRefillEnergyItem(bool full)
		{
			// The energy item type is chosen from the flag: false picks EnergyFullHc and true
			// picks EnergyMaxHc.
			string itemId = CountableItem.id(!full ? CountableItemType.EnergyFullHc : CountableItemType.EnergyMaxHc);
			// The item must match both the id and the "energy" category.
			return reference.GetAll<StoreItemRef>().Find(i => i.item.id == itemId && i.Get_category_id().Equals("energy"));
		}


		/// <summary>
		/// Handles the server's list of verified VIP rewards: grants each one, reports analytics,
		/// and queues craft part and VIP dialogs, showing all craft dialogs before any VIP dialog.
		/// </summary>
		private void OnVerifyVIPEventReward(Cmd_verifyVIPEventReward.Response response)
		{
			Queue<Action> createVIPEventDialogs = new Queue<Action>();
			Queue<Action> createCraftDialogs = new Queue<Action>();
			
            DialogWait.HideModal();
			// Pending rewards are cleared at once, whatever the server verified.
			rules.gameState.PlayerData.PendingVIPEventRewards.Clear();

			string[] rewardIdSeparate;
			int lastRewardLevel = 0;
			
			if (response.verifiedRewardIds.Count > 0)
			{
                VIPEventRef vipEvent = PlayRulesVIPEvent.GetCurrentVIPEvent(rules);
				VIPEventRewardRef firstReward = vipEvent.rewards.Find(r => r.id == response.verifiedRewardIds[0]);
                int prevRewardIndex = vipEvent.rewards.IndexOf(firstReward);

				VIPEventRewardRef lastReward = vipEvent.rewards.Find(r => r.id == response.verifiedRewardIds[response.verifiedRewardIds.Count - 1]);
				// lastRewardLevel is one-based: a last reward at index 2 gives 3, and 0 means
				// nothing was verified.
				lastRewardLevel = vipEvent.rewards.IndexOf(lastReward) + 1;

				int currentLevelBeforeChange;
				// The starting level is read from the reward just before the first verified one,
				// as the number after its last underscore: an id ending in "_4" gives 4; with no
				// earlier reward the start is 0.
				if (prevRewardIndex > 0)
				{
				    VIPEventRewardRef prevReward = vipEvent.rewards[prevRewardIndex - 1];
				    rewardIdSeparate = ((string)prevReward.id).Split('_');
				    currentLevelBeforeChange = int.Parse(rewardIdSeparate[rewardIdSeparate.Length - 1]);
				}
				else
				{
				    currentLevelBeforeChange = 0;
				}
                Analytics.Calculator.SetVIPEventInitialReward(currentLevelBeforeChange.ToString());

                var lastRewardID = response.verifiedRewardIds[response.verifiedRewardIds.Count() - 1];
                rewardIdSeparate = lastRewardID.Split('_');
                Analytics.Calculator.SetVIPEventTargetReward(rewardIdSeparate[rewardIdSeparate.Length - 1]);
                var rewardRef = reference.Get<VIPEventRewardRef>(response.verifiedRewardIds[response.verifiedRewardIds.Count() - 1]);
                Analytics.Calculator.SetVIPEventReward(rewardRef);

            }

            // Rewards are handled last-to-first, so the last verified reward is processed first
            // and is the only one with shouldRedirect set.
            for (int i = response.verifiedRewardIds.Count - 1; i >= 0; i--)
			{
				string rewardId = response.verifiedRewardIds[i];
				VIPEventRewardRef reward = reference.Find<VIPEventRewardRef>(rewardId);

                rewardIdSeparate = rewardId.Split('_');
                Analytics.Calculator.SetVIPEventCurrentReward(rewardIdSeparate[rewardIdSeparate.Length - 1]);
                // One transaction id ties together every currency and store item this reward
                // gives.
                string transaction_id = Analytics.Calculator.CreateSINK_GUID(rewardId);
                Analytics.EconomyContext itemAnalytics = new Analytics.EconomyContext
                {
                    itemId = rewardId,
                    itemCategoryId = "ts_event_reward",
                    itemAmount = 1
                };
                Env.gameAnalytics.ECO__ITEM_SOURCE(itemAnalytics, EventSource.VIP);

                if (reward.currencies != null)
				{
					for (int j = 0; j < reward.currencies.Count; j++)
					{
						CurrencyAmount currencyAmount = reward.currencies[j];

						// Only currencies with a positive amount are tagged with the transaction.
						if (currencyAmount.amount > 0)
							Analytics.Calculator.SetSINK_GUID(currencyAmount.currencyId, transaction_id);
					}
				}

                if (reward.store_item_ids.Count > 0)
                {
                    for (int j = 0; j < reward.store_items.Count; j++)
                    {
                        StoreItemRef storeItem = reward.store_items[j];

                        Analytics.Calculator.SetSINK_GUID((string)storeItem.item.id, transaction_id);
                    }
                }

                rules.GiveVIPEventReward(rewardId);
                Env.gameAnalytics.PROG__TS_LEVEL_UP();
                // The event is refreshed after granting, so the level check below uses updated
                // data.
                VIPEventRef refreshedVIPEvent = rules.RefreshAndGetCurrentVIPEvent();
                if (refreshedVIPEvent != null)
                {
                    reward = refreshedVIPEvent.rewards.Find(r => r.id == rewardId);
                    int rewardIndex = refreshedVIPEvent.rewards.IndexOf(reward);
					// A new-level dialog is queued only when this reward shares its level with the
					// reward before it and the next reward's level is higher; the first and last
					// rewards never qualify.
					if (rewardIndex > 0 && rewardIndex < refreshedVIPEvent.rewards.Count - 1)
					{
						VIPEventRewardRef prevReward = refreshedVIPEvent.rewards[rewardIndex - 1];
						VIPEventRewardRef nextReward = refreshedVIPEvent.rewards[rewardIndex + 1];
						if (reward.level == prevReward.level && reward.level < nextReward.level)
						{
							createVIPEventDialogs.Enqueue(() =>
							{
								VIPEventNewLevelDialog.Create(refreshedVIPEvent, nextReward.level);
							});
						}						
					}
				}
				
				bool shouldRedirect = i == response.verifiedRewardIds.Count - 1;
				var storeItems = reward.store_items.ToList();

				// Takes craft part items out of a copy one at a time; parts that are neither
				// weapon nor body-skin parts are dropped without a dialog.
				while (true)
				{
					StoreItemRef craftPartStoreItem = storeItems.FirstOrDefault(s => (s.item) is CraftPartRef);
					if (craftPartStoreItem == null) break;

					storeItems.Remove(craftPartStoreItem);

					CraftPartRef craftPart = (craftPartStoreItem.item) as CraftPartRef;

					if (!craftPart.IsWeaponPart() && !craftPart.IsBodySkinPart()) continue;

					// Only the first craft dialog queued across all rewards opens the craft
					// screen.
					var goToCraft = createCraftDialogs.Count == 0;

					createCraftDialogs.Enqueue(() =>
					{
						CraftPartRewardDialog.Create(craftPartStoreItem, goToCraft);
					});
				}
				
				createVIPEventDialogs.Enqueue((() =>
				{
					VIPEventRewardDialog.Create(reward.hc_goal, reward.store_items, shouldRedirect);
				}));
			}

			if (lastRewardLevel > 0)
                Analytics.Calculator.SetVIPEventLastRewardLevel(lastRewardLevel.ToString());

			// Craft dialogs are created before VIP event dialogs, each group in the order it was
			// queued.
			while (createCraftDialogs.Count > 0)
			{
				createCraftDialogs.Dequeue().Invoke();
			};

			while (createVIPEventDialogs.Count > 0)
			{
				createVIPEventDialogs.Dequeue().Invoke();
			};

            // Cleared only after every dialog has been created, ending the check started by
            // CheckAndProcessPendingVIPEventRewards.
            _checkVIPEventCommandInProgress = false;
        }
		
		public void CheckAndProcessPendingVIPEventRewards()
		{
			// With no pending rewards nothing is sent and the in-progress flag is left unchanged.
			if (rules.gameState.PlayerData.PendingVIPEventRewards.Count > 0)
			{
				DialogWait.ShowModal();
				_checkVIPEventCommandInProgress = true;
				Env.netflow.FlushOperationsQueue(() =>
				{
					// The request carries a copy of the pending ids taken at send time, after
					// queued operations have been flushed.
					Env.cgs.SendCmd_verifyVIPEventReward(new Cmd_verifyVIPEventReward.Request.Parameters { rewardIds = rules.gameState.PlayerData.PendingVIPEventRewards.ToList() }, OnVerifyVIPEventReward);
				});
			}
		}

		public long GetCurrentVIPEventHCSpent()
		{
			VIPEventRef vipEvent = PlayRulesVIPEvent.GetCurrentVIPEvent(rules);

			// Returns 0 when no VIP event is current, even if a spent amount is stored.
			return vipEvent == null ? 0 : rules.gameState.PlayerData.CurrentVIPEventHCSpent64;
		}
	}
}
