/*
 * Queues reward popups, timed-upgrade records and a support drone hint in PlayerPrefs, and starts
 * and finishes challenge duels, Facebook server calls and subscription checks for the Play
 * service. The reward queues are single comma-joined strings: the add methods append an entry, the
 * TryToShow methods read only the first entry back, and the remove methods rebuild the string
 * without the matching entry. A challenge duel runs in order: TryStartChallenge,
 * StartChallengeDuel (sets the gameplay flag and sends the start command),
 * StartChallengeDuelGameplay, then FinishChallengeDuel and ProcessFinishChallengeDuel (clears the
 * flag and shows the result). Facebook methods send server commands and hand the response, or a
 * made-up "OK" response when nothing is sent, to the caller's callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Facebook;
using Zenmetor.Plugins.ASocial;
using Zenmetor.StringInterning;
using UnityEngine;
using EventType = Zenmetor.ContractKiller3.Model.EventType;

namespace Services
{
	public partial class Play
	{
		public string GetWhatsNewDialogPath()
		{
			// Falls back to an empty string when the reference data has no entry for the
			// what's-new path id.
			return RefUtils.GetStringOrDefault(reference, WHATS_NEW_PATH_REF_ID, string.Empty);
		}

		public void TryToShowClanWarsRewardDialog()
		{
			// Shows nothing while a reward popup is already up, while no screen manager exists, or
			// while a drone tutorial, or an elite or MDU tutorial that blocks dialogs, is running;
			// the queued reward stays stored for a later call.
			if (ClanWarsSeasonRewardDialog.IsPopupShown() || !ScreensManager.Exists() ||
				TutorialProps.DroneTutorialInProgress || TutorialProps.SupportDroneTutorialInProgress ||
				(TutorialProps.EliteModeTutorialInProgress && !Env.eliteModeTutorial.CanShowDialogs) ||
				(TutorialProps.MDUTutorialInProgress && !Env.mduTutorial.CanShowDialogs))
			{
				return;
			}
			string val = PlayerPrefs.GetString(CLANWARS_SEASON_REWARDS_FOR_SHOW, string.Empty);
			if (!string.IsNullOrEmpty(val))
			{
				List<ClanWarSeasonPrefsSave> rewards = RefUtils.ReadAll<ClanWarSeasonPrefsSave>(val);
				// Only the first queued reward is shown per call, with its stored rank.
				if (rewards.Count > 0)
				{
					InternedString rewardId = rewards[0].rewardId;
					ClanWarSeasonRewardRef rewardRef = reference.Get<ClanWarSeasonRewardRef>(rewardId);
					ClanWarsSeasonRewardDialog.CreatePopupsForReward(rewardRef, rewards[0].rank, null);
				}
			}
		}

		public void AddClanWarsSeasonRewardToList(string rewardId, long rank, string eventId)
		{
			string val = PlayerPrefs.GetString(CLANWARS_SEASON_REWARDS_FOR_SHOW);
			// Each entry is written as "rewardId-X,rank-N,eventId-E", and entries are joined with
			// a comma, so a second reward makes the string
			// "rewardId-A,rank-1,eventId-E,rewardId-B,rank-3,eventId-F".
			val += (string.IsNullOrEmpty(val) ? string.Empty : ",") + "rewardId-" + rewardId + ",rank-" + rank + ",eventId-" + eventId;
			PlayerPrefs.SetString(CLANWARS_SEASON_REWARDS_FOR_SHOW, val);
		}

		public void RemoveClanWarsSeasonRewardFromList(string id)
		{
			string str = PlayerPrefs.GetString(CLANWARS_SEASON_REWARDS_FOR_SHOW);

			if (!string.IsNullOrEmpty(str))
			{
				List<ClanWarSeasonPrefsSave> lst = RefUtils.ReadAll<ClanWarSeasonPrefsSave>(str);
				// List.Find returns the first entry whose rewardId matches, so only one entry is
				// dropped when the same reward was queued twice.
				ClanWarSeasonPrefsSave itemForRemove = lst.Find(p => p.rewardId == id);
				if (itemForRemove != null)
				{
					lst.Remove(itemForRemove);
				}
				// The rest of the list is written back in the same format the add method uses, so
				// later reads see the same layout; an empty list stores an empty string.
				str = string.Empty;
				foreach (ClanWarSeasonPrefsSave item in lst)
				{
					str += (string.IsNullOrEmpty(str) ? string.Empty : ",") + "rewardId-" + item.rewardId + ",rank-" + item.rank + ",eventId-" + item.eventId;
				}
				PlayerPrefs.SetString(CLANWARS_SEASON_REWARDS_FOR_SHOW, str);
			}
		}

		private void AddPVPEventRewardToList(string rewardId, long rank, string eventId, bool isClanEvent = false)
		{
			string val = PlayerPrefs.GetString(PVP_EVENT_REWARDS_FOR_SHOW);
			// Same layout as the clan wars queue plus an ",isClanEvent-" field, which bool
			// formatting writes as "True" or "False".
			val += (string.IsNullOrEmpty(val) ? string.Empty : ",") + "rewardId-" + rewardId + ",rank-" + rank + ",eventId-" + eventId + ",isClanEvent-" + isClanEvent;
			PlayerPrefs.SetString(PVP_EVENT_REWARDS_FOR_SHOW, val);
		}

		public void RemovePVPEventRewardFromList(string id)
		{
			string str = PlayerPrefs.GetString(PVP_EVENT_REWARDS_FOR_SHOW);

			if (!string.IsNullOrEmpty(str))
			{
				List<PVPEventRewardPrefsSave> lst = RefUtils.ReadAll<PVPEventRewardPrefsSave>(str);
				PVPEventRewardPrefsSave itemForRemove = lst.Find(p => p.rewardId == id);
				if (itemForRemove != null)
				{
					lst.Remove(itemForRemove);
				}
				str = string.Empty;
				foreach (PVPEventRewardPrefsSave item in lst)
				{
					// Rebuilds every remaining entry with its isClanEvent field so the layout
					// matches what AddPVPEventRewardToList writes.
					str += (string.IsNullOrEmpty(str) ? string.Empty : ",") + "rewardId-" + item.rewardId + ",rank-" + item.rank + ",eventId-" + item.eventId + ",isClanEvent-" + item.isClanEvent;
				}
				PlayerPrefs.SetString(PVP_EVENT_REWARDS_FOR_SHOW, str);
			}
		}

		public void TryToShowPVPEventRewardDialogs()
		{
			if (PVPEventRewardDialog.IsPopupShown() || !ScreensManager.Exists() ||
				TutorialProps.DroneTutorialInProgress || TutorialProps.SupportDroneTutorialInProgress ||
				(TutorialProps.EliteModeTutorialInProgress && !Env.eliteModeTutorial.CanShowDialogs) ||
				(TutorialProps.MDUTutorialInProgress && !Env.mduTutorial.CanShowDialogs))
			{
				return;
			}
			string val = PlayerPrefs.GetString(PVP_EVENT_REWARDS_FOR_SHOW, string.Empty);
			if (!string.IsNullOrEmpty(val))
			{
				List<PVPEventRewardPrefsSave> rewards = RefUtils.ReadAll<PVPEventRewardPrefsSave>(val);
				if (rewards.Count > 0)
				{
					InternedString rewardId = rewards[0].rewardId;
					PVPEventRewardRef rewardRef = reference.Get<PVPEventRewardRef>(rewardId);
					// Find is used for the event, so an event id missing from the reference data
					// gives the default event type instead of stopping the popup.
					PVPEventRef eventRef = reference.Find<PVPEventRef>(rewards[0].eventId);
					EventType eventType = eventRef != null ? eventRef.eventType : default(EventType);
					PVPEventRewardDialog.CreatePopupsForReward(rewardRef, rewards[0].rank, null, eventType, rewards[0].isClanEvent);
				}
			}
		}

		/// <summary>
		/// Shows the support drone explanation at most once, only outside tutorials and only before
		/// the support drone tutorial is completed.
		/// </summary>
		public void TryToShowSDExplanationDialog()
		{
			if (!ScreensManager.Exists())
				return;

			if (TutorialProps.InProgress)
				return;

			if (rules.gameState.SupportDroneTutorialCompleted)
				return;

			if (TutorialProps.SupportDroneTutorialInProgress ||
				(TutorialProps.EliteModeTutorialInProgress && !Env.eliteModeTutorial.CanShowDialogs) ||
				(TutorialProps.MDUTutorialInProgress && !Env.mduTutorial.CanShowDialogs))
			{
				return;
			}

			// The pref is set to 1 right after the dialog is created, so it is never shown again
			// on this device.
			if (PlayerPrefs.GetInt(SUPPORT_DRONE_INFO_BEFORE_TUTORIAL, 0) == 1)
				return;

			// A player who owns support drone weapons always qualifies; one without them needs at
			// least one craft part that adds fusion value to a drone or drone weapon.
			if (rules.gameState.Inventory.GetSupportDroneWeapons().Count == 0)
			{
				Dictionary<CraftPartRef, long> craftParts = rules.gameState.Inventory.GetAllCountableItemsOfType<CraftPartRef>(reference,
					entity => entity.fusion_value_for_drone > 0 || entity.fusion_value_for_drone_weapon > 0);

				if (craftParts.Count == 0)
					return;
			}

			SupportDroneExplanationDialog.Create();
			PlayerPrefs.SetInt(SUPPORT_DRONE_INFO_BEFORE_TUTORIAL, 1);
		}

		private void AddUpgradeWithTimer(string upgrade, string upgradableItem)
		{
			// Stores pairs as "upgrade,item" joined by semicolons, for example "u1,w1;u2,w2".
			string val = PlayerPrefs.GetString(UPGRADE_STARTED_WITH_TIMER);
			string result = upgrade + "," + upgradableItem;
			PlayerPrefs.SetString(UPGRADE_STARTED_WITH_TIMER, val + (string.IsNullOrEmpty(val) ? string.Empty : ";") + result);
		}

		public string[] GetUpgradesStartedWithTimer()
		{
			string val = PlayerPrefs.GetString(UPGRADE_STARTED_WITH_TIMER);
			// An empty pref gives a one-element array holding an empty string, which
			// UpdateUpgradesStartedWithTimer skips.
			return val.Split(";".ToCharArray());
		}

		/// <summary>
		/// Keeps only the well-formed pairs whose upgrade the inventory does not yet have, so pairs
		/// whose upgrade has been applied are dropped from the pref.
		/// </summary>
		public void UpdateUpgradesStartedWithTimer()
		{
			string val = string.Empty;
			string[] upgradeables = GetUpgradesStartedWithTimer();
			for (int i = 0; i < upgradeables.Length; i++)
			{
				// Entries that are empty or too short to hold "a,b" are dropped along with pairs
				// that do not split into exactly two parts.
				if (!string.IsNullOrEmpty(upgradeables[i]) && upgradeables[i].Length > 2)
				{
					string[] strs = upgradeables[i].Split(",".ToCharArray());
					if (strs.Length == 2)
					{
						// The stored order is upgrade then item, while HasUpgrade takes the item
						// first, hence strs[1] before strs[0].
						if (!rules.gameState.Inventory.HasUpgrade(strs[1], strs[0]))
						{
							val += (string.IsNullOrEmpty(val) ? string.Empty : ";") + upgradeables[i];
						}
					}
				}
			}
			PlayerPrefs.SetString(UPGRADE_STARTED_WITH_TIMER, val);
		}
		// General challenge dialogs & logic

		public void TryStartChallenge(IUserProfileData profileData, zenmetor.Telbeto.PlayerInfo playerInfo, int level,
			long opponentVP, float baseTier, string mailId, int clanLevel)
		{
			if (!rules.CanConsumeEnergy(rules.consts.challengeEnergyCost)) // Cannot have a duel at the moment
			{
				EnergyDialog.Create();
			}
			else if (profileData != null && playerInfo != null && rules.CanStartChallenge(mailId, Env.serverTime.UtcNow, Env.serverTime.UtcNow))
			{
				// The required PVP download packs are checked first; the server start and the
				// gameplay launch only run from that dialog's completion callback.
				GirlDownloadPacksDialog.Create(GetRequiredDLCPacksForPVP(), true, () =>
				{
					DialogWait.ShowModal();
					// The wait modal stays up until the server has accepted the duel, then the
					// opponent's base is loaded.
					StartChallengeDuel(playerInfo.playerId, mailId, baseTier, () =>
					{
						DialogWait.HideModal();
						StartChallengeDuelGameplay(profileData, playerInfo, level, opponentVP, clanLevel);
					});
				});
			}
		}

		/// <summary>
		/// Builds the opponent's mission from the opponent's profile: base upgrades, the power of
		/// the equipped sniper and assault weapons, drone data, robots and personal contribution
		/// level.
		/// </summary>
		private void StartChallengeDuelGameplay(IUserProfileData profileData, zenmetor.Telbeto.PlayerInfo playerInfo,
			int level, long opponentVP, int clanLevel)
		{
			UpgradesData upgrades = profileData.GetBaseUpgrades();
			List<BaseUpgradeRef> upgradesRef = InventoryUtils.GetUpgradesRef<BaseUpgradeRef>(Env.play.reference, upgrades);
			IEnumerable<string> equippedWeapons = profileData.GetEquippedWeaponsIds();
			PlayerWeaponRef sniperWeaponRef = Env.play.rules.GetEquippedWeaponByType(WeaponType.Sniper, equippedWeapons);
			long sniperPower = profileData.GetEquippedWeaponPower((string) sniperWeaponRef.id);

			PlayerWeaponRef assaultWeaponRef = Env.play.rules.GetEquippedWeaponByType(WeaponType.Assault, equippedWeapons);
			long assaultPower = profileData.GetEquippedWeaponPower((string) assaultWeaponRef.id);

			PersonalRules prules = Env.play.rules.GetPersonalRules();
			PersonalContributionLevelRef personalContributionRef =
				prules.FindContributionLevelByXp(profileData.GetPersonalContributionExp(), 0);

			BaseDescriptor opponentBase = new BaseDescriptor(profileData.GetBaseRoomSetId(),
				profileData.GetBaseUnitSetId(), upgradesRef, level);

			// Mission must be assigned before PrototypeGame.Start, and the opponent name is saved
			// in static data for the result dialog.
			PrototypeGame.Mission = MissionDescriptor.CreateChallengeDuel(opponentBase, profileData.GetEquippedBodySkinId(),
				sniperPower, assaultPower, profileData.GetDroneData(), profileData.GetDroneEquippedWeapons().ToList(),
				false, clanLevel, personalContributionRef.level
			);
			PrototypeGame.Mission.SetRobotsData(profileData.GetRobots());
			Env.staticData.OpponentName = playerInfo.nickName;
			Env.gameAnalytics.PROG__MISSION_STARTED__PVP((int) opponentVP);
			PrototypeGame.Start();
		}

		public void StartChallengeDuel(string opponentId, string mailId, float opponentBaseTier, Action onComplete)
		{
			// The gameplay flag is set before queued operations are flushed and is only reset in
			// ProcessFinishChallengeDuel.
			Env.flags.Set(EnvFlags.GameplayRunning);
			Env.netflow.FlushOperationsQueue(() => StartChallengeDuelImpl(opponentId, mailId, opponentBaseTier, onComplete));
		}

		private void StartChallengeDuelImpl(string opponentId, string mailId, float opponentBaseTier, Action onComplete)
		{
			// Notification display is paused here and resumed in the FinishChallengeDuel response.
			Env.helpShift.PauseDisplayNotifications();
			Env.cgs.SendCmd_startChallengeDuel(new Cmd_startChallengeDuel.Request.Parameters
				{
					opponentID = opponentId,
					revengedMailID = mailId,
					startDuelTime = Env.serverTime.UtcNow
				},
				response =>
				{
					// Local duel state and energy only change after the server has answered, and
					// the energy message lets listeners refresh their display.
					rules.CreateChallengeDuelData(opponentId, opponentBaseTier);
					rules.StartChallengeDuel(mailId, Env.serverTime.UtcNow);
					GameMessenger.Get<MessageEnergyChanged>().Send(rules.gameState.PlayerData.EnergyBars);
					LangUtils.InvokeEvent(onComplete);
				});
		}

		public void FinishChallengeDuel(MissionResult missionResult)
		{
			DialogWait.ShowModal();
			Env.cgs.SendCmd_finishChallengeDuel(new Cmd_finishChallengeDuel.Request.Parameters
					{
						result = missionResult
					},
				response =>
				{
					DialogWait.HideModal();
					Env.gameAnalytics.PROG__MISSION_ENDED(response.reward.Win, true);
					Analytics.Calculator.SetPlayerPVPReward(null);
					// The opponent skin id is read before Mission is cleared, because the result
					// dialog needs it after the leaderboard sync finishes.
					string skinId = PrototypeGame.Mission.OpponentSkinId;
					PrototypeGame.Mission = null;
					// Processing of the result waits until the mail leaderboards have synced.
					Env.SyncMailLeaderboards(() =>
					{
						ProcessFinishChallengeDuel(missionResult.armorSufferedDamage, skinId, response);
					});
					Env.helpShift.ResumeDisplayNotifications();
				});
		}

		private void ProcessFinishChallengeDuel(float armorSufferedDamage, string opponentSkinId,
			Cmd_finishChallengeDuel.Response response)
		{
			rules.SetBragData(response.mailId, rules.gameState.ActiveChallengeDuelData.opponentId, true);

			Env.flags.Reset(EnvFlags.GameplayRunning);

			if (Env.qualitySettings.Quality.currentQuality.disableRuntimeAnalytics)
				Env.gameAnalytics.tutorial.TryProcessQueue();

			List<StoreItemRef> droppedItems = new List<StoreItemRef>();
			// Dropped item ids not found in the reference data are skipped and left out of the
			// local reward, though the dialog still gets the raw id list.
			if (response.dropped_store_items != null && response.dropped_store_items.Count > 0)
				response.dropped_store_items.ForEach(i =>
				{
					StoreItemRef storeItem = reference.Get<StoreItemRef>(i);
					if (storeItem != null)
					{
						droppedItems.Add(storeItem);
					}
				});

			rules.FinishChallengeDuel(response.reward, droppedItems, Env.serverTime.UtcNow);
			rules.SetArmorSufferedDamageAfterMission(armorSufferedDamage);

			// Closing the result dialog announces the close and finalizes the mission.
			Action onClose = () =>
			{
				GameMessenger.Get<MessageGame>().Send(MessageGame.Type.ResultDialogClosed);
				FinalizeMission();
			};

			ResultChallengeDialog.Create(response.reward, true, Env.staticData.OpponentName, string.Empty, response.dropped_store_items,
				opponentSkinId, onClose);
		}

		/// <summary>
		/// Currency is spent and the daily challenge count refreshed locally before the server
		/// command is sent; the empty callback ignores the server's answer.
		/// </summary>
		public void BuyAndRechargeChallenges(StoreItemRef item, string currency, long price, bool withConversion)
		{
			TierCoefficientsRef tierCoeff = GetTierCoeffForItem(item, null);
			rules.ConsumeCurrency(item, currency, price, withConversion, tierCoeff, null, null);
			rules.RefreshChallengesCountToday();

			Env.gameAnalytics.ECO__CHALLENGES_ITEM_SOURCE(item, EventSource.Store, null);
			Env.cgs.SendCmd_buyAndRefillChallenges(new Cmd_buyAndRefillChallenges.Request.Parameters {
				itemId = (string)item.id,
				currencyType = currency,
				currencyAmount = price,
				withConversion = withConversion
				}, packet => { });
		}

		public void ProcessChallengePush(ServerPushPacket packet)
		{
			if (IsChallengeNotificationsEnabled() == true)
			{
				ResultChallengeDialog.Create(packet);
			}
		}

		public StoreItemRef GetRefillChallengesItem()
		{
			// Returns the first store item whose item is a ChallengeRefillRef, or null when none
			// exists.
			StoreItemRef refillItem =
				 reference.GetAll<StoreItemRef>().Find(i => i.item is ChallengeRefillRef);
			return refillItem;
		}

		public bool IsChallengeNotificationsEnabled()
		{
            // Notifications default to on when the pref was never set, and are off while a
            // tutorial blocks dialogs.
            return !TutorialProps.AnyDialogsBlockedByTutorialInProgress && (PlayerPrefs.GetInt(CHALLENGE_NOTIFICATION_SETTINGS_PREF_ID, 1) == 1);
		}


		public void SetChallengeNotifications(bool enabled)
		{
			PlayerPrefs.SetInt(CHALLENGE_NOTIFICATION_SETTINGS_PREF_ID, enabled ? 1 : 0);
		}

		// FB dialogs and logic
		public void FBLogin(Action<Cmd_fbLogin.Response> onComplete)
		{
			Env.gameAnalytics.SOC_FB_LOGIN(Env.fb.credentials.id);
			Credentials credentials = Env.fb.credentials;
			// The server call is made only when a login reward is due for this Facebook id and the
			// credentials are complete; otherwise an "OK" response is made up locally so callers
			// handle both paths the same way.
			if (PlayRulesFacebook.ShouldGiveRewardForFBLogin(rules, credentials.id) && credentials.ContainsFullInfo)
			{
				Env.cgs.SendCmd_fbLogin(new Cmd_fbLogin.Request.Parameters
			    {
				    player = new FacebookPlayer
				    {
				        fbId = credentials.id,
				        fbName = credentials.name
				    }
				},
				(resp) =>
				{
					if (resp.result == "OK")
					{
						// The Facebook id is stored before the reward is granted.
						PlayRulesFacebook.StoreFacebookID(rules, credentials.id);
						StoreItemRef reward = PlayRulesFacebook.GetLoginReward(rules);
						if (reward != null)
						{
							PlayRulesFacebook.GiveFacebookReward(Env.store, reward, EventSource.FbLogin);
							Env.fb.ShowLoginRewardDialog((string) reward.id);
						}
					}
					LangUtils.InvokeEvent(onComplete, resp);
				});
			}
			else
			{
				LangUtils.InvokeEvent(onComplete, new Cmd_fbLogin.Response{result = "OK"});
			}
		}

		public void FBInvite(IEnumerable<string> ids, Action<Cmd_fbMessage.Response> onComplete)
		{
			Env.gameAnalytics.SOC_FB_INVITE_SEND(Env.fb.credentials.id, new List<string>(ids));
			// When inviting is not allowed, no message is sent and the callback gets a made-up
			// "OK" response.
			if (PlayRulesFacebook.CanInviteFriends(rules))
			{
				Cmd_fbMessage.Request.Parameters request = new Cmd_fbMessage.Request.Parameters();
				FacebookEDSMessage message = new FacebookEDSMessage
				{
					from = new FacebookPlayer
					{
						fbId = Env.fb.credentials.id,
						fbName = Env.fb.credentials.name
					},
					to = new List<string>(ids),								
					messageType = FBMessageType.Invite
				};
				
				StoreItemRef reward = PlayRulesFacebook.GetInviteReward(rules);
				// The invite carries a gift id only when an invite reward is configured.
				if (reward != null)
				{
					message.giftId = (string) reward.id;
				}
												
				request.msg = message;
				Env.cgs.SendCmd_fbMessage(request, onComplete);
			}
			else
			{
				LangUtils.InvokeEvent(onComplete,
					new Cmd_fbMessage.Response
					{
						result = "OK"
					});
			}
		}

		public void FBUpdate(Action<Cmd_fbUpdate.Response> onComplete)
		{
			Cmd_fbUpdate.Request.Parameters Params = new Cmd_fbUpdate.Request.Parameters();
			// The Facebook id is sent only when the plugin returns one; otherwise the request goes
			// out with fb_id left unset.
			if (Zenmetor.Plugins.ASocial.Facebook.GetID() != null)
			{
				UnityEngine.Debug.Log("DDD: FBUpdate " + Zenmetor.Plugins.ASocial.Facebook.GetID()); 
				Params.fb_id = Zenmetor.Plugins.ASocial.Facebook.GetID();
			}
			Env.cgs.SendCmd_fbUpdate(Params, onComplete);
		}

		public void ClaimFBRewards(IEnumerable<FacebookEDSMessage> msgs, Action<Cmd_fbReceive.Response> onComplete)
		{
			// The ids of all messages go in one receive request.
			List<string> messageIds = new List<string>();
			foreach (FacebookEDSMessage message in msgs)
			{
				messageIds.Add(message.messageId);
			}

			Cmd_fbReceive.Request.Parameters request = new Cmd_fbReceive.Request.Parameters
			{
				facebookId = Zenmetor.Plugins.ASocial.Facebook.GetID(),
				messageIDs = messageIds
			};

			DialogWait.ShowModal();
			Env.cgs.SendCmd_fbReceive(request,
				resp =>
				{
					DialogWait.HideModal();
					// On "OK" the cached messages are cleared and each message's gift is granted;
					// the callback gets the response whatever its result.
					if (resp.result == "OK")
					{
						ASocial_Wrapper.Instance.AndroidGameServices._cachedMessages.Clear();
						foreach (FacebookEDSMessage message in msgs)
						{
							StoreItemRef reward = rules.reference.Find<StoreItemRef>(message.giftId);
							PlayRulesFacebook.GiveFacebookReward(Env.store, reward, EventSource.FbInvite);
							Env.gameAnalytics.SOC_FB_INVITE_ACCEPT(message.from.fbId);
						}
					}
					LangUtils.InvokeEvent(onComplete, resp);
				});
		}

		public bool IsSubscriptionActive(SubscriptionRef subRef)
		{
			return IsSubscriptionActive(subRef.iap_ref);
		}

		/// <summary>
		/// A null IAP ref counts as inactive; otherwise the subscription is active when the game
		/// state holds a subscription with the same product id.
		/// </summary>
		public bool IsSubscriptionActive(IAPRef iapRef)
		{
			if (iapRef == null)
			{
				return false;
			}

			if (!IsSubscriptionActiveNoGroup(iapRef.product_id))
			{
				return false;
			}
			return true;
		}

		private bool IsSubscriptionActiveNoGroup(InternedString productId)
		{
			return rules.gameState.subscriptions.Find(s => ((InternedString)s.productId == productId))
				!= null;
		}

		/// <summary>
		/// True when any subscription in the same sub group as subRef is active.
		/// </summary>
		public bool IsSubscriptionSubGroupActive(SubscriptionRef subRef)
		{
			return GetSubscriptionsSubGroup(subRef.group_index).Any(s => IsSubscriptionActive(s));
		}
	}
}
