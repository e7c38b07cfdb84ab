/*
 * Drives the menu's screen navigation as a single scene object. Instance is registered in Start,
 * and callers reach it through SwitchTo, which runs a coroutine. That coroutine builds or reuses a
 * screen prefab, sets up the shared top and bottom boards, and keeps a stack of replay actions
 * that GoBack uses as history. IsSwitchEnabled works as a lock that stops overlapping switches,
 * and Update uses it to hold back upgrade-complete popups until no switch is running. Static
 * helpers let other code queue dialogs, choose the first screen before the manager exists, and
 * preload screen prefabs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.SoundManager;
using Zenmetor.ContractKiller3.Game;

namespace Zenmetor.ContractKiller3
{
	public class ScreensManager : UnityEngine.MonoBehaviour, Message.ISubscriber, MessageWatchdogItemExpired.ISubscriber
	{
		/// <summary>
		/// Cleared while a switch coroutine runs and set again when it ends. A SwitchTo call that
		/// arrives in the meantime is dropped, and IsInMenu and Update also treat false as busy.
		/// </summary>
		public bool IsSwitchEnabled = true;

		private const string PATH_TO_SCREENS = "GUI/Menu/Prefabs/Screens/";

		public UnityEngine.Transform GUIParent;
		public TopBoard TopBoard;
		public BottomBoard BottomBoard;
		public string MenuMusicID;
		public FontProvider FontProvider;
		public ChatView ChatView;
		public UnityEngine.Transform OverlayParent;

		/// <summary>
		/// _screen is the screen on display. _prevScreen holds the outgoing screen only during a
		/// switch, until it is removed at the end of the coroutine.
		/// </summary>
		private BaseScreen _screen;
		private BaseScreen _prevScreen;
		private ISoundEffectInstance _menuMusic;
		/// <summary>
		/// Set by the watchdog-expiry message and consumed in Update, so the upgrade check runs on
		/// the main loop instead of inside the message handler.
		/// </summary>
		private bool _hasFinishedUpgrade;
		private bool _upgradeFinishedPopupShowed;
		/// <summary>
		/// Back history: each entry re-switches to a screen that was shown. The top entry belongs
		/// to the current screen.
		/// </summary>
		private Stack<Action> _switchActions;

		public static bool IsPreloadingUI = false;

		/// <summary>
		/// These queues are static, so dialogs can be queued before any ScreensManager exists.
		/// </summary>
		private static GameActionQueue _dialogsQueue = new GameActionQueue();
		private static GameActionQueue _mainScreenDialogsQueue = new GameActionQueue();

		public static void StartFrom<T>() where T : BaseScreen
		{
			StartFrom<T>(null);
		}

		public static void StartFrom<T>(Action<T> onInit) where T : BaseScreen
		{
			// Only records the wanted type and a deferred switch in Env.staticData. Start invokes
			// it later, which is why Instance must be set before that call.
			Env.staticData.StartScreenType = typeof(T);
			Env.staticData.StartScreenAction = () =>
			{
				Instance.SwitchTo(onInit);
			};
		}

		public static void ShowDialogInMenu(Action showDialogFactory)
		{
			// Queues two entries: an ActionTrigger built from IsInMenu, then an ActionCall
			// wrapping the factory. The factory is not called here.
			_mainScreenDialogsQueue.Add(new ActionTrigger(IsInMenu));
			_mainScreenDialogsQueue.Add(new ActionCall(showDialogFactory));
		}

		public static void ShowDialogWhenAvailable(Action showDialogFactory)
		{
			_dialogsQueue.Add(new ActionTrigger(() => Exists()
					&& (!GameplayController.Present || !GameplayController.isGameplayActive)));
			_dialogsQueue.Add(new ActionCall(showDialogFactory));
		}

		public void CheckClosePossibility(Action actionToClose)
		{
			// With no screen open the action runs at once. Otherwise the screen's CanBeClosed
			// decides, and the action runs here only when it returns true.
			if (_screen == null) 
			{
				actionToClose.Invoke();
		    }
			else if (_screen.CanBeClosed(actionToClose))
			{
				actionToClose.Invoke();
			}
		}

		public static ScreensManager Instance { get; private set; }

		public static bool Exists()
		{
			return Instance != null;
		}

		private IEnumerator Start()
		{
			// Must come first, because the stored start action calls Instance.SwitchTo.
			ScreensManager.Instance = this;
			_switchActions = new Stack<Action>();

			SoundManager.SoundManager.Instance.ResumeSoundSystem(0.5f, Zenmetor.SoundManager.AudioType.Music);
			if (MenuMusicID != string.Empty)
			{
				_menuMusic = SoundManager.SoundManager.Instance.GetEffectInstance(MenuMusicID);
				_menuMusic.Play();
			}

			if (Env.staticData.StartScreenAction != null)
			{
				// For a start screen other than LandingScreen, the landing switch is pushed first
				// so that going back from the start screen leads to the landing screen.
				if (Env.staticData.StartScreenType != typeof(LandingScreen))
				{
					_switchActions.Push(SwitchTo<LandingScreen>);
				}

				Env.staticData.StartScreenAction.Invoke();
				// Cleared after use, so the next manager to start falls back to LandingScreen
				// unless StartFrom is called again.
				Env.staticData.StartScreenType = null;
				Env.staticData.StartScreenAction = null;
			}
			else
			{
				SwitchTo<LandingScreen>();
			}

			if (!TutorialProps.InProgress)
			{
				Env.netflow.EnableAutoResolver();
			}

			CheckUpgradeFinished();
			Env.play.CheckAndProcessPendingVIPEventRewards();

			GameMessenger.Get<MessageWatchdogItemExpired>().Subscribe(this);
			Env.supplyCollector.UpdateSupplyCount();
			_upgradeFinishedPopupShowed = false;
			_hasFinishedUpgrade = false;
			Env.gameAnalytics.FIRST_GAMEPLAY();

			OnChangeScreens += Env.playhaven.ChangeScreens;

			// LoadingScreen is hidden only after the menu resources are prepared.
			yield return StartCoroutine(Env.resourcesManager.PrepareForMenu());

			LoadingScreen.HideImmediately();
		}

		private event Action<BaseScreen, BaseScreen> OnChangeScreens;

		private void Update()
		{
			if (Env.deepLinking.HaveLink)
			{
				Env.deepLinking.ProcessLink();
			}

			// Waits while a switch is running, so an upgrade popup never opens in the middle of a
			// screen change.
			if (_hasFinishedUpgrade && IsSwitchEnabled)
			{
				_hasFinishedUpgrade = false;
				CheckUpgradeFinished();
			}
		}

		private void OnDestroy()
		{
			try
			{
				// Subscribers are dropped before the screen closes, and everything sits inside the
				// try block so a failure during teardown is logged instead of thrown.
				OnChangeScreens = null;

				CloseCurrentScreen();
				if (_menuMusic != null)
				{
					_menuMusic.Stop();
					_menuMusic.Dispose();
					_menuMusic = null;
				}
				GameMessenger.UnsubscribeFromAll(this);
				Instance = null;
			}
			catch (Exception exception)
			{
				ADebug.LogError("DDD: ScreensManager.onDestroy -> " + exception);
			}
		}

		public void OnWatchdogItemExpired(string itemId)
		{
			_hasFinishedUpgrade = true;
		}

		public static bool IsInMenu()
		{
			// True only when the manager exists, no switch is running, no gameplay is present or
			// flagged as running, and no loading screen is up.
			return Exists() && Instance.IsSwitchEnabled
				&& !GameplayController.Present && !Env.flags.Has(EnvFlags.GameplayRunning)
				&& !LoadingScreen.Present;
		}

		public void GoBack()
		{
			// Back is offered only when there are at least two history entries, one for the
			// current screen and one to return to.
			if (!IsGoingBackAvailable())
			{
				return;
			}

			CheckClosePossibility(() => { GoBackImpl(); });
		}

		private void GoBackImpl()
		{
			// Pops the current screen's entry, then pops and runs the one beneath it. That entry
			// switches to the earlier screen, and the switch pushes itself back on as the new top.
			_switchActions.Pop();
			_switchActions.Pop().InvokeEvent();
		}

		public void PopGoBackAction()
		{
			if (_switchActions.Count > 0)
			{
				_switchActions.Pop();
			}
		}

		public void SwitchTo<T>() where T : BaseScreen
		{
			this.SwitchTo<T>(null);
		}

		public void SwitchTo<T>(Action<T> onInit) where T : BaseScreen
		{
			SwitchTo<T>(onInit, false, false, false);
		}

		public void SwitchTo<T>(Action<T> onInit, Action<T> onPostInit) where T : BaseScreen
		{
			SwitchTo<T>(onInit, false, false, false, onPostInit);
		}

		public void SwitchTo<T>(Action<T> onInit, bool withTransition, 
			bool preserveBackButton = false, bool onlyInClanTransition = false,
			Action<T> onPostInit = null) where T : BaseScreen
		{
			Env.crittercism.LeaveBreadcrumb(string.Format("swtch_to_screen:{0}", typeof(T).Name));
			this.SwitchTo(typeof(T), onInit, withTransition, preserveBackButton, onlyInClanTransition, onPostInit);
		}
		
		public void SwitchTo<T>(Type screenType, Action<T> onInit, bool withTransition, 
			bool preserveBackButton = false, bool onlyInClanTransition = false,
			Action<T> onPostInit = null) where T : BaseScreen
		{
			StartCoroutine(this.SwitchToCoroutine(onInit, withTransition, preserveBackButton, onlyInClanTransition, onPostInit));
		}
		
		IEnumerator SwitchToCoroutine<T>(Action<T> onInit, bool withTransition, 
			bool preserveBackButton, bool onlyInClanTransition,
			Action<T> onPostInit = null) where T : BaseScreen
		{
			// The old id is read before anything changes. Later it is compared with the new id to
			// decide whether history grows.
			string oldScreenId = GetScreenId(_screen);
			
			if (!IsSwitchEnabled)
			{
				yield break;
			}
			IsSwitchEnabled = false;

			// At the lowest UI animation level the transition is skipped even when a caller asks
			// for it.
			if (Env.qualitySettings.Quality.currentQuality.uiAnimationsLod <= 0)
			{
				withTransition = false;
			}

			if (withTransition)
			{
				bool hasScreenShot = false;
				// The capture completes through a callback, so the coroutine waits one frame at a
				// time until it arrives, before any screen is changed.
				MaskTransitionEffect.CaptureScreen(() => { hasScreenShot = true; });
				while (!hasScreenShot)
				{
					yield return null;
				}
			}

			bool isPurchaising = false;
			bool wasPurchaising = false;
			var screenType = typeof(T);
			// Switching to the type already on screen reuses that instance and only runs onInit on
			// it again. In that case _prevScreen stays null, because ClosePrevScreen has just
			// cleared it.
			var newScreen = _screen == null || _screen.GetType() != screenType;

			// Closes and removes any previous screen still held from an earlier switch, before
			// _prevScreen is overwritten.
			ClosePrevScreen();

			if (newScreen)
			{
				_prevScreen = _screen;
				_screen = UIElement.CreateNGUI<BaseScreen>( PATH_TO_SCREENS + screenType.Name, GUIParent );
				GameMessenger.Get<MessageCurrencyMode>().Send(MessageCurrencyMode.Mode.Regular);
			}

			// Leaving a StoreScreen for another screen type lets downloaded packs unload.
			if (_prevScreen is StoreScreen)
				Env.dlc.dlc.TryUnloadPacks();

			StoreScreen ss = _screen as StoreScreen;
			if (ss != null)
			{
				StoreScreen.SetupAsDefault(null);
			}

			if (onInit != null)
			{
				onInit(_screen as T);
			}

			if (_prevScreen != null)
				wasPurchaising = _prevScreen is IPurchaisingScreen;

			isPurchaising = _screen is IPurchaisingScreen;

			// When the player moves from a purchasing screen to a non-purchasing one, the
			// video-ads prompt is shown if it is allowed; otherwise the store-close call runs.
			if (wasPurchaising && !isPurchaising)
			{
				if (Env.videoAds != null && Env.videoAds.CanAskForTurnOffLat(false))
					Env.videoAds.PleaseTurnOffLat(false);
				else
					Env.playhaven.StoreClose();
			}

			BottomBoard.Reinit(_screen.HasBottomBoard, _screen.Play);
			BottomBoard.Select(_screen.BottomBoardCategory);

			// A store screen is populated behind a modal wait dialog with its updates paused, and
			// the coroutine waits for the populate step to finish.
			if (ss != null)
			{
				DialogWait.ShowModal();
				ss.Init();

				ss.EnableUpdates = false;

				yield return StartCoroutine(ss.Populate());

				ss.EnableUpdates = true;

				DialogWait.HideModal();
			}

			if (onPostInit != null)
			{
				onPostInit(_screen as T);
			}

			// A screen without a back button starts a fresh history unless the caller asks to keep
			// it.
			if (!_screen.HasBackButton && !preserveBackButton)
			{
				_switchActions.Clear();
			}
			
			var newScreenId = GetScreenId(_screen);
			// A history entry is pushed only when history is empty or the screen identity changed.
			// For example, reopening a StoreScreen with the same display settings gives the same
			// id, so no duplicate entry is added.
			if ((_switchActions.Count == 0) || !string.Equals(oldScreenId, newScreenId))
			{
				Action switching = () =>
				{
					// When the entry is replayed for a clan-only screen and the player is no
					// longer in a clan, the next-lower entry runs instead. The replay passes
					// onInit and withTransition again but not onPostInit, and it does not keep the
					// back button.
					if (onlyInClanTransition && !Env.clan.rules.IsInClan())
					{
						if (_switchActions.Count > 0)
						{
							_switchActions.Pop().InvokeEvent();
						}
					}
					else
					{
						SwitchTo<T>(onInit, withTransition, false);
					}
				};

				_switchActions.Push(switching);
			}

			Action goBack = null;
			if (IsGoingBackAvailable())
			{
				goBack = GoBack;
			}
			TopBoard.Init(goBack, _screen.TopPanelTitle);
			// The settings button appears only on the landing screen.
			TopBoard.SetSettingsButton(screenType.Name == "LandingScreen");

			ChatView.SetLocked(TutorialProps.ChatLocked);
			ChatView.SetDisabled(false);

			// The old screen's OnClosed runs before the new screen's OnOpened. The transition then
			// plays over the captured screenshot.
			if (_prevScreen != null)
			{
				_prevScreen.OnClosed();
			}
			_screen.OnOpened();
			if (withTransition)
			{
				MaskTransitionEffect.PlayTransition();
			}

			Env.gameAnalytics.NAV__NAVIGATION(_screen.GetScreenName());
			TryToShowPopups();

			// Each UIRect under the screen is invalidated and its anchors recomputed after
			// reparenting or reuse, so the layout matches the current parent.
			foreach (var r in _screen.gameObject.GetComponentsInChildren<UIRect>())
			{
				r.ParentHasChanged();
				r.Invalidate(false);

				var widget = r as UIWidget;
				if (widget != null)
				{
					widget.ResetAnchors();
					widget.UpdateAnchors();
				}
			}

			if (OnChangeScreens != null)
			{
				OnChangeScreens(_prevScreen, _screen);
			}

			// Listeners see both screens before the old one is removed. The old instance is
			// destroyed only when a different type replaced it.
			if (newScreen && _prevScreen != null)
			{
				_prevScreen.Remove();
				_prevScreen = null;
			}

			IsSwitchEnabled = true;
		}

		private string GetScreenId(BaseScreen screen)
		{
			string screenId = string.Empty;
			if (_screen == null)
				return screenId;
			
			// The id is the type name, and for a StoreScreen it also includes the static display
			// settings (type, category and any drone weapon slot id). This lets store views with
			// different categories count as separate history entries.
			screenId += screen.GetType().ToString();
			if (screen is StoreScreen)
			{
				screenId += StoreScreen.displaySettings.type.ToString();
				screenId += StoreScreen.displaySettings.categoryId;
				if (StoreScreen.displaySettings.droneWeaponSlot != null)
				{
					screenId += StoreScreen.displaySettings.droneWeaponSlot.id;
				}
			}
			return screenId;
		}

		public void OnLoadLevel()
		{
			CloseCurrentScreen();
		}

		public BaseScreen GetCurrentScreen()
		{
			return _screen;
		}

		public string GetCurrentScreenName()
		{
			return _screen != null ? _screen.GetScreenName() : string.Empty;
		}

		private void CloseCurrentScreen()
		{
			if (_screen != null)
			{
				_screen.OnClosed();
				_screen.Remove();
				_screen = null;
			}
		}

		private void ClosePrevScreen()
		{
			if (_prevScreen != null)
			{
				_prevScreen.OnClosed();
				_prevScreen.Remove();
				_prevScreen = null;
			}
		}

		private bool IsGoingBackAvailable()
		{
			return _switchActions.Count > 1;
		}

		/// <summary>
		/// Sets _upgradeFinishedPopupShowed so that CheckUpgradeFinished skips until the dialog
		/// closes. Both dialog buttons clear the flag and then run closeAction. The confirm button
		/// first opens UpgradesScreen for the base or for the weapon, matching the upgrade.
		/// </summary>
		private void ShowUpgradeMessagePopup(EntityRef upgradableItemRef, UpgradeRef upgradeRef, Action closeAction)
		{
			_upgradeFinishedPopupShowed = true;

			string itemName = string.Empty;
			PlayerWeaponDescriptor weaponDescriptor = null;
			if (upgradeRef is BaseUpgradeRef)
			{
				itemName = Strings.GetString("LID_BASE");
			}
			else
			{
				weaponDescriptor = Env.player.GetWeapon(upgradableItemRef.id);
				itemName = weaponDescriptor.GetLocalizedName();
			}

			string msg = Strings.GetStringFormat("LID_YOUR_{0}_UPGRADE_IS_FINISHED", itemName);
			UpgradeCompletedDialog.Create(
				msg,
				delegate() {
					if (upgradeRef is BaseUpgradeRef)
					{
						this.SwitchTo<UpgradesScreen>(
							s => { s.Init(Env.play.GetEquippedBaseDescriptor()); }, false);
					}
					else
					{
						this.SwitchTo<UpgradesScreen>(
							s => { s.Init(weaponDescriptor); });
					}
					_upgradeFinishedPopupShowed = false;
					if (closeAction != null)
					{
						closeAction.Invoke();
					}
				}, delegate() {
					_upgradeFinishedPopupShowed = false;
					if (closeAction != null)
					{
						closeAction.Invoke();
					}
				}
			);
		}

		private void CheckUpgradeFinished()
		{
			// No check runs during gameplay or while an upgrade dialog is already open.
			if (Env.flags.Has(EnvFlags.GameplayRunning) || _upgradeFinishedPopupShowed)
			{
				return;
			}
			
			var upgradesStarted = Env.play.GetUpgradesStartedWithTimer();
			var equippedBaseUnitSetId = Env.play.rules.gameState.Inventory.GetEquippedBaseUnitSet();
			var equippedBaseUnitSetRef = Env.play.reference.Get<BaseUnitSetRef>(equippedBaseUnitSetId);
	
			var upgradeRefs = new Dictionary<EntityRef, List<UpgradeRef>>();
			for (int index = 0; index < upgradesStarted.Length; ++index)
			{
				var pair = upgradesStarted[index];
				// Each entry is split on commas: index 0 is the upgrade id and index 1 is the item
				// id. For example, "a,b" gives upgrade a on item b. Entries of two characters or
				// fewer, or without a comma, are skipped.
				if (String.IsNullOrEmpty(pair) || pair.Length <= 2)
				{
					continue;
				}

				var upgradeInfo = pair.Split(",".ToCharArray());
				if (upgradeInfo.Length <= 1)
				{
					continue;
				}

				// Only upgrades that the inventory already holds, meaning finished ones, are
				// grouped.
				var hasUpgradeComplete = Env.play.rules.gameState.Inventory.HasUpgrade(upgradeInfo[1], upgradeInfo[0]);
				if (!hasUpgradeComplete)
				{
					continue;
				}
	
				EntityRef entityRef = null;
				UpgradeRef upgradeRef = null;
				// An item id equal to the equipped base unit set counts as a base upgrade. Any
				// other id is treated as a weapon.
				if (equippedBaseUnitSetId == upgradeInfo[1])
				{
					entityRef = equippedBaseUnitSetRef;
					upgradeRef = Env.play.reference.Get<BaseUpgradeRef>(upgradeInfo[0]);
				}
				else
				{
					entityRef = Env.play.reference.Get<PlayerWeaponRef>(upgradeInfo[1]);
					upgradeRef = Env.play.reference.Get<WeaponUpgradeRef>(upgradeInfo[0]);
				}

				List<UpgradeRef> upgrades;
				if (!upgradeRefs.TryGetValue(entityRef, out upgrades))
				{
					upgrades = new List<UpgradeRef>();
					upgradeRefs.Add(entityRef, upgrades);
				}
				upgrades.Add(upgradeRef);
			}

			// The callback always refreshes the started-upgrades list. If a finished base economy
			// upgrade exists, it also tries to show that upgrade's end screen.
			Action callback = Env.play.UpdateUpgradesStartedWithTimer;

			UpgradeRef economyUpgrade = null;
			List<UpgradeRef> upgradesWeapon;
			if (upgradeRefs.TryGetValue(equippedBaseUnitSetRef, out upgradesWeapon))
			{
				economyUpgrade = upgradesWeapon.Find((u) => u.parameter_id == UpgradeType.base_parameter_economy);
			}
			
			if (economyUpgrade != null)
			{
				callback += () =>
				{
					var baseDescriptor = Env.play.GetEquippedBaseDescriptor();
					baseDescriptor.TryShowEndUpgradedScreen(economyUpgrade as BaseUpgradeRef);
				};
			}

			foreach (var pair in upgradeRefs)
			{
				if (!TutorialProps.InProgress)
				{
					bool showUpgradesFinishedDialog = true;
					// While UpgradesScreen is open, the dialog is suppressed for the item the
					// screen already shows. It is still shown for a different weapon, or when the
					// screen shows the base and the finished item is a weapon, or the reverse.
					if (_screen is UpgradesScreen)
					{
						var upgradesScreen = _screen as UpgradesScreen;

						var isUpgradingWeapon = upgradesScreen.infoProvider is BaseDescriptor && pair.Key is PlayerWeaponRef;
						var isUpgradingBase = upgradesScreen.infoProvider is PlayerWeaponDescriptor && pair.Key is BaseUnitSetRef;
						var isUpgradingAnotherWeapon = (upgradesScreen.infoProvider is PlayerWeaponDescriptor) && 
							(pair.Key is PlayerWeaponRef) && (upgradesScreen.infoProvider.Ref as PlayerWeaponRef).id != pair.Key.id;

						showUpgradesFinishedDialog = isUpgradingWeapon || isUpgradingBase || isUpgradingAnotherWeapon;
					}

					if (showUpgradesFinishedDialog)
					{
						// At most one dialog is shown per check: the first qualifying entry in the
						// dictionary's enumeration, with its first upgrade. The callback then runs
						// when the dialog closes.
						ShowUpgradeMessagePopup(pair.Key, pair.Value[0], callback);
						return;
					}
				}
			}

			// When no dialog qualifies, or a tutorial is running, the list is refreshed and the
			// callback runs immediately.
			Env.play.UpdateUpgradesStartedWithTimer();
			callback.InvokeEvent();
		}

		private void TryToShowPopups()
		{
		}
        
        public static void PreloadUI()
        {
            // Set for the whole loop so that other code can tell these instances are throwaway.
            IsPreloadingUI = true;

			PreloadInfo[] infos;
            // Above Normal quality a larger set is warmed up, including 20 of each node plate.
            // Lower quality warms only four screens, and the store screen also gets InitVisual.
            if (Env.qualitySettings.Quality.IsBetterThanCurrent(GraphicsQuality.Quality.Normal))
            {
                infos = new PreloadInfo[] 
                {
                    new PreloadInfo { createCall = () => { return UIElement.Create<UIElement>(PATH_TO_SCREENS + typeof(LandingScreen).Name); }, count = 1},
                    new PreloadInfo { createCall = () => { return UIElement.Create<UIElement>(PATH_TO_SCREENS + typeof(StoreCategoriesScreen).Name); }, count = 1},
					new PreloadInfo { createCall = () => { return UIElement.Create<UIElement>(PATH_TO_SCREENS + typeof(UpgradesScreen).Name); }, count = 1},
					new PreloadInfo { createCall = () => { return UIElement.Create<UIElement>(PATH_TO_SCREENS + typeof(EquipmentStoreScreen).Name); }, count = 1},
					new PreloadInfo { createCall = () => { return UIElement.Create<UIElement>(PATH_TO_SCREENS + typeof(StoreScreen).Name); }, count = 1},
					new PreloadInfo { createCall = () => { return UIElement.Create<UIElement>(PATH_TO_SCREENS + typeof(ClansScreen).Name); }, count = 1},
					new PreloadInfo { createCall = () => { return UIElement.Create<UIElement>(PATH_TO_SCREENS + typeof(PVECampaignScreen).Name); }, count = 1},
					new PreloadInfo { createCall = () => { return CampaignScreenSidePanelBriefing.Create(null); }, count = 1},
					new PreloadInfo { createCall = () => { return CampaignScreenSidePanelWeaponLock.Create(null, false); }, count = 1},
					new PreloadInfo { createCall = () => { return CampaignScreenSidePanelWeaponLock.Create(null, true); }, count = 1},
					new PreloadInfo { createCall = () => { return CampaignScreenSidePanelTimer.Create(null); }, count = 1},
					new PreloadInfo { createCall = () => { return UpgradeNodePlate.CreateDefault() ; }, count = 20},
					new PreloadInfo { createCall = () => { return MissionNodePlate.Create() ; }, count = 20}
                };
            }
            else
            {
                infos = new PreloadInfo[]
                {
                    new PreloadInfo { createCall = () => { return UIElement.Create<UIElement>(PATH_TO_SCREENS + typeof(LandingScreen).Name); }, count = 1},
                    new PreloadInfo { createCall = () => { return UIElement.Create<UIElement>(PATH_TO_SCREENS + typeof(EquipmentStoreScreen).Name); }, count = 1},
                    new PreloadInfo { createCall = () => { var e = UIElement.Create<StoreScreen>(PATH_TO_SCREENS + typeof(StoreScreen).Name); e.InitVisual(); return e; }, count = 1},
                    new PreloadInfo { createCall = () => { return UIElement.Create<UIElement>(PATH_TO_SCREENS + typeof(PVECampaignScreen).Name); }, count = 1},
                };
            }
            
			var buff = new List<UIElement>(64);
			foreach (var info in infos)
			{
                for (int countIndex = 0; countIndex < info.count; countIndex++)
                {
                    buff.Add(info.createCall());
                }
                // Instances are removed after each entry, so at most that entry's count exist at
                // once.
                buff.ForEach(p => { p.Remove(); });
                buff.Clear();
			}

            IsPreloadingUI = false;
        }

        private struct PreloadInfo
        {
            public Func<UIElement> createCall;
            public int count;
        }
	}
}
