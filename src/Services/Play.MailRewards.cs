/*
 * Client-side player actions and mail-driven rewards for the game service. Most actions either
 * change local state through `rules` and then send a matching server command whose response is
 * ignored, or send the command first and apply the change only in its callback. Mail handlers
 * decode message bodies, grant currency, CVA offer or PVP event rewards, then mark the mails read
 * and validate their removal through `Env.mail`. Two collections persist between calls:
 * `_activeCVAMessagesDialogs` stops the same message from opening a second reward dialog, and
 * `_cachedPvpRequiredPacks` holds the DLC packs needed for PVP.
 */
namespace Services
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Analytics;
	using DLC;
	using Zenmetor.ContractKiller3;
	using Zenmetor.ContractKiller3.Model;
	using Zenmetor.ContractKiller3.Game.Server;
	using zenmetor.Telbeto;
	using JSON = Zenmetor.JSON;
	using StringInterning = Zenmetor.StringInterning;

	public partial class Play : Service, IUserLevelProvider, IClanInventoryListener, IPlayRulesCallbackReceiver
	{
		/// <summary>
		/// The reset time is the stored completion time plus `reset_timer` seconds; a mission
		/// completed at 10:00 with `reset_timer` 3600 resets at 11:00. A mission with no recorded
		/// completion returns `DateTime.MinValue`.
		/// </summary>
		public DateTime GetTimeWhenMissionResets(MissionRef mission)
		{
			DateTime resetTime;
			if (rules.gameState.PlayerData.CompletedRepeatableMissions.TryGetValue(mission.id, out resetTime))
			{
				return resetTime + new TimeSpan(0, 0, mission.reset_timer);
			}
			return DateTime.MinValue;
		}

		/// <summary>
		/// Currency is spent and the set unlocked locally before the server command is sent, and
		/// the command's result is not checked. The store item is expected to wrap a
		/// `MissionsSetRef`, whose id is what gets unlocked.
		/// </summary>
		public void UnlockRepeatableMissionsSet(string storeItemId, string currency, bool withConversion)
		{
			var storeItem = reference.Get<StoreItemRef>(storeItemId);
			var missionsSet = storeItem.item as MissionsSetRef;
			var price = PlayRules.GetPrice(storeItem, currency);

			rules.ConsumeCurrency(storeItem, currency, price, withConversion, rules.GetCoeffsByTier(1), null, null);
			Env.gameAnalytics.ECO__ITEM_SOURCE(storeItem, EventSource.Store);

			rules.UnlockRepeatableMissionsSet(missionsSet.id);

			Env.cgs.SendCmd_unlockRepeatableMissionsSet(new Cmd_unlockRepeatableMissionsSet.Request.Parameters
			{
				id = storeItem.id,
				price = price,
				currencyType = currency,
				withConversion = withConversion,
			}, (result) => { });
		}

		/// <summary>
		/// Both messages are sent after the rules change, so listeners receive the new item count
		/// and energy bar values.
		/// </summary>
		public void ConsumeEnergyItem(CountableItemType itemType)
		{
			rules.ConsumeEnergyItem(itemType);

			GameMessenger.Get<MessageCountableAmountChanged>().Send(CountableItem.id(itemType), rules.gameState.Inventory.GetCountableItemCount(CountableItem.id(itemType)));
			GameMessenger.Get<MessageEnergyChanged>().Send(rules.gameState.PlayerData.EnergyBars);

			Env.cgs.SendCmd_consumeEnergyItem(new Cmd_consumeEnergyItem.Request.Parameters { type = itemType }, s => { });
		}

		/// <summary>
		/// The server time is updated before the leaderboard state so that anything in it that
		/// depends on time sees the fresh clock. `onComplete` receives the server's active
		/// leaderboard list.
		/// </summary>
		public void SyncLeaderboards(Action<List<LeaderboardInfo>> onComplete)
		{
			Env.cgs.SendCmd_leaderboardsSync(new Cmd_leaderboardsSync.Request.Parameters(), response =>
			{
				Env.serverTime.UpdateServerTime(response.serverTime);
				UpdateLeaderboardsParams(response.activeLeaderboards, response.lastLeaderboardSync, response.currentEventBracketLeaderboardNameForSend, response.seasonEngaged);

				LangUtils.InvokeEvent(onComplete, response.activeLeaderboards);
			});
		}

		/// <summary>
		/// The current event name is read before the rules update runs, so the finished-event check
		/// compares the event held before this sync against the new active list.
		/// </summary>
		private void UpdateLeaderboardsParams(List<LeaderboardInfo> activeLeaderboards, DateTime lastLeaderboardSync, string currentEventBracketLeaderboardNameForSend, string seasonEngaged)
		{
			CheckEventWasFinished(rules.gameState.PlayerData.CurrentEventName, activeLeaderboards);
			rules.UpdateLeaderboardsParams(activeLeaderboards, lastLeaderboardSync, currentEventBracketLeaderboardNameForSend);
			Env.clan.rules.UpdateLeaderboardsParams(activeLeaderboards, seasonEngaged);
		}

		/// <summary>
		/// An event counts as finished when the player has a current event name that no active
		/// leaderboard matches. An empty name means there is no event, and nothing is cleared.
		/// </summary>
		private void CheckEventWasFinished(string eventName, List<LeaderboardInfo> activeLeaderboards)
		{
			if (!string.IsNullOrEmpty(eventName))
			{
				var foundLeaderboard = activeLeaderboards.Find(l => string.Equals(l.leaderboard, eventName));
				if (foundLeaderboard == null)
				{
					rules.ClearEventVars();
				}
			}
		}

		/// <summary>
		/// Returns the first active leaderboard whose text before the first underscore is exactly
		/// "TopScoreVP". For example, "TopScoreVP_3" matches and "TopScoreVPX_1" does not. If none
		/// matches, the plain base name is returned.
		/// </summary>
		public string GetLeaderboardName()
		{
			foreach (string leaderboard in rules.gameState.PlayerData.ActiveLeaderboards)
			{
				string[] leaderboardName = leaderboard.Split('_');
				if (leaderboardName[0] == "TopScoreVP")
				{
					return leaderboard;
				}
			}
			return "TopScoreVP";
		}

		public string GetClanLeaderboardName()
		{
			return "ClanScoreVP";
		}

		/// <summary>
		/// After the step changes, mail and leaderboards are synced with a no-op completion.
		/// </summary>
		public void SetTutorialStep(TutorialData.Step tutorialStep, bool invokeRules)
		{
			PlayTutorial.SetStep(rules, tutorialStep, invokeRules);

			Env.SyncMailLeaderboards(() => { });

		}

		/// <summary>
		/// Settings are applied to the running game, stored in rules, and then sent to the server,
		/// whose reply is ignored.
		/// </summary>
		public void SetGameSettings(GameSettingsData data)
		{
			ApplyGameSettings(data);
			rules.SetGameSettings(data.MusicEnabled, data.SoundsEnabled, data.SensivityLevel, data.NotificationsEnabled, data.BraggingEnabled);
			Env.cgs.SendCmd_setGameSettings(new Cmd_setGameSettings.Request.Parameters
											{
												musicEnabled = data.MusicEnabled,
												soundsEnabled = data.SoundsEnabled,
												sensivityLevel = data.SensivityLevel,
												notificationsEnabled = data.NotificationsEnabled,
												braggingEnabled = data.BraggingEnabled
											}, o =>
											{ /* nothing to do */ });
		}

		/// <summary>
		/// The currency reward is applied only after the server responds, and `onResponse` runs
		/// after that.
		/// </summary>
		public void OnPushNotificationsButtonPressed(int currencyAmount, Action onResponse)
		{
			Env.cgs.SendCmd_pushNotificationsButtonPressed(new Cmd_pushNotificationsButtonPressed.Request.Parameters(), response =>
			{
				rules.OnPushNotificationsButtonPressed(currencyAmount);
				LangUtils.InvokeEvent(onResponse);
			});
		}

		/// <summary>
		/// The auto resolver stays disabled and a modal wait dialog is shown until the server
		/// answers. The callback undoes both before notifying rules.
		/// </summary>
		public void OnRatedOrDeniedButtonPressed(bool denied)
		{
			HelpShiftTracking.OnRatedOrDenied(denied);
			Env.netflow.DisableAutoResolver();
			DialogWait.ShowModal();
			Env.cgs.SendCmd_ratedOrDeniedButtonPressed(new Cmd_ratedOrDeniedButtonPressed.Request.Parameters(), s =>
			{
				DialogWait.HideModal();
				Env.netflow.EnableAutoResolver();
				rules.OnRatedOrDeniedButtonPressed();
			});
		}

		/// <summary>
		/// The nickname travels as Base64 of its UTF-8 bytes; for example, "Bob" is sent as "Qm9i".
		/// Local, Telbeto and clan copies of the nickname change only on an OK result, while
		/// `onResponse` receives every result.
		/// </summary>
		public void ChangeNickname(string nickname, Action<Cmd_changeNickname.Response> onResponse)
		{
			Env.cgs.SendCmd_changeNickname(new Cmd_changeNickname.Request.Parameters
			{
				nickname = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(nickname))
			}, response =>
			{
				if (response.result == Zenmetor.ContractKiller3.Game.Server.Cmd_changeNickname.Response.Code.OK)
				{
					rules.ChangeNickname(nickname);
					zenmetor.Telbeto.Telbeto.Instance.playerInfo.nickName = nickname;
					Env.clan.ProcessPlayerNicknameChanged(nickname);
				}

				LangUtils.InvokeEvent(onResponse, response);
			});
		}

		/// <summary>
		/// Only the server time is taken from the response.
		/// </summary>
		public void CheckPartnerCurrency()
		{
			Env.cgs.SendCmd_checkPartnerCurrency(new Cmd_checkPartnerCurrency.Request.Parameters(), response =>
			{
				Env.serverTime.UpdateServerTime(response.serverTime);
			}, this, true);
		}

		/// <summary>
		/// Sums `gainHc` over unread messages only and collects their ids. For example, two unread
		/// messages worth 5 and 10 plus a read one worth 20 give 15. A total of zero or less
		/// returns without showing a dialog or touching the mails.
		/// </summary>
		public void AddPartnerCurrencyFrom(IEnumerable<MailMessage> messages)
		{
			int totalHc = 0;
			List<string> ids = new List<string>();
			foreach (var item in messages)
			{
				CurrencyNotifyBody messageBody = JSON.JSONCodec.Decode<CurrencyNotifyBody>(item.body, "Zenmetor.ContractKiller3.Game.Server.");
				if (!item.isRead)
				{
					ids.Add(item.id);
					totalHc += messageBody.gainHc;
				}
			}
			if (totalHc <= 0)
			{
				return;
			}
			// Accepting the dialog grants the currency, reports analytics and marks the unread
			// mails read. Closing the dialog only validates their removal, so they stay unread.
			HardCurrencyDialog.Create(totalHc, () =>
			{
				rules.AddCurrency(totalHc, rules.GetCurrencyRules().GetADsCurrency(), EventSource.CVA);
				// Counts the gain of every message not yet registered, read or unread, and
				// registers each one, so a later call does not count the same mail again.
				int kongregateCount = 0;
				foreach (var mailInfo in messages)
				{
					CurrencyNotifyBody messageBody = JSON.JSONCodec.Decode<CurrencyNotifyBody>(mailInfo.body, "Zenmetor.ContractKiller3.Game.Server.");
					if (!Calculator.IsKontagentAlreadyRegisterMail(mailInfo.id))
					{
						kongregateCount += messageBody.gainHc;
						Calculator.RegisterMail(mailInfo.id);
					}
				}
				Env.gameAnalytics.AD__AD_CONVERSION(kongregateCount);
				Env.mail.MarkMailAsReadCGS(ids, null);
				Env.mail.ValidateRemovedMails(ids);
			},
			(bool placeholder) => // closed dialog on Close Button (without show interstitial or getting reward)
			{
				Env.mail.ValidateRemovedMails(ids);
			});
		}

		/// <summary>
		/// While a CVA wait dialog is open, every passed message is only validated for removal.
		/// Nothing is granted and nothing is marked read.
		/// </summary>
		public void AddRewardFrom(IEnumerable<MailMessage> messages)
		{
			CVAOfferDialog activeSuccessDialog = CVAOfferDialog.GetActiveWaitDialog();
			if (activeSuccessDialog != null)
			{
				Env.mail.ValidateRemovedMails(messages.ToList().ConvertAll(t => t.id));
				return;
			}

			var ids = new List<string>();
			foreach (var item in messages)
			{
				if (!item.isRead)
				{
					ids.Add(item.id);
				}
				// The registration state is captured before registering, so `ProcessCVAOffers` can
				// report conversion analytics only the first time a mail is seen.
				var registered = Calculator.IsKontagentAlreadyRegisterMail(item.id);
				if (!registered)
				{
					Calculator.RegisterMail(item.id);
				}
				// Only "CVAOffer" mails are decoded and processed. Other subjects are just
				// registered and marked read.
				if (item.subject == "CVAOffer")
				{
					var messageBody = JSON.JSONCodec.Decode<CVAOfferNotifyBody>(item.body, "Zenmetor.ContractKiller3.Game.Server.");
					ProcessCVAOffers(messageBody, registered, item);
				}
			}
			Env.mail.MarkMailAsReadCGS(ids, null);
			Env.mail.ValidateRemovedMails(ids);
		}

		/// <summary>
		/// Handles each offer id in the message body. The reward from rules is granted only when
		/// the message is unread, and analytics are sent only when the mail was not already
		/// registered. Both happen even for ids missing from the reference data, which just skip
		/// the dialog.
		/// </summary>
		public void ProcessCVAOffers(CVAOfferNotifyBody message_body, bool analyticRegisteredMail, MailMessage message)
		{
			for (var i = 0; i < message_body.offersIds.Count; i++)
			{
				var offerRef = reference.Find<CVAOfferRef>(message_body.offersIds[i]);
				if (offerRef != null)
				{
					UpdateCVAOfferRewardData(offerRef);
					string messageId = message.id;
					// A free-items offer always opens its dialog. Any other offer needs a reward
					// item and no dialog already open for this message id. The id is removed from
					// the active set when its dialog finishes.
					if (offerRef is CVAFreeItemsRef)
					{
						_activeCVAMessagesDialogs.Add(messageId);
						ShowFreeItemsCVARewardDialog(offerRef, () => _activeCVAMessagesDialogs.Remove(messageId));
					}
					else if (!string.IsNullOrEmpty(offerRef.rewardItemId) && !_activeCVAMessagesDialogs.Contains(message.id))
					{
						_activeCVAMessagesDialogs.Add(messageId);
						CVAOfferDialog.Create(offerRef, CVAOfferDialog.DialogType.REWARD, () => _activeCVAMessagesDialogs.Remove(messageId));
					}
				}
				if (!analyticRegisteredMail)
				{
					Env.gameAnalytics.AD__AD_CONVERSION(offerRef, string.Empty);
				}
				if (!message.isRead)
				{
					rules.GetCVAOfferReward(message_body.offersIds[i], Env.serverTime.UtcNow);
				}
			}
		}

		/// <summary>
		/// For a double-reward offer, the most recently added mission in `doubleRewardCVAMissions`
		/// supplies the win reward. The reward id is written onto the shared offer reference
		/// itself.
		/// </summary>
		public void UpdateCVAOfferRewardData(CVAOfferRef offer)
		{
			if (offer is CVAMissionDoubleRewardRef && rules.gameState.doubleRewardCVAMissions.Count > 0)
			{
				string missionId = rules.gameState.doubleRewardCVAMissions[rules.gameState.doubleRewardCVAMissions.Count - 1];
				var mission = reference.Find<MissionRef>(missionId);
				if (mission != null)
				{
					offer.rewardItemId = mission.reward_id_win;
				}
			}
		}

		/// <summary>
		/// The store id is the first mystery box of the free-spin reference. When the dialog
		/// finishes, a store screen already showing mystery box content is reopened. Otherwise the
		/// store is opened with that box's category set as default before the switch, and the item
		/// is selected after it. `onFinish` runs in both cases.
		/// </summary>
		public void ShowFreeItemsCVARewardDialog(CVAOfferRef offer, Action onFinish)
		{
			var storeId = Env.play.reference.Get<MysteryBoxFreeSpinRef>(offer.rewardItemId).mystery_box_id[0];
			CVAOfferDialog.Create(offer, CVAOfferDialog.DialogType.FREE_ITEMS, () =>
			{
				var currentScreen = ScreensManager.Instance.GetCurrentScreen();
				var currentStoreScreen = currentScreen as StoreScreen;
				if (currentStoreScreen != null && currentStoreScreen.GetCurrentStoreScreenContent() is StoreScreenContentMysteryBox)
				{
					currentStoreScreen.Reopen();
				}
				else
				{
					ScreensManager.Instance.SwitchTo<StoreScreen>((StoreScreen s) =>
					{
						StoreScreen.SetupAsDefault(Env.play.reference.Get<MysteryBoxRef>(storeId).category_id);
					}, (StoreScreen s) =>
					{
						s.SelectStoreItem(storeId);
					});
				}

				LangUtils.InvokeEvent(onFinish);
			});
		}

		/// <summary>
		/// A non-bracket event passes an empty bracket id.
		/// </summary>
		public void PVPEventFinished(PVPEventFinishedBody body, string mailID)
		{
			PVPEventFinished(body.leaderboard, "", body.leaderboardRank, body.clanLeaderboardRank, mailID);
		}

		public void PVPBracketEventFinished(PVPBracketEventFinishedBody body, string mailID)
		{
			PVPEventFinished(body.leaderboard, body.bracketId, body.leaderboardRank,  body.clanLeaderboardRank, mailID);
		}

		/// <summary>
		/// The event reference is looked up immediately, but all reward work waits until the mail
		/// is marked read. An unknown event id still gets its mail marked and validated, with
		/// nothing else done.
		/// </summary>
		public void PVPEventFinished(string eventId, string bracketId, long rank, long clanEventRank, string mailID)
		{
			var eventRef = reference.Find<PVPEventRef>(eventId);
			Env.mail.MarkMailAsReadCGS(mailID, () =>
			{
				Env.mail.ValidateRemovedMail(mailID);
				if (eventRef != null)
				{
					// Non-bracket events get two rules calls: one with the clan rank and the flag
					// set to true, one with the personal rank and the flag set to false. The ranks
					// are stored in `Calculator` around these calls and reset to 0 afterwards.
					if (eventRef.eventType != EventType.PVPBracketEvent)
					{
						Calculator.SaveGlobalEventRank((int) rank);
						Calculator.SaveClanEventRank((int) clanEventRank);
						Calculator.FinishPVPEvent(eventId);
						PVPEventRewardRef reward = rules.PVPEventFinished(clanEventRank, eventId, null, true, Env.serverTime.UtcNow);
						if (reward != null)
						{
							AddPVPEventRewardToList(reward.id, clanEventRank, eventId);
						}
						PVPEventRewardRef clanReward = rules.PVPEventFinished(rank, eventId, null, false, Env.serverTime.UtcNow);
						if (clanReward != null)
						{
							AddPVPEventRewardToList(clanReward.id, rank, eventId, false);
						}
						Calculator.SaveGlobalEventRank(0);
						Calculator.SaveClanEventRank(0);
					}
					else
					{
						Calculator.SaveBracketEventRank((int) rank);
						Calculator.FinishPVPEvent(eventId);
						PVPEventRewardRef reward = rules.PVPEventFinished(rank, eventId, bracketId, false, Env.serverTime.UtcNow);
						if (reward != null)
						{
							AddPVPEventRewardToList(reward.id, rank, eventId, false);
						}
						Calculator.SaveBracketEventRank(0);
					}

					// After the rewards are queued, their dialogs are shown and the player is
					// restarted and re-initialised from the updated game state.
					TryToShowPVPEventRewardDialogs();
					Env.player.Restart();
					Env.player.Init(reference, rules.gameState);
				}
			});
		}

		/// <summary>
		/// Rewards are shown only when the lost duel belongs to the player's current event. They
		/// cover the score range from AP-1 to AP; for example, AP 50 gives the range 49 to 50. A
		/// duel from another event is only marked read through Telbeto, without removal validation.
		/// </summary>
		public void PVPEventLostDuel(PVPEventLostDuelBody body, string mailID)
		{
			string eventId = body.eventName;
			if (string.Equals(eventId, rules.gameState.PlayerData.CurrentEventName))
			{
				var eventRef = reference.Find<PVPEventRef>(eventId);
				Env.mail.MarkAsReadTelbeTo(mailID, () =>
				{
					Env.mail.ValidateRemovedMail(mailID);
					int eventAP = rules.gameState.AP;
					List<PVPEventRewardRef> rewards = rules.GetCurrentEventScoreReward(eventAP - 1, eventAP);
					foreach (var reward in rewards)
						Zenmetor.ContractKiller3.PVPEventRewardDialog.CreatePopupsForReward(reward, null, null, eventRef.eventType);
				});
			}
			else
			{
				Telbeto.Instance.MarkMailAsRead(mailID, s => { }, TelbetoMailTimeout);
			}
		}

		public List<OptionalAssetRef> GetAvailableOptionalAssetsByTag(string tag)
		{
			return reference.GetAll<OptionalAssetRef>().Where(a => a.tag == tag && IsOptionalAssetAvailable(a)).ToList();
		}

		public bool HasAvailableOptionalAssetsByTag(string tag)
		{
			return reference.GetAll<OptionalAssetRef>().Any(a => a.tag == tag && IsOptionalAssetAvailable(a));
		}

		/// <summary>
		/// An asset tied to a skin is available only while that body skin is equipped. It is then
		/// available when asset bundles are off, when it has no pack, or when its pack is up to
		/// date.
		/// </summary>
		public bool IsOptionalAssetAvailable(OptionalAssetRef optionalAsset)
		{
			if (!string.IsNullOrEmpty(optionalAsset.for_equipped_skin))
			{
				string equippedSkin = rules.gameState.Inventory.GetEquippedBodySkin();
				if (optionalAsset.for_equipped_skin != equippedSkin)
				{
					return false;
				}
			}
			
			return !Env.props.UseAssetBundles || string.IsNullOrEmpty(optionalAsset.pack_id) || Env.dlc.dlc.GetPackStatus(optionalAsset.pack_id) == AssetBundlePack.Status.UpToDate;				
		}

		/// <summary>
		/// The cache is filled only while it is empty. It takes the PVP packs, the mandatory flow
		/// packs, the skin appearance packs and the support drone weapon packs. The caller receives
		/// the cache collection itself.
		/// </summary>
		public IEnumerable<StringInterning.InternedString> GetRequiredDLCPacksForPVP()
		{
			if (_cachedPvpRequiredPacks.Count <= 0)
			{
				List<StringInterning.InternedString> packs = _pvpPacks.Get();
				for (int i = 0; i < packs.Count; i++)
					_cachedPvpRequiredPacks.Add(packs[i]);

				foreach (var packRequiredForFlow in DLCFlow.GetMandatoryPacksToLoad())
				{
					if (!StringInterning.InternedString.IsNullOrEmpty(packRequiredForFlow))
					{
						_cachedPvpRequiredPacks.Add(packRequiredForFlow);
					}
				}

				var skins = reference.GetAll<PlayerBodySkinRef>();
				for (int i = 0; i < skins.Count; i ++)
				{
					var skin = skins[i];
					if (StringInterning.InternedString.IsNullOrEmpty(skin.skinAppearance))
					{
						continue;
					}

					var appearance = reference.Get<EnemyAppearanceRef>(skin.skinAppearance);

					foreach (StringInterning.InternedString appearancePack in appearance.pack_id)
					{
						if (!StringInterning.InternedString.IsNullOrEmpty(appearancePack))
						{
							_cachedPvpRequiredPacks.Add(appearancePack);
						}
					}
				}

				var weapons = reference.GetAll<SupportDroneWeaponRef>();
				foreach (var weapon in weapons)
				{
					var pack = weapon.pack_id;
					if (!string.IsNullOrEmpty(pack) && !_cachedPvpRequiredPacks.Contains(pack))
					{
						_cachedPvpRequiredPacks.Add(pack);
					}
				}
			}

			// Packs for the active invasion bot's missions are checked on every call and added to
			// the persistent cache when absent, so they remain there after the invasion changes.
			if (invasion.activeInvasionBotRef != null)
			{
				foreach (MissionRef mission in invasion.activeInvasionBotRef.missions)
				{
					foreach (StringInterning.InternedString pack in mission.pack_id)
					{
						if (!string.IsNullOrEmpty(pack) && !_cachedPvpRequiredPacks.Contains(pack))
						{
							_cachedPvpRequiredPacks.Add(pack);
						}
					}
				}					
			}
			
			return _cachedPvpRequiredPacks;
		}

		/// <summary>
		/// A null or empty pack list never needs a download. Otherwise a download is needed only
		/// when asset bundles are in use and the combined status is neither UpToDate nor Unloaded.
		/// </summary>
		public bool IsDLCNeedDownloadPacks(IEnumerable<StringInterning.InternedString> packs)
		{
			if (packs == null || packs.Count() == 0)
			{
				return false;
			}

			AssetBundlePack.Status packsStatus = DLCDownloadManager.GetPacksStatus(packs);

			return Env.props.UseAssetBundles && packsStatus != AssetBundlePack.Status.UpToDate && packsStatus != AssetBundlePack.Status.Unloaded;
		}

		/// <summary>
		/// The name index is the absolute seed modulo the name count, so the same player always
		/// gets the same bot name. For example, seed -7 with 3 names picks index 1.
		/// </summary>
		public string GetPVPWalledGardenBotName(PVPWalledGardenBotRef bot)
		{
			return bot.names[UnityEngine.Mathf.Abs(PlayerUniqueSeed) % bot.names.Count];
		}

		/// <summary>
		/// Online, the seed is the hash of the player id. Offline, it is the hash of the device's
		/// unique identifier.
		/// </summary>
		public static int PlayerUniqueSeed {
			get {
				if (Env.props.Online) {
					return Telbeto.Instance.playerInfo.playerId.GetHashCode();
				}
				else {
					return UnityEngine.SystemInfo.deviceUniqueIdentifier.GetHashCode();
				}
			}
		}

		/// <summary>
		/// The local tutorial state changes only after the server responds.
		/// </summary>
		public void CompleteDroneTutorial()
		{
			Env.cgs.SendCmd_completeDroneTutorial(new Cmd_completeDroneTutorial.Request.Parameters(), response =>
			{
				rules.CompleteDroneTutorial();
			});
		}

		public void CompleteSupportDroneTutorial()
		{
			Env.cgs.SendCmd_completeSupportDroneTutorial(new Cmd_completeSupportDroneTutorial.Request.Parameters(), response =>
			{
				rules.CompleteSupportDroneTutorial();
			});
		}

		public bool IsEliteModeTutorialCompleted()
		{
			return rules.gameState.EliteModeTutorialState == EliteModeTutorialState.Completed;
		}

		/// <summary>
		/// The state is set locally first, and the server's reply is ignored.
		/// </summary>
		public void SetEliteModeTutorialState(EliteModeTutorialState newState)
		{
			rules.SetEliteModeTutorialState(newState);
			Env.cgs.SendCmd_setEliteModeTutorialState(new Cmd_setEliteModeTutorialState.Request.Parameters { state = newState }, response =>
			{
				// DO NOTHING
			});
		}

		public bool IsMDUTutorialCompleted()
		{
			return rules.gameState.MDUTutorialState == MDUTutorialState.Completed;
		}
	}
}
