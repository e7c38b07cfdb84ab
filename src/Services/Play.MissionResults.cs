/*
 * Handles what happens after a mission or duel ends, in-app purchases, drone-weapon store entries
 * and a few PlayerPrefs-backed flags. When the server confirms a finished mission or duel, the
 * handler updates analytics and session counters, waits for a leaderboard sync when PVP is
 * involved, and applies the result through rules. It then starts an ActionSequence that runs, in
 * order, the level-up dialogs, the PVP event score popups and FinalizeMission. The result dialog
 * starts that sequence when it closes. Purchases are run as an IAPPurchase netflow operation whose
 * callbacks hide the wait modal and route to the cancel, failure or validation handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static AJavaTools;
using Analytics;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Facebook;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using LZ4Sharp;
using UnityEngine;
using Action = System.Action;
using Zenmetor.ContractKiller3.Game;
using Zenmetor.AOps;
using Analytics;
namespace Services
{

	public partial class Play : Service, IUserLevelProvider, IClanInventoryListener,IPlayRulesCallbackReceiver
	{

		public void SetMDUTutorialState(MDUTutorialState newState, string param1 = "", string param2 = "", bool callRules = true)
		{
			// Pass callRules as false to skip the local rules update; the server command is sent
			// either way, and its response is ignored.
			if (callRules)
			{
				rules.SetMDUTutorialState(newState, param1, param2);
			}
			Env.cgs.SendCmd_setMDUTutorialState(
				new Cmd_setMDUTutorialState.Request.Parameters() { state = newState, p1 = param1, p2 = param2 },
				(Cmd_setMDUTutorialState.Response response) => { }
			);
		}

		



		public void ReleaseStoreItemsCache()
		{
			// Drops the lookup built by CacheStoreItems; CacheStoreItems has to run again to
			// rebuild it.
			_storeItemByItemId = null;
		}

		public void CacheStoreItems()
		{
			// Each value is either a single StoreItemRef or, once two or more refs share an item
			// id, a List<StoreItemRef>, so a reader must check which type it got.
			var dict = new Dictionary<Zenmetor.StringInterning.InternedString, object>();

			List<StoreItemRef> all = reference.GetAll<StoreItemRef>();

			for (int i = 0; i < all.Count; i++)
			{
				var item = all[i];
				// Null entries in the reference list are skipped, not stored.
				if (item == null)
					continue;

				string itemId = item.item.id;
				if (!dict.ContainsKey(itemId))
				{
					dict.Add(item.item.id, item);
				}
				else
				{
					// Example: three refs with item id "x" give first a plain ref, then a list of
					// two, then the same list with the third appended.
					List<StoreItemRef> list;
					object old = dict[item.item.id];
					StoreItemRef old_item = old as StoreItemRef;
					if (old_item != null)
					{
						list = new List<StoreItemRef>(2);
						list.Add(old_item);
					}
					else
					{
						list = (List<StoreItemRef>)old;
					}
					list.Add(item);
					dict[item.item.id] = list;
				}
			}

			// The field is assigned only after the whole dictionary is built, so a reader never
			// sees a partly filled lookup.
			_storeItemByItemId = dict;
		}
		

		/// <summary>
		/// Fills the caller's list with one inventory-specific StoreItemRef per owned support drone
		/// weapon whose reference type matches weapon_type. Work is spread across frames.
		/// </summary>
		IEnumerator CreateInventoryForEquippedDroneWeaponsByTypeRoutine(DroneWeaponType weapon_type, List<StoreItemRef> result)
		{
			var sdWeaponsFromInv = Env.play.rules.gameState.Inventory.GetSupportDroneWeapons();

			// Yields once after reading the inventory, before any matching starts.
			yield return null;

			var allSDWeapons = Env.play.reference.GetRefDict<SupportDroneWeaponRef>();
			for (var i = 0; i < sdWeaponsFromInv.Count; ++i)
			{
				// Yields again at i = 100, 200, 300 and so on, so a large inventory takes several
				// frames instead of stalling one.
				if (i > 0 && i % 100 == 0)
				{
					yield return null;
				}

				var weaponData = sdWeaponsFromInv[i];
				SupportDroneWeaponRef weapon = null;
				EntityRef entity;
				// Inventory entries with no reference entry, or whose entry is not a
				// SupportDroneWeaponRef, are skipped.
				if (!allSDWeapons.TryGetValue(weaponData.Id, out entity) || (weapon = entity as SupportDroneWeaponRef) == null)
					continue;

				if (weapon.weapon_type != weapon_type)
					continue;

				var storeItem = GetStoreItemFor(weapon);
				result.Add(CreateStoreItemRefForInventorySDWeapon(weaponData, weapon, storeItem));
			}
		}
		
		/// <returns>Створює Func-операцію яка при Invoke-і поверне результат як List<StoreItemRef></returns>
		public IFunc<List<StoreItemRef>> CreateInventoryForEquippedDroneWeaponsByType(DroneWeaponType weapon_type)
		{
			// The routine fills this same list, and the returned func hands it back, so it holds
			// the full result only once the routine has finished.
			var result = new List<StoreItemRef>();
			return UnityOperations.FromRoutine(CreateInventoryForEquippedDroneWeaponsByTypeRoutine(weapon_type, result), Env.coroutineStarter)
				.ToFunc(_ => result);	
		}


		/// <summary>
		/// для порівняння створення StoreItemRef-у що буде репрезентувати той що в інвентарі
		/// </summary>
		public StoreItemRef CreateStoreItemRefForInventorySDWeapon(SupportDroneWeaponData64 weaponData, SupportDroneWeaponRef item)
		{
			// Passing null makes the full overload look up the base store item itself.
			return CreateStoreItemRefForInventorySDWeapon(weaponData, item, null);
		}

		/// <summary>
		/// Builds a per-slot copy of the weapon's store item, so inventory weapons can be compared
		/// against regular store entries.
		/// </summary>
		public StoreItemRef CreateStoreItemRefForInventorySDWeapon(SupportDroneWeaponData64 weaponData, SupportDroneWeaponRef item, StoreItemRef baseStoreItemRef)
		{
			if (baseStoreItemRef == null)
			{
				baseStoreItemRef = GetStoreItemFor(item);
			}


			StoreItemRef newStoreItemRef = new StoreItemRef();
			newStoreItemRef.inventoryIndex = weaponData.Inventory_index;
			
			// The id is made unique per inventory slot: a base id "sd_gun" with inventory index 7
			// becomes "sd_gun_inventory_index_7".
			newStoreItemRef.id = (Zenmetor.StringInterning.InternedString)((string)baseStoreItemRef.id + "_inventory_index_" + weaponData.Inventory_index);
			newStoreItemRef.item_id = item.id;
			
			newStoreItemRef.amount = baseStoreItemRef.amount;
			// Unlike the other price-related data, the main price currency is not copied from the
			// base ref; it is always set to the SC currency from the currency rules.
			newStoreItemRef.mainPriceCurrency = (string)Env.play.rules.GetCurrencyRules().GetSCCurrency().id;

			newStoreItemRef.badge_color = baseStoreItemRef.badge_color;
			newStoreItemRef.badge_text_color = baseStoreItemRef.badge_text_color;
			newStoreItemRef.category_badge_color = baseStoreItemRef.category_badge_color;
			newStoreItemRef.category_badge_text_color = baseStoreItemRef.category_badge_text_color;
			newStoreItemRef.category_id = baseStoreItemRef.category_id;
			newStoreItemRef.disable_auto_sorting = baseStoreItemRef.disable_auto_sorting;
			newStoreItemRef.icon_large_path = baseStoreItemRef.icon_large_path;
			newStoreItemRef.icon_pack_id = baseStoreItemRef.icon_pack_id;
			newStoreItemRef.icon_small_path = baseStoreItemRef.icon_small_path;
			newStoreItemRef.lid = baseStoreItemRef.lid;
			newStoreItemRef.lid_amounts = baseStoreItemRef.lid_amounts;
			newStoreItemRef.lid_badge_text = baseStoreItemRef.lid_badge_text;
			newStoreItemRef.lid_box_badge_text = baseStoreItemRef.lid_box_badge_text;
			newStoreItemRef.lid_category_badge_text = baseStoreItemRef.lid_category_badge_text;
			newStoreItemRef.lid_craft_badge_text = baseStoreItemRef.lid_craft_badge_text;
			newStoreItemRef.lid_info = baseStoreItemRef.lid_info;
			newStoreItemRef.lid_store_badge_text = baseStoreItemRef.lid_store_badge_text;
			newStoreItemRef.order = baseStoreItemRef.order;
			newStoreItemRef.pack_id = baseStoreItemRef.pack_id;
			newStoreItemRef.priority = baseStoreItemRef.priority;
			newStoreItemRef.recipe_id = baseStoreItemRef.recipe_id;
			newStoreItemRef.refClass = baseStoreItemRef.refClass;
			newStoreItemRef.reference = baseStoreItemRef.reference;
			newStoreItemRef.visibility = baseStoreItemRef.visibility;


			// Refresh runs after every field is copied, so anything it derives sees the final
			// values.
			newStoreItemRef.Refresh();
			return newStoreItemRef;
		}
			
		/// <summary>
		/// Runs when the server confirms a finished mission. It clears gameplay state, records
		/// analytics and session stats, then hands off to ProcessFinishMission.
		/// </summary>
		void OnFinishMissionCommandComplete(Cmd_finishMission.Response response, bool isOfferVideoAvailable, float armorSufferedDamage)
		{
			DialogWait.HideModal();
			Env.flags.Reset(EnvFlags.GameplayRunning);

			if (Env.qualitySettings.Quality.currentQuality.disableRuntimeAnalytics)
			{
				Env.gameAnalytics.tutorial.TryProcessQueue();
			}


			MissionRef playedMission = reference.Get<MissionRef>(rules.gameState.LastPlayedMissionID);

			if (playedMission is PVPWalledGardenBotRef)
			{
				// A win against a walled-garden bot lowers the stored opponent VP by one from the
				// opponent rating before the mission-ended event is sent.
				if (response.win)
					Analytics.Calculator.SetOpponentVP(Analytics.Calculator.GetOpponentRating() - 1);

				Analytics.Calculator.SetPlayerPVP_VPReward(rules.GetRewardsForMission(playedMission, response.win).vp);
			}

			Env.gameAnalytics.PROG__MISSION_ENDED(response.win, playedMission is PVPWalledGardenBotRef);
			// The PVP reward is cleared after the mission-ended event so stale duel data does not
			// carry into later events.
			Analytics.Calculator.SetPlayerPVPReward(null);

			PrototypeGame.Mission = null;

			// Session counters and their popups are updated only when no tutorial is running.
			if (Env.tutorial == null)
			{
				// The counter is bumped before the checks below, so a stored count of 1 means this
				// is the first win or loss on this mission, and 3 means the third loss.
				UpdateMissionSessionStats(response.win);
				if (response.win)
				{
					if (IsFirstWinMissionSession())
					{
						Env.playhaven.SetNextPlayhavenOnGUI(() =>
						{
							Env.playhaven.MissionSuccess(playedMission.id, 1);
						});
					}
				}
				else
				{
					//playhaven
					if (IsFirstLoseMissionSession())
					{
						Env.playhaven.SetNextPlayhavenOnGUI(() =>
						{
							Env.playhaven.MissionFailure(playedMission.id, 1);
						});
					}
					if (IsThirdLoseMissionSession())
					{
						Env.playhaven.SetNextPlayhavenOnGUI(() =>
						{
							Env.playhaven.MissionFailure(playedMission.id, 3);
						});
					}
				}
			}

			bool isWalledGardenBot = playedMission is PVPWalledGardenBotRef;
			
			if (isWalledGardenBot)
			{
				// For walled-garden bots, result processing waits until the mail leaderboards have
				// synced.
				Env.SyncMailLeaderboards(() =>
				{
					ProcessFinishMission(response, isOfferVideoAvailable, armorSufferedDamage, isWalledGardenBot);
				});	
			}
			else
			{
				ProcessFinishMission(response, isOfferVideoAvailable, armorSufferedDamage, isWalledGardenBot);
			}	
		}

		void OnFinishDuelCommandComplete(Cmd_finishDuel.Response response, bool isOfferVideoAvailable, float armorSufferedDamage)
		{
			// The duel reward is set only around the mission-ended event and cleared right after,
			// so that event can read it and later ones cannot.
			if (response.reward.Win)		Analytics.Calculator.SetOpponentVP(Analytics.Calculator.GetOpponentRating() - 1);	

			Analytics.Calculator.SetPlayerPVPReward(response.reward);

			Env.gameAnalytics.PROG__MISSION_ENDED(response.reward.Win, true);
			Analytics.Calculator.SetPlayerPVPReward(null);

			PrototypeGame.Mission = null;

			Env.SyncMailLeaderboards(() =>
			{
				ProcessFinishDuel(isOfferVideoAvailable, armorSufferedDamage, response);
			});	
		}

		/// <summary>
		/// Applies the mission result through rules, builds the post-result action sequence and
		/// shows the PVP or PVE result dialog. The dialog starts the sequence.
		/// </summary>
		void ProcessFinishMission(Cmd_finishMission.Response response, bool isOfferVideoAvailable, float armorSufferedDamage, bool isWalledGarden)
		{
			RewardRef rewardRef = null;
			if (!string.IsNullOrEmpty(response.rewardId))
			{
				rewardRef = reference.Find<RewardRef>(response.rewardId);
			}

			// Dropped ids with no StoreItemRef in the reference data are left out of the list
			// given to rules, but the dialogs still get the raw id list.
			List<StoreItemRef> droppedItems = new List<StoreItemRef>();
			if (response.dropped_store_items != null && response.dropped_store_items.Count > 0)
			{
				response.dropped_store_items.ForEach(i =>
				{
					var item = reference.Get<StoreItemRef>(i);
					if (item != null) droppedItems.Add(item);
				});
			}


			// Level and AP are read before FinishMission so the level-up check and the AP gained
			// can be worked out afterwards.
			int prelevel = rules.GetPlayerLevel();
			int oldAP = rules.gameState.AP;
			RewardData rewardData = rules.CreateRewardDataFromRewardRef(response.win, rewardRef);
			rules.FinishMission(response.win, isOfferVideoAvailable, response.serverTime, response.rewardId, droppedItems);
			ScoreReporter.ReportScore();


			int postlevel = rules.GetPlayerLevel();
			rules.SetArmorSufferedDamageAfterMission(armorSufferedDamage);

			// Example: prelevel 4 and postlevel 5 queue the level-up dialog for level 5. The
			// signal after it holds the sequence until the dialog flow calls FireSignal.
			bool hasLevelUp = postlevel > prelevel;
			ActionSequence actionSequence = new ActionSequence();
			if (hasLevelUp)
			{
				var levelUpReward = rules.GetLevelUpReward(postlevel);
				ActionSignal nextTappedFinishedSignal = new ActionSignal();
				actionSequence.Add(new ActionCall(() => ProcessLevelUpDialogs(levelUpReward, postlevel, nextTappedFinishedSignal.FireSignal)));
				actionSequence.Add(nextTappedFinishedSignal);
			}
			else
			{
				// Without a level-up the result-dialog-closed message is sent here; on a level-up,
				// ProcessLevelUpDialogs sends it instead.
				actionSequence.Add(new ActionCall(() =>
					GameMessenger.Get<MessageGame>().Send(MessageGame.Type.ResultDialogClosed))
				);
			}

			ActionSignal checkPVPEventScoreFinishedSignal = new ActionSignal();
			// The AP gained is the state AP after FinishMission minus the AP read before it.
			actionSequence.Add(new ActionCall(()=>ProcessPVPEventScoreReward(rules.gameState.AP - oldAP, checkPVPEventScoreFinishedSignal.FireSignal)));
			actionSequence.Add(checkPVPEventScoreFinishedSignal);

			// FinalizeMission runs only after every step, including both signals, has finished.
			actionSequence.OnFinish += g => FinalizeMission();

			if (isWalledGarden)
			{
				var data = new ResultPVPDialog.ResultDialogData()
				{
					reward = rewardData,
					droppedItems = response.dropped_store_items,
					opponentStats = _lastDuelOpponentStats
				};

				// actionSequence.Start is passed as the dialog callback, so nothing in the
				// sequence runs until the result dialog calls it.
				ResultPVPDialog.CreateFromDuel(data, actionSequence.Start);
			}
			else
			{
				ResultPVEDialog.Create(response.win,
				                       rewardRef, 
				                       response.dropped_store_items, 
				                       actionSequence.Start,
				                       null,
				                       false);
			}
		}

		/// <summary>
		/// Shows popups for event score rewards crossed between the previous AP total and the
		/// current one, then calls onFinish.
		/// </summary>
		public void ProcessPVPEventScoreReward(long apWon, Action onFinish)
		{		
			int totalAP = rules.gameState.AP;
			// Example: total AP 120 and apWon 30 give a range of 90 to 120. If apWon exceeds the
			// total, the lower bound is clamped to 0.
			int prevApWon = Mathf.Max(totalAP - (int)apWon, 0);
			List<PVPEventRewardRef> eventRewards = rules.GetCurrentEventScoreReward(prevApWon, totalAP);
			// Sorts by score, highest first; only the top reward's popup gets onFinish, and the
			// rest are created with no callback.
			eventRewards.Sort((o1,o2)=>o2.score.CompareTo(o1.score));
			if (eventRewards.Count > 0)
			{
				PVPEventRewardDialog.CreatePopupsForReward(eventRewards[0], null, onFinish);
				for (int i = 1; i < eventRewards.Count; i++)
				{
					PVPEventRewardDialog.CreatePopupsForReward(eventRewards[i]);
				}
			}
			else
			{
				// With no rewards, onFinish still runs, but one frame later rather than inside
				// this call.
				ActionSequence actionSequence = new ActionSequence();
				actionSequence.Add(new ActionWait1Frame());
				actionSequence.Add(new ActionCall(()=>LangUtils.InvokeEvent(onFinish)));
				actionSequence.Start();
			}
		}

		/// <summary>
		/// Duel counterpart of ProcessFinishMission. It uses the duel reward from the server and
		/// always shows the PVP result dialog.
		/// </summary>
		void ProcessFinishDuel(bool isOfferVideoAvailable, float armorSufferedDamage, Cmd_finishDuel.Response response)
		{
			// Brag data is stored from the response mail id and the active duel's opponent before
			// FinishDuel runs.
			rules.SetBragData(response.mailId, rules.gameState.ActiveDuelData.opponentId);
		
			Env.flags.Reset(EnvFlags.GameplayRunning);

			if (Env.qualitySettings.Quality.currentQuality.disableRuntimeAnalytics)
			{
				Env.gameAnalytics.tutorial.TryProcessQueue();
			}
			
			int prelevel = rules.GetPlayerLevel();
		    List<StoreItemRef> droppedItems = new List<StoreItemRef>();
		    if (response.dropped_store_items != null && response.dropped_store_items.Count > 0)
		    {
		        response.dropped_store_items.ForEach(i =>
		        {
		            var item = reference.Get<StoreItemRef>(i);
		            if (item != null) droppedItems.Add(item);
		        });
		    }

	        // rules.FinishDuel gets only the dropped items found in the reference data.
	        rules.FinishDuel(response.reward, isOfferVideoAvailable, response.serverTime, droppedItems);
			ScoreReporter.ReportScore();
			int postlevel = rules.GetPlayerLevel();
			rules.SetArmorSufferedDamageAfterMission(armorSufferedDamage);

			bool hasLevelUp = postlevel > prelevel;
			ActionSequence actionSequence = new ActionSequence();
			if (hasLevelUp)
			{
				var levelUpReward = rules.GetLevelUpReward(postlevel);
				ActionSignal nextTappedFinishedSignal = new ActionSignal();
				actionSequence.Add(new ActionCall(() => ProcessLevelUpDialogs(levelUpReward, postlevel, nextTappedFinishedSignal.FireSignal)));
				actionSequence.Add(nextTappedFinishedSignal);
			}
			else
			{
				var levelUpReward = rules.GetLevelUpReward(postlevel);
				actionSequence.Add(new ActionCall(() =>
					GameMessenger.Get<MessageGame>().Send(MessageGame.Type.ResultDialogClosed))
				);
			}

			ActionSignal checkPVPEventScoreFinishedSignal = new ActionSignal();
			// Unlike missions, the AP gained comes straight from the duel reward, not from a
			// before/after difference.
			actionSequence.Add(new ActionCall(()=>ProcessPVPEventScoreReward(response.reward.AP, checkPVPEventScoreFinishedSignal.FireSignal)));
			actionSequence.Add(checkPVPEventScoreFinishedSignal);

			actionSequence.OnFinish += g => FinalizeMission();

			var data = new ResultPVPDialog.ResultDialogData()
			{
				reward = response.reward,
				droppedItems = response.dropped_store_items,
				isRealPvp = true,
				opponentStats = _lastDuelOpponentStats
			};
			
			ResultPVPDialog.CreateFromDuel(data, actionSequence.Start);
		}

		/// <summary>
		/// Sends the dialog messages, records the level achievement, then shows the level-up
		/// dialog. When it closes, the share dialog follows.
		/// </summary>
		void ProcessLevelUpDialogs(RewardRef levelUpReward, int level, Action onComplete)
		{
			GameMessenger.Get<MessageGame>().Send(MessageGame.Type.ResultDialogClosed);
			GameMessenger.Get<MessageGame>().Send(MessageGame.Type.LevelUpDialogOpened);

			Env.achievements.Process(AchievementType.GainLevel, rules.GetPlayerLevel().ToString());
			Env.achievements.Flush();

			LevelUpDialog.Create(level, levelUpReward, () =>
			{
				var shareAdapter = ShareAdapter.ShareLevelUp(level);
				Env.fb.ShareWithDialog(shareAdapter, (success) =>
				{
					GameMessenger.Get<MessageGame>().Send(MessageGame.Type.LevelUpDialogClosed);
					// onComplete runs whether or not sharing succeeded, so the waiting signal
					// always fires. The brag analytics event is sent only on success.
					LangUtils.InvokeEvent(onComplete);
					if(success)
					{
						Env.gameAnalytics.SOC_FB_BRAG(Zenmetor.ZenmetorAnalytic.Facebook.BragType.LevelUp);
					}
				});
			});
		}

		/// <summary>
		/// Shows the loading screen, then sends LevelFinished one frame later.
		/// </summary>
		void FinalizeMission()
		{
			LoadingScreen.ShowDefaultLoading();
			new ActionSequence(
				new ActionWait1Frame(),
				new ActionCall(() =>
					GameMessenger.Get<MessageGame>().Send(MessageGame.Type.LevelFinished))
				).Start();
		}

		void Show3CPopupWindow(Action onWindowClosedAction)
		{
			// Both strings are localized by key, and the caller's action runs when the dialog
			// closes.
			var dialog = StoryDialog.Create(Strings.GetString("LID_3C_POPUP_TITLE"), Strings.GetString("LID_3C_POPUP_MESSAGE"));
			dialog.SetOnCloseAction(onWindowClosedAction);
		}

		public void PurchaseIAP(IAPRef iapRef, bool fromVgp = false, Action onSucceededAction = null, Action onEndPurchaseAction = null)
		{
			// Looks up the store item from the IAP's store item id, then calls the full overload.
			var storeItem = Env.play.reference.Get<StoreItemRef>(iapRef.Get_store_item_id());
			
			PurchaseIAP(iapRef, storeItem, fromVgp, onSucceededAction, onEndPurchaseAction);
		}
		
		/// <summary>
		/// Starts an IAP as a netflow operation. Each outcome callback hides the wait modal;
		/// onEndPurchaseAction is called from the validation, cancel and failure paths, not from
		/// OnSucceed.
		/// </summary>
		public void PurchaseIAP(IAPRef iapRef, StoreItemRef storeItem, bool fromVgp, Action onSucceededAction, Action onEndPurchaseAction)
		{
			string itemName = Env.play.GetLocalizedName(storeItem);
			
			IAPContext analyticsContext = new IAPContext()
			{
				iap = iapRef,
				origin = IAPContext.Origin.STORE
			};
			
			Env.gameAnalytics.IAPS__PURCHASE_CLICKED(analyticsContext);

			// The auto resolver is disabled and the modal shown before the operation runs.
			Env.netflow.DisableAutoResolver();
			DialogWait.ShowModal();
			
			var purchase = new IAPPurchase(iapRef);
			
			purchase.OnSucceed = () =>
			{
				DialogWait.HideModal();
				LangUtils.InvokeEvent(onSucceededAction);
				GameMessenger.Get<MessageIAPOperationFinished>().Send(iapRef.Get_product_id(), MessageIAPOperationFinished.State.COMPLETE);
			};

			// Validation shows the modal again and hides it when one of the three known validation
			// commands responds. For any other command type the modal is hidden at once.
			purchase.OnValidationQueued = (validationCmd) =>
			{
			 	DialogWait.ShowModal();
				if(validationCmd is Cmd_validateIAP)
				{
					((Cmd_validateIAP)validationCmd).OnResponse += (r) =>
					{
						DialogWait.HideModal();
						OnValidationResponseRecieved(r, fromVgp, onEndPurchaseAction);
					};

				}
				else if(validationCmd is Cmd_IAPValidateGVS)
				{
					((Cmd_IAPValidateGVS)validationCmd).OnResponse += (r) =>
					{
						DialogWait.HideModal();
						OnValidationResponseRecieved(r, fromVgp, onEndPurchaseAction);
					};
				}
				else if (validationCmd is Cmd_IAPValidateGSS)
				{
					((Cmd_IAPValidateGSS)validationCmd).OnResponse += (r) =>
					{
						DialogWait.HideModal();
						OnValidationResponseRecieved(r, fromVgp, onEndPurchaseAction);
					};
				}
				else
				{
					DialogWait.HideModal();
				}
			};

			purchase.OnCanceled = () =>
			{ 
				DialogWait.HideModal();
				OnPurchaiseCanceled(itemName, fromVgp, analyticsContext, onEndPurchaseAction);
				GameMessenger.Get<MessageIAPOperationFinished>().Send(iapRef.Get_product_id(), MessageIAPOperationFinished.State.CANCELED);
			};

			purchase.OnDeniedByParentalControl = () =>
			{ 
				DialogWait.HideModal();
				OnPurchaiseDeniedByParentalControl(itemName, fromVgp, analyticsContext, onEndPurchaseAction);
				GameMessenger.Get<MessageIAPOperationFinished>().Send(iapRef.Get_product_id(), MessageIAPOperationFinished.State.FAILED);
			};
			
			// errCode is passed through unchanged as the analytics fail code.
			purchase.OnTransactionFailed = (errCode) =>
			{ 
				DialogWait.HideModal();
				OnPurchaiseTransactionFailed(errCode, itemName, fromVgp, analyticsContext, onEndPurchaseAction);
				GameMessenger.Get<MessageIAPOperationFinished>().Send(iapRef.Get_product_id(), MessageIAPOperationFinished.State.FAILED);
			};

			Env.netflow.ExecuteOperation(purchase);
		}
	
		void OnValidationResponseRecieved(IAPResponse response, bool fromVgp, Action onEndPurchaseAction)
		{
			if (Properties.IsBuildGoogle())
			{

			}
			LangUtils.InvokeEvent(onEndPurchaseAction);
			EndPurchaise();
		}
		
		/// <summary>
		/// If the play state is not loaded or the game has not started, this returns early, so
		/// onEndPurchaseAction and the analytics event are skipped. The same guard is in the other
		/// two failure handlers.
		/// </summary>
		void OnPurchaiseCanceled(string itemName, bool fromVgp, IAPContext analyticsContext, Action onEndPurchaseAction)
		{
			if (!Env.flags.Has(EnvFlags.PlayStateLoaded) || !Env.flags.Has(EnvFlags.GameStarted))
			{
				return;
			}
			
			LangUtils.InvokeEvent(onEndPurchaseAction);
			
			EndPurchaise();
			
			Env.gameAnalytics.IAPS__PURCHASE_CANCELED(analyticsContext);
		}

		void OnPurchaiseDeniedByParentalControl(string itemName, bool fromVgp, IAPContext analyticsContext, Action onEndPurchaseAction)
		{
			if (!Env.flags.Has(EnvFlags.PlayStateLoaded) || !Env.flags.Has(EnvFlags.GameStarted))
			{
				return;
			}
			
			if (fromVgp)
			{
				Env.playhaven.SendVgpResolutionRequest(PlayHaven.PurchaseResolution.Error);
			}

			string title = Strings.GetString("LID_DENIED_TRANSACTION_TITLE");
			string message = Strings.GetStringFormat("LID_DENIED_TRANSACTION_MESSAGE", itemName);
			// Amazon builds skip the dialog, but the callback, cleanup and analytics still run.
			if (!Properties.IsBuildAmazon())
			{
				StandardDialog.CreateOK(title, message);
			}
			
			LangUtils.InvokeEvent(onEndPurchaseAction);
			EndPurchaise();
			
			// Parental-control denials always report the fixed fail code 4, while transaction
			// failures pass on the store's error code.
			analyticsContext.failCode = 4;
			Env.gameAnalytics.IAPS__PURCHASE_FAILED(analyticsContext);
		}
		
		void OnPurchaiseTransactionFailed(int errCore, string itemName, bool fromVgp, IAPContext analyticsContext, Action onEndPurchaseAction)
		{
			if (!Env.flags.Has(EnvFlags.PlayStateLoaded) || !Env.flags.Has(EnvFlags.GameStarted))
			{
				return;
			}

			string title = Strings.GetString("LID_FAILED_TRANSACTION_TITLE");
			string message = Strings.GetStringFormat("LID_FAILED_TRANSACTION_MESSAGE", itemName);
			if (!Properties.IsBuildAmazon())
			{
				StandardDialog.CreateOK(title, message);
			}
			
			LangUtils.InvokeEvent(onEndPurchaseAction);
			EndPurchaise();
			
			analyticsContext.failCode = errCore;
			Env.gameAnalytics.IAPS__PURCHASE_FAILED(analyticsContext);
		}

		void EndPurchaise()
		{
			Env.netflow.DisableAutoResolver();
		}




		/// <summary>
		/// Builds the PlayerPrefs key from the result and the last played mission's order number.
		/// For example, a win on order number 5 gives "complete_mission_5".
		/// </summary>
		string GetStatName(bool win)
		{
			string name = string.Empty;
			if (win)
			{
				name = "complete_mission_";
			}
			else
			{
				name = "failure_mission_";
			}
			return name + reference.Get<MissionRef>(rules.gameState.LastPlayedMissionID).order_number;
		}

		/// <summary>
		/// Compares against counts already bumped by UpdateMissionSessionStats, so it only means
		/// "first" if that method ran first.
		/// </summary>
		bool IsFirstWinMissionSession()
		{
			return PlayerPrefs.GetInt(GetStatName(true), 0) == 1;
		}

		bool IsFirstLoseMissionSession()
		{
			return PlayerPrefs.GetInt(GetStatName(false), 0) == 1;
		}

		bool IsThirdLoseMissionSession()
		{
			return PlayerPrefs.GetInt(GetStatName(false), 0) == 3;
		}

		/// <summary>
		/// The count is kept per mission order number and per result, and it persists through
		/// PlayerPrefs across sessions.
		/// </summary>
		void UpdateMissionSessionStats(bool win)
		{
			string statName = GetStatName(win);
			int count = PlayerPrefs.GetInt(statName, 0);
			count++;
			PlayerPrefs.SetInt(statName, count);
		}
		
		
		
		#region WatsNewStuff


		/// <summary>
		/// Shows a badge when a what's-new path exists and differs from the last one saved.
		/// Example: stored "a", current "b" shows the badge; after SetWhatsNewWasReaded it is gone
		/// until the path changes again.
		/// </summary>
		public bool IsWhatsNewHasBadge()
		{
			string whatsNewPath = GetWhatsNewDialogPath();
			return !String.IsNullOrEmpty(whatsNewPath) && !String.Equals(PlayerPrefs.GetString(WHATS_NEW_PLAYER_PREF_ID, String.Empty), whatsNewPath);
		}
		
		
		public void SetWhatsNewWasReaded()
		{
			// Saves the current path, so the badge clears until a different path appears.
			PlayerPrefs.SetString(WHATS_NEW_PLAYER_PREF_ID, GetWhatsNewDialogPath());
		}
		
		public bool IsWhatsNewAvailable()
		{
			// True whenever a what's-new path is set, whether or not it has been read.
			return !String.IsNullOrEmpty(GetWhatsNewDialogPath());

		}
		#endregion
	}
}
