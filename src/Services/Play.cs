/*
 * Connects the game's reference data and saved game state to the client play rules, and turns rule
 * callbacks into UI messages, clan updates, analytics and dialogs. Reference data is parsed from a
 * stream, wrapped and assigned. Its common values and store item lists are built from it, and game
 * state is then converted and wrapped in ClientPlayRules. Rules call back through the listener and
 * receiver interfaces, and those handlers forward changes to GameMessenger, the clan service and
 * the public power events. Reset and ResetReference clear the per-session caches and the pending
 * VIP reward check so a new session starts clean.
 */
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Services;
using Zenmetor.ContractKiller3.Facebook;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game;
using Zenmetor.ContractKiller3.Model;
using Zenmetor;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.Platform;
using Zenmetor.SoundManager;
using Zenmetor.JSON;
using Zenmetor.ZenmetorAnalytic;
using Zenmetor.ZenmetorAnalytic.Facebook;
using Analytics;
using Zenmetor.Localization;
using Zenmetor.AOps;
using Zenmetor.StringInterning;

namespace Services
{
	public partial class Play: Service, IClanInventoryListener, IUserLevelProvider, IPlayRulesCallbackReceiver
	{
		/// <summary>
		/// False while the GameplayRunning flag is set, so callers can hold back network traffic
		/// during active gameplay.
		/// </summary>
		public bool NetworkCommunicationAllowed { get { return !Env.flags.Has (EnvFlags.GameplayRunning); } }

		/// <summary>
		/// Raised from OnAttackPowerChanged after the clan member state is updated; Reset drops all
		/// subscribers.
		/// </summary>
		public System.Action attackPowerChanged;
		/// <summary>
		/// Raised from OnBasePowerChanged; cleared by Reset.
		/// </summary>
		public System.Action basePowerChanged;
		/// <summary>
		/// Raised from OnDronePowerChanged; cleared by Reset.
		/// </summary>
		public System.Action supportDronePowerChanged;
		
		public IClientRuntimeReference reference;
		public PlayRules rules;
		public PlayConsts playConsts;
		
		public EvolvedWeaponParametersCache evolvedWeaponParametersCache = new EvolvedWeaponParametersCache();
		// used by Endless Mode
		public EndlessModeNetflow endless;
		long _wantedBoosts = 0; // needed to send requests with all actual boosts and to request only when we need to add or upgrade boost
		Dictionary <InternedString, object> _storeItemByItemId;
		IEnumerable <StoreItemRef> _orderedStoreItems;
		List <string> _activeCVAMessagesDialogs = new List <string> ();
		const string PVP_EVENT_REWARDS_FOR_SHOW = "PVP_EVENT_REWARDS_FOR_SHOW_NEW";
		const string PVP_PACKS_COMMON_REF_ID = "pvp_requirement_packs";
		const string WHATS_NEW_PATH_REF_ID = "whats_new_dialog_path";
		const string WHATS_NEW_PLAYER_PREF_ID = "whats_new_dialog";
		const string CLANWARS_SEASON_REWARDS_FOR_SHOW = "CLANWARS_SEASON_REWARDS_FOR_SHOW";
		const string UPGRADE_STARTED_WITH_TIMER = "UPGRADE_STARTED_WITH_TIMER_5_0_2";
		const string SUPPORT_DRONE_INFO_BEFORE_TUTORIAL = "SUPPORT_DRONE_INFO_BEFORE_TUTORIAL";
		const string EVOLVED_WEAPON_EFFECT_REF_ID = "evolved_weapon_effect";
		const string USE_PERCENT_STRING_FOR_VAULT = "use_percent_string_for_vault";
		const string CHALLENGE_NOTIFICATION_SETTINGS_PREF_ID = "local_setting_challenge_notification_enabled";
		const string CVA_OFFER_ID = "cva_offer_id";
		const string EARLY_UNLOCK_PREFIX = "early_unlock_";
		const string STORE_ITEM_MARK_PREFIX = "item_mark_";
		float TelbetoMailTimeout = 5f;
		
		/// <summary>
		/// These common values are read from the reference each time AssignReference runs.
		/// </summary>
		CommonValue<List <InternedString>> _pvpPacks;
		CommonValue<InternedString> _evolvedWeaponEffect;
		CommonValue<bool> _usePercentStringForVault;
		/// <summary>
		/// Store items with at least one non-empty badge text, rebuilt on every
		/// RefreshAllReferences and sorted by sale order.
		/// </summary>
		List <StoreItemRef> _overridenBadgedStoreItems = new List <StoreItemRef> ();
		HashSet <InternedString> _cachedPvpRequiredPacks = new HashSet <InternedString> ();
		/// <summary>
		/// Pending VIP reward check started by OnCurrencyAmountChanged; Reset terminates it.
		/// </summary>
		ActionSequence _checkVIPEventSequence;
		/// <summary>
		/// Part of the trigger condition for the VIP check; while true, the check keeps waiting.
		/// </summary>
		bool _checkVIPEventCommandInProgress;
		/// <summary>
		/// True from the first step of the VIP check sequence until its last step, so further
		/// currency changes in that window start no new check.
		/// </summary>
		bool _checkVIPEventInProgress;

		OpponentStatsPVP _lastDuelOpponentStats;
		const string HC_CONFIRM_ENABLED = "hc_confirm_enabled";

		public Play ()
		{
		}

		/// <summary>
		/// Yields null if the rules return invasion rules of another type, since the cast uses
		/// "as".
		/// </summary>
		public ClientInvasionRules invasion {
			get {
				return rules.GetInvasionRules () as ClientInvasionRules;
			}
		}

		/// <summary>
		/// Parses the stream into a wrapped reference, and once that operation finishes assigns the
		/// result through the other AssignReference overload.
		/// </summary>
		public IFunc <IClientRuntimeReference> AssignReference (Stream referenceContent)
		{
			var f = ParseReferenceData (referenceContent);
			return f.Finally (func => 
			{
				AssignReference (func.result);
			});
		}

		public void AssignGameState (GameState gameState)
		{
			// Old save formats are upgraded before the rules are built, so ClientPlayRules only
			// ever sees the newest GameState layout.
			gameState = Zenmetor.ContractKiller3.Game.Server.GameStateVersioning.ConvertToNewest (gameState, reference);

			rules = new ClientPlayRules (reference, Env.store, gameState, this);
			ApplyGameSettings(gameState.gameSettingsData);
			// Built after rules so endless mode works on the newly assigned rules and not on those
			// of an earlier session.
			endless = new EndlessModeNetflow (rules);
			ScoreReporter.ReportScore ();
			// Cached weapon parameters come from the old state and must be rebuilt for the new
			// one.
			evolvedWeaponParametersCache.Invalidate ();
		}

		public void AssignReference (IClientRuntimeReference referenceToAssign)
		{
			reference = referenceToAssign;

			// playConsts and the Env notification happen only for a non-null reference.
			if (reference != null)
			{
				playConsts = new PlayConsts (reference);
				
				Env.OnReferenceAssigned ();
			}

			_pvpPacks = referenceToAssign.GetCommonValue <List <InternedString>>((InternedString)PVP_PACKS_COMMON_REF_ID);
			_evolvedWeaponEffect = referenceToAssign.GetCommonValue<InternedString>((InternedString)EVOLVED_WEAPON_EFFECT_REF_ID);
			_usePercentStringForVault = referenceToAssign.GetCommonValue<bool>((InternedString)USE_PERCENT_STRING_FOR_VAULT);
		}
		
		public IOperation CacheAllReferences()
		{
			// prepare overrides and reflection
			return reference.postLoadProcess();
		}
		
		/// <summary>
		/// Refreshes reference entities, then rebuilds the store caches, and finally runs
		/// CacheStoreItems after the whole chain.
		/// </summary>
		public IOperation RefreshAllReferences()
		{
			var operation = reference.RefreshEntities().
				Finally(op => { 
					
					// Old caches are dropped before rebuilding so no entries from the previous
					// entities remain.
					ReleaseStoreItemsCache();
					_cachedPvpRequiredPacks.Clear();
	
					var storeItems = reference.GetAll <StoreItemRef>();

					_overridenBadgedStoreItems.Clear();

					for (int i = 0; i < storeItems.Count; i++)
					{
						var storeItem = storeItems[i];

						// An item counts as badged if any of the five badge text fields is
						// non-empty; for example, an item with only a box badge text is kept.
						bool canSateItemHaveBadge = !string.IsNullOrEmpty(storeItem.Get_lid_badge_text()) ||
								!string.IsNullOrEmpty(storeItem.Get_lid_category_badge_text()) ||
								!string.IsNullOrEmpty(storeItem.Get_lid_craft_badge_text()) ||
								!string.IsNullOrEmpty(storeItem.Get_lid_store_badge_text()) ||
								!string.IsNullOrEmpty(storeItem.Get_lid_box_badge_text());
						
						if (canSateItemHaveBadge)
						{
							_overridenBadgedStoreItems.Add(storeItem);
						}
					}

					// Ascending sale order; List.Sort is not stable, so items with equal sale
					// order may end up in any order.
					_overridenBadgedStoreItems.Sort((a,b) => a.Get_sale_order().CompareTo(b.Get_sale_order()));

					// OrderBy is deferred, so the sort runs again each time this sequence is
					// enumerated.
					_orderedStoreItems = storeItems.OrderBy (i => i.Get_order ());
				}).
				Catch().
				On<System.Exception> (ex => { 
					// A refresh failure is logged as handled and shown as a restart dialog instead
					// of being thrown to the caller.
					Zenmetor.Crittercism.Crittercism.LogHandledException (ex);
					
					NetworkErrorDesc desc = new NetworkErrorDesc ();
					desc.printoutUI = "Error on validate overrides.";
					desc.caption = Strings.GetParticularString ("Dialog caption for network error", "Cannot Connect to Server"); 
					desc.message = Strings.GetParticularString ("Dialog message for network error", "Please check your internet connection, then restart the game");
					desc.dialogType = ErrorDialogType.Restart;
					Env.networkWatchdog.ErrorDispatch (desc);
					
					// Returning the exception keeps the operation in its failed state after the
					// dialog is dispatched.
					return ex;
				}).
				Done();

			return operation.Do(_ => CacheStoreItems());
		}

		public void FinalizeReferenceLoading()
		{
			reference.ResetReflectionCache();
			evolvedWeaponParametersCache.Invalidate ();
		}

		/// <summary>
		/// Clears per-session listeners and VIP check state; the sequence is terminated before the
		/// flags are cleared so a stuck in-progress flag cannot block later checks.
		/// </summary>
		public void Reset ()
		{
			attackPowerChanged = null;
			basePowerChanged = null;
			supportDronePowerChanged = null;

			if (_checkVIPEventSequence != null)
			{
				_checkVIPEventSequence.Terminate();
			}

			_checkVIPEventCommandInProgress = false;
			_checkVIPEventInProgress = false;
			_activeCVAMessagesDialogs.Clear();
			_cachedPvpRequiredPacks.Clear();
			_lastDuelOpponentStats = null;
			_checkVIPEventSequence = null;
			evolvedWeaponParametersCache.Invalidate ();
		}

		/// <summary>
		/// Only a ReferenceWrapper is released and set to null; a reference of any other type stays
		/// assigned.
		/// </summary>
		public void ResetReference()
		{
			_overridenBadgedStoreItems.Clear();
			_orderedStoreItems = null; //release memory. to be revised later on

			ReleaseStoreItemsCache();

			// Reload reference for next play session
			if (reference != null && reference is ReferenceWrapper)
			{
				(reference as ReferenceWrapper).ReleaseReference();
				reference = null;
			}
		}
		
		/// <summary>
		/// Deep copy by JSON round trip, so the clone shares no objects with rules.gameState.
		/// </summary>
		public GameState CloneState()
		{
			// serialization isn't very fast so this approach is dangerous if called every frame
			var clonedState = JSONCodec.Decode <GameState>(JSONCodec.Encode(rules.gameState, true), "Zenmetor.ContractKiller3.Game.Server.");
			
			return clonedState;
		}

		/// <summary>
		/// Logs currency and item analytics for an IAP. A reward override pack, when present, is
		/// reported in place of the store item; subscriptions are skipped here.
		/// </summary>
		public void LogPurchasedIAPAnalytic (IAPRef iap, StoreItemRef storeItem)
		{
			IAPRewardRef rewardOverride = rules.GetIAPRewardRef(iap);

			ItemPackRef itemPack = null;

			if (rewardOverride != null)
			{
				itemPack = reference.Get<ItemPackRef>(rewardOverride.pack_id);
			}
			
			if(storeItem is SubscriptionRef)
			{
				//subscriptions are being handled in AddPurchaisedIAP while updating GameState with new subscription
			}
			else if(storeItem == null || !(storeItem.item is CurrencyRef))
			{
				StoreItemRef itemToSend = (itemPack == null) ? storeItem :  itemPack;
							
				if(itemToSend != null)
				{
					CurrencyRef hcCurrencyRef = rules.GetCurrencyRules().GetHCCurrency();
					string hcCurrencyId = (string)hcCurrencyRef.id;
					long iapCurrencyAmount = 0;

					// A positive sale percent means the discounted price is logged; otherwise the
					// regular price in hard currency is used.
					if(itemToSend.sale_percent > 0.0f)
					{
						iapCurrencyAmount = PlayRules.GetNewPrice(itemToSend, hcCurrencyId);
					}
					else
					{
						iapCurrencyAmount = PlayRules.GetPrice(itemToSend, hcCurrencyId);
					}

					// ECO DESIGN __CURRENCY_CAPACITY
					Env.gameAnalytics.ECO__CURRENCY_ACQUIRED(iapCurrencyAmount, 
					                                         hcCurrencyId, 
					                                         EventSource.IAP, 
					                                         itemToSend, 
					                                         (string)itemToSend.id);

					// ECO DESIGN __CURRENCY_ACQUIRED
					var economyContext = new Analytics.EconomyContext()
					{
						currencyAmount       = iapCurrencyAmount,
						currencyType         = hcCurrencyRef
					};
					
					if (itemToSend != null)
					{
						economyContext.storeItemRef		= itemToSend;
						economyContext.purchasedItemRef = itemToSend.item;
						economyContext.itemId			= (string)itemToSend.item.id;
						economyContext.itemCategoryId	= itemToSend.Get_category_id();
						economyContext.itemAmount		= 1;
						economyContext.sourceName		= "IAP";
					}

					Env.gameAnalytics.ECO__CURRENCY_SINK_WITH_CONTEXT((string)economyContext.currencyType.id, economyContext);
				}
			}
			
			// The override pack is reported as an IAP item source on its own, even when the
			// currency block above was skipped.
			if (itemPack != null)
			{
				// ECO DESIGN __ITEM_ACQUIRED
				Env.gameAnalytics.ECO__ITEM_SOURCE(itemPack,
				                                   EventSource.IAP, 
				                                   (string)rewardOverride.pack_id,
				                                   null,
				                                   null);
			}
		}
		
		public void AddPurchaisedIAP(IAPRef iap)
		{
			// A missing store item gives null here; analytics and the purchase still run, and only
			// the dialog logic below is skipped.
			StoreItemRef storeItem = Env.play.reference.Find<StoreItemRef>(iap.Get_store_item_id());

			// Analytics run before PurchaseIAP, so the reward lookup reads the rules before the
			// purchase is applied.
			LogPurchasedIAPAnalytic (iap, storeItem);

			rules.PurchaseIAP(iap);
			
			GameMessenger.Get<MessageIAPPurchaised>().Send();
			
			if(rules.IsSubscription (iap))
			{
				GameMessenger.Get<MessageSubscriptionsPurchased>().Send(iap.id);
			}

			if (storeItem == null)
			{
				return;
			}

			EntityRef entityRef = storeItem.item;

			// Weapons and skins get their own dialogs from OnAddWeapon and OnAddBodySkin, so no
			// purchase dialog is shown here.
			if ((entityRef is PlayerWeaponRef) || (entityRef is PlayerBodySkinRef))
			{
				// we will show acquired dialogs for weapons and skins corresponding to them
				return;
			}

			// Currency, armor and countable purchases show a purchase dialog on every build except
			// Amazon builds.
			if (storeItem.item is CurrencyRef || storeItem.item is ArmorRef || storeItem.item is ICountableRef)
			{
				// also do not show dialog on OUF
				if (!AJavaTools.Properties.IsBuildAmazon())
				{
					IAPPurchaisedDialog.Create ((string)storeItem.id);
				}
			} 
		}
		
		public void ApplyGameSettings(GameSettingsData settings)
		{
			// Music and sound volumes are applied only when neither the fyber offer nor the video
			// ad offer is enabled.
			if (Env.fyber == null || !Env.fyber.offerEnabled)
			{
				if(Env.videoAds == null || !Env.videoAds.offerEnabled)
				{
					// user might want to have game music off
					SoundManager.Instance.VolumeMusic = settings.MusicEnabled ? 1 : 0;
					// but emanate game sounds
					SoundManager.Instance.VolumeSounds = settings.SoundsEnabled ? 1 : 0;
				}
			}
			
			// it's not a part of GMD, it's client preferences; previosly located in GameUI
			GameMessenger.Get<MessageSensitivityChanged>().Send(settings.SensivityLevel);
		}

		/// <summary>
		/// Picks the binary parser when the stream starts with the binary header, otherwise the
		/// default parser. The stream is disposed once parsing succeeds, so callers must not reuse
		/// it.
		/// </summary>
		IFunc <IClientRuntimeReference> ParseReferenceData (Stream data)
		{
			Reference reference = BinaryConfigHeader.DataStartsWith (data) ? new BinaryReference () : new Reference ();

			return reference.ParseTables (data).Do (_ => data.Dispose ()).ToFunc (_ => (IClientRuntimeReference)new ReferenceWrapper (reference));
		}

		// IClanInventoryListener
		public void OnAddCountable(string itemId)
		{
			// Sends the new total count from inventory, not the amount just added.
			GameMessenger.Get<MessageCountableAmountChanged>().Send(itemId, rules.gameState.Inventory.GetCountableItemCount(itemId));
		}

		/// <summary>
		/// Adds the weapon to the player, announces it, and queues a new weapon dialog for when the
		/// menu is shown.
		/// </summary>
		public void OnAddWeapon(string itemId)
		{			
			PlayerWeaponRef weaponRef = reference.Get<PlayerWeaponRef>((InternedString)itemId);

			Env.player.AddWeapon (reference, weaponRef);
			
			GameMessenger.Get<MessageWeaponAdded>().Send(itemId);
			
			// show special message on link
			ScreensManager.ShowDialogInMenu(delegate()
			{
				NewWeaponDialog.Create(weaponRef, delegate(bool success)
				{			
					// The brag analytic is sent only when the dialog reports success.
					if (success) 
					{
						Env.gameAnalytics.SOC_FB_BRAG(BragType.Gun);
					}
				});	
			});
		}

		public void OnSetSupportDrone(string itemId)
		{
		}

		public void OnAddSupportDroneWeapon(string itemId)
		{
			GameMessenger.Get<MessageWeaponAdded>().Send(itemId);
		}

		public void OnEquipItem(string itemId)
		{
			GameMessenger.Get<MessageItemEquipped>().Send(itemId);
		}
		
		/// <summary>
		/// Only matters in a clan; the member state's trap levels are replaced by the given
		/// dictionary, and clan listeners are told the player changed.
		/// </summary>
		public void OnTrapLevelsChanged(Dictionary <string, int> newTrapLevels)
		{
			if (Env.clan.rules.IsInClan())
			{
				// update current player trap levels for clan so I will be able to send specified compare with Platform.Values.clanCompareSize
				ClanMemberState currentPlayerState = Env.clan.rules.GetCurrentMember();
				currentPlayerState.trapLevels = newTrapLevels;

				GameMessenger.Get<MessageClanPlayerChanged>().Send(currentPlayerState.player_info.playerId);
			}
		}
		
		public void OnAttackPowerChanged(long power)
		{
			if (Env.clan.rules.IsInClan())
			{
				// update current player attack power for clan so I will be able to send specified compare with Platform.Values.clanCompareSize
				ClanMemberState currentPlayerState = Env.clan.rules.GetCurrentMember();
				// Stored on the local member state so clan views compare against the current value
				// before the public event fires.
				currentPlayerState.attackPower = power;

				GameMessenger.Get<MessageClanPlayerChanged>().Send(currentPlayerState.player_info.playerId);
			}

			LangUtils.InvokeEvent(attackPowerChanged);
		}

		public void OnBasePowerChanged(long power, RoomWaveSetRef.RoomSetType roomSetType)
		{
			if (Env.clan.rules.IsInClan())
			{
				// update current player base power for clan so I will be able to send specified compare with Platform.Values.clanCompareSize
				ClanMemberState currentPlayerState = Env.clan.rules.GetCurrentMember();
				currentPlayerState.basePower = power;

				GameMessenger.Get<MessageClanPlayerChanged>().Send(currentPlayerState.player_info.playerId);
			}

			LangUtils.InvokeEvent(basePowerChanged);
		}
		
		public void OnDronePowerChanged()
		{
			// Power is recomputed from the inventory, since this callback passes no value.
			long power = InventoryUtils.GetCurrentSupportDronePower(reference, rules.gameState.Inventory);

			if (Env.clan.rules.IsInClan())
			{
				// update current player support drone power for clan
				ClanMemberState currentPlayerState = Env.clan.rules.GetCurrentMember();
				// The member state is updated here, but no MessageClanPlayerChanged is sent.
				currentPlayerState.supportDronePower = power;
			}

			LangUtils.InvokeEvent(supportDronePowerChanged);
		}
		
		/// <summary>
		/// Each currency change is announced at once. A VIP reward check is also started unless one
		/// is already waiting, so several changes in a row lead to one check.
		/// </summary>
		public void OnCurrencyAmountChanged(string currency, long newAmount)
		{		
			GameMessenger.Get<CurrencyAmountChangedMessage>().Send(currency, newAmount);
			
			if (_checkVIPEventInProgress)
			{
				return;
			}
			
			// Sets the in-progress flag, waits one frame, then waits until the menu is shown and
			// no VIP command runs before it clears the flag and processes rewards.
			_checkVIPEventSequence = new ActionSequence(new GameAction[] 
			{
				new ActionCall(()=> { _checkVIPEventInProgress = true; }),
				new ActionWait1Frame(),
				new ActionTrigger(()=> { return ScreensManager.IsInMenu() && !_checkVIPEventCommandInProgress; }),
				new ActionCall(()=> { _checkVIPEventInProgress = false; CheckAndProcessPendingVIPEventRewards(); })
			});
			_checkVIPEventSequence.Start();
	
		}

		public void OnAddWatchdogItem(string itemId)
		{
			// The watchdog item is looked up by id in the game state and given a watcher from the
			// current server time.
			Env.watchdog.AddWatcher(rules.gameState.WatchdogItems.Find((wd => wd.Id == itemId)), Env.serverTime.UtcNow);
			GameMessenger.Get<MessageWatchdogItemAdded>().Send(itemId);
		}
		
		/// <summary>
		/// Gained experience is forwarded to the clan service, which handles the clan side.
		/// </summary>
		public void OnExperienceChanged(int addedExp)
		{			
			Env.clan.ProcessPlayerExperienceChanged(addedExp);
		}
		
		public void OnPVPWinPointsChanged(int addedVP)
		{
			Env.clan.ProcessPlayerVPChanged(addedVP);
		}
		
		public void OnAddTrap(string itemId)
		{
			GameMessenger.Get<MessageTrapAdded>().Send(itemId);
		}

		public void OnAddBodySkin(string itemId)
		{
			GameMessenger.Get<MessageBodySkinAdded>().Send(itemId);

			// The skin is looked up through the rules' reference, and the dialog callback ignores
			// its result.
			PlayerBodySkinRef skin = Env.play.rules.reference.Find <PlayerBodySkinRef>((InternedString)itemId);

			ScreensManager.ShowDialogInMenu(delegate()
			{
				NewPlayerSkinDialog.Create (skin, delegate(bool success)
				{
				});	
			});
		}
	}
}
