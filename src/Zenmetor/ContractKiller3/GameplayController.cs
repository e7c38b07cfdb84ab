/*
 * Loads a gameplay scene, runs it to the end and reports the result to the handler for the
 * mission's mode. Awake stores the component in a static slot that every static accessor reads, so
 * those accessors work only between Awake and OnDestroy; Present tells whether an instance exists.
 * Start launches LoadCoroutine, which creates the helper controllers in a fixed order and waits
 * for the player controller and the level-loaded message. It then plays any intro cutscene and
 * traps animation, starts the timer and sends GameplayStarted. At the end, a Finished
 * final-sequence message becomes GameplayFinished on the next frame; that freezes time and runs
 * FinishLevel, and a later LevelFinished returns to the menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenmetor.AOps;
using Zenmetor.GameplayUtils;
using Zenmetor.ContractKiller3.AOps;
using Zenmetor.ContractKiller3.EndlessMode;
using Zenmetor.ContractKiller3.Game;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.SyncPvP;
using UnityEngine;
using Screen = UnityEngine.Screen;

namespace Zenmetor.ContractKiller3
{
	public class GameplayController : MonoBehaviour,
		LevelLoadedMessage.ISubscriber,
		MessageCheckPointTriggered.ISubscriber,
		Message.ISubscriber,
		MessageBombPlanted.ISubscriber,
		MessageClearAfterCutscene.ISubscriber,
		MessageFinalSequence.ISubscriber,
		MessageGame.ISubscriber,
		MessageObjectiveResult.ISubscriber,
		MessageTargetExplosionOccured.ISubscriber,
		MessageUnitDied.ISubscriber
	{
		/// <summary>
		/// Set in Awake and cleared in OnDestroy. The static properties below read through it
		/// without a check, so they throw NullReferenceException when no controller exists.
		/// </summary>
		private static GameplayController _instance;

		/// <summary>
		/// Pending one-second wait before auto-running toward a checkpoint. While it is non-null,
		/// further checkpoint calls do not schedule another wait.
		/// </summary>
		private WaitForSecondsOperation _autorunningWait;

		private EndlessModeController _endlessModeController;
		private GameplayEffectsController _gameplayEffectsController;
		private GameplayAbilityController _gameplayAbilityController;
		private PlayerController _playerController;
		private ObjectiveController _objectiveController;
		private IObjectDetectionController _detectionController;
		private MissionTimer _missionTimer;
		private GameplaySoundManager _gameplaySoundManager;

		/// <summary>
		/// Set only by OnLevelLoaded. LoadCoroutine polls it every frame before it marks gameplay
		/// active.
		/// </summary>
		private bool _isLevelLoaded;
		/// <summary>
		/// True from the start of LoadCoroutine until its final step; while it is set, OnAppPause
		/// ignores pause events.
		/// </summary>
		private bool _isLoadingInProgress;

		/// <summary>
		/// Filled during play with the win flag, consumed items and armour damage, then passed to
		/// the mode's finish handler in FinishLevel.
		/// </summary>
		private MissionResult _missionResult = new MissionResult();
		private MissionStats _missionStats = new MissionStats();

		public static EndlessModeController EndlessModeController { get { return _instance._endlessModeController; } }
		public static PlayerController PlayerController { get { return _instance._playerController; } }
		public static ObjectiveController ObjectiveController { get { return _instance._objectiveController; } }
		public static GameplayEffectsController GameplayEffectsController { get { return _instance._gameplayEffectsController; } }
		public static GameplayAbilityController GameplayAbilityController { get { return _instance._gameplayAbilityController; } }
		public static IObjectDetectionController DetectionController { get { return _instance._detectionController; } }
		/// <summary>
		/// Reads through the player controller, so it is usable only after LoadCoroutine has
		/// created and loaded that controller.
		/// </summary>
		public static Room CurrentRoom { get { return PlayerController.Protagonist.roomBehaviour.CurrentRoom; } }
		public static MissionResult CurrentMissionResult { get { return _instance._missionResult; } }
		public static MissionStats CurrentMissionStats { get { return _instance._missionStats; } }

		#region Items

		/// <summary>
		/// A medkit or sticky grenade counts as a tutorial item only while the matching contextual
		/// tutorial step is active. When TutorialProps.IgnoreItemConsuming is set, every other item
		/// is skipped entirely, but tutorial items still leave the inventory. Tutorial items are
		/// never recorded in the mission result, though analytics and the amount message still see
		/// them.
		/// </summary>
		public static void ConsumeItem(string itemId)
		{
			var isMedkitTutorial = itemId == CountableItem.id(CountableItemType.medkit) && Env.contextualTutorial.GetActiveTutorial() is ContextualTutorialStep_Medkit;
			var isGrenadeTutorial = itemId == CountableItem.id(CountableItemType.sticky_grenade) && Env.contextualTutorial.GetActiveTutorial() is ContextualTutorialStep_Grenade;
			var isTutorialItem = isMedkitTutorial || isGrenadeTutorial;

			if (TutorialProps.IgnoreItemConsuming && !isTutorialItem)
				return;

			Env.play.rules.gameState.Inventory.ConsumeItem(itemId);
			if (!isTutorialItem) _instance._missionResult.ItemConsumed(itemId);
			Env.gameAnalytics.OnCountableConsumed(CountableItem.fromString(itemId));

			// The count sent to listeners is read back from the inventory after the item has been
			// consumed.
			GameMessenger.Get<MessageCountableAmountChanged>().Send(itemId, Env.play.rules.gameState.Inventory.GetCountableItemCount(itemId));
		}

		#endregion

		#region Mission timer

		public static void UpdateTimerByValue(int seconds)
		{
			// Does nothing when ShouldUseTimer left the timer uncreated, as in sync PvP or when
			// the tutorial disables it.
			if (_instance._missionTimer != null)
				_instance._missionTimer.UpdateTimeBy(seconds);
		}

		#endregion

		#region Application override methods
		public static bool Present { get { return _instance != null; } }
		public static bool isGameplayActive { get; private set; }

		void Awake()
		{
			_instance = this;
			isGameplayActive = false;
		}

		/// <summary>
		/// Undoes what Start and LoadCoroutine set up, cancels a pending autorun wait and removes
		/// every message subscription. Clearing the static slot afterwards makes Present report
		/// false.
		/// </summary>
		void OnDestroy()
		{
			Env.applicationPause -= OnAppPause;

			if (_gameplaySoundManager != null)
			{
				_gameplaySoundManager.Release();
				_gameplaySoundManager = null;
			}

			if (_gameplayEffectsController != null)
			{
				_gameplayEffectsController.Stop();
				_gameplayEffectsController = null;
			}

			if (_gameplayAbilityController != null)
			{
				_gameplayAbilityController.Stop();
				_gameplayAbilityController = null;
			}

			if (_endlessModeController != null)
			{
				_endlessModeController.Destroy();
				_endlessModeController = null;
			}

			if (_autorunningWait != null)
			{
				_autorunningWait.Cancel();
				_autorunningWait = null;
			}

			GameMessenger.UnsubscribeFromAll(this);

			_instance = null;
			isGameplayActive = false;
		}

		/// <summary>
		/// Pause events matter only outside loading, while gameplay is active and the game-started
		/// flag is set. Going to the background tells the timer a pause began; coming back opens
		/// the pause menu after a short delay.
		/// </summary>
		void OnAppPause(bool pause)
		{
			if (!_isLoadingInProgress && isGameplayActive && Env.flags.Has(EnvFlags.GameStarted))
			{
				if (pause)
				{
					if (_missionTimer != null)
						_missionTimer.OnPauseStarted();
				}
				else
				{
					StartCoroutine(DelayedPauseMenuShow());
				}
			}
		}

		/// <summary>
		/// Waits a quarter second of game time, then sends the same Pause input that the pause
		/// control would send.
		/// </summary>
		IEnumerator DelayedPauseMenuShow()
		{
			yield return new WaitForSeconds(0.25f);
			GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Pause);
		}

		/// <summary>
		/// True when a file or directory named .DDD exists at the root obtained by removing the
		/// app's data folder from the external files path. Each read touches the file system and
		/// writes the answer to the log.
		/// </summary>
		static bool SwitchToDelayPauseMenu
		{
			get
			{
				var dddPath = AJavaTools.GameInfo.GetExternalFilesPath().Replace("Android/data/com.zenmetor.contractkiller3/files", string.Empty) + ".DDD";
				var isFile = System.IO.File.Exists(dddPath) || System.IO.Directory.Exists(dddPath);
				ADebug.Log("DDD: SwitchToDelayPauseMenu = " + isFile);
				return isFile;
			}
		}


		/// <summary>
		/// Subscribes to app pause, removes cameras left by the previous scene except those on the
		/// loading layer, seeds Rand and keeps the screen awake before loading starts.
		/// </summary>
		void Start()
		{
			Env.applicationPause += OnAppPause;

			DestroyExistingCameras();

			Rand.Init();
			Screen.sleepTimeout = SleepTimeout.NeverSleep;

			StartCoroutine(LoadCoroutine());
		}

		/// <summary>
		/// Order matters. Subscriptions happen before _isLevelLoaded is polled, since only
		/// OnLevelLoaded sets it. The timer is created before the effects controller, whose start
		/// effects may shorten it. The player controller must finish loading before sync PvP
		/// registration and everything after it that reads the protagonist. The timer stays
		/// deactivated until the intro, traps animation and objective title are done.
		/// </summary>
		IEnumerator LoadCoroutine()
		{
			// Making sure OnAppPause does nothing while loading is in progress
			_isLoadingInProgress = true;

			Env.playhaven.CancelRequest();

			if (!Env.qualitySettings.Quality.currentQuality.uiMenuCache)
				UIElement.manager.ClearCache();

			// adding HUD scene to top level
			LoadHUD();

			if (PrototypeGame.Mission.IsSyncPVP)
				Env.syncPvp.session.HandleLevelLoaded();

			yield return YieldWaiters.WaitForEndOfFrame;

			// Checker for mem and fps
			LoadFPSMemChecker();

			SubscribeToEvents();

			_objectiveController = gameObject.AddComponent<ObjectiveController>();

			_gameplaySoundManager = new GameplaySoundManager();
			_gameplaySoundManager.Init();

			if (PrototypeGame.Mission.IsEndless)
			{
				_endlessModeController = new EndlessModeController();
				_endlessModeController.SetLastHighScore(Env.play.rules.gameState.endlessModeHiScore);
			}

			yield return YieldWaiters.WaitForEndOfFrame;

			InitTimer();

			// keep the timer inactive until gameplay starts
			if (_missionTimer != null)
				_missionTimer.Deactivate();

			_gameplayEffectsController = new GameplayEffectsController();
			_gameplayEffectsController.Start();

			_gameplayAbilityController = new GameplayAbilityController();
			_gameplayAbilityController.Start();

			// creating PlayerController
			var playerControllerObj = LoadPlayerController();
			_playerController = playerControllerObj.transform.GetComponent<PlayerController>();

			// The player controller reports readiness through Loaded, so this polls once per frame
			// instead of using it right after instantiation.
			while (!_playerController.Loaded)
				yield return null;

			if (PrototypeGame.Mission.IsSyncPVP)
			{
				// The local player is registered with the session using the sibling index of the
				// node it starts on.
				Env.syncPvp.session.SyncPlayer(playerControllerObj.AddComponent<LocalSyncPvPPlayer>(), _playerController.Protagonist.travelingBehaviour.CurrentNode.transform.GetSiblingIndex());
			}

			if (PrototypeGame.Mission.IsSyncPVP)
				GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Crouch);

			GlobalCutsceneSequence sequence = null;
			var introCutsceneTag = PrototypeGame.Mission.GetIntroCutsceneTag();

			// One intro cutscene is picked at random from the assets tagged with the mission's
			// intro tag. On low-quality settings the pick is replaced by a random asset tagged
			// with the same tag plus _low; when no such asset exists, no intro plays.
			if (!string.IsNullOrEmpty(introCutsceneTag))
			{
				OptionalAssetRef cutsceneSettingsPath = Env.play.GetAvailableOptionalAssetsByTag(introCutsceneTag).GetRandom();
				string cutScenePath = cutsceneSettingsPath.path;
				if (Env.qualitySettings.Quality.currentQuality.useLowQualityCutscenes)
				{
					cutScenePath = string.Empty;
					var lowQualitySettingRefs = new List<OptionalAssetRef>(Env.play.GetAvailableOptionalAssetsByTag(introCutsceneTag + "_low"));
					if (lowQualitySettingRefs.Count > 0)
						cutScenePath = lowQualitySettingRefs.GetRandom().path;
				}
				if (!string.IsNullOrEmpty(cutScenePath))
				{
					// The HUD enters its final-sequence state only when an intro will actually be
					// created.
					GameMessenger.Get<MessageHUDState>().Send(HUDState.FinalSequence);

					var cutsceneSettings = Utils.Load(cutScenePath) as GlobalCutsceneSettings;
					sequence = GlobalCutsceneSequence.Create(cutsceneSettings);
					sequence.sequenceType = ObjectiveFinalSequenceType.Intro;

					// Required for proper overlay fade appearance
					var controller = sequence.GetSequence().fadeToBlack;
					controller.Fade(null, true, 0f);
				}
			}

			yield return YieldWaiters.WaitForEndOfFrame;

			PrecompileShaders();

			yield return YieldWaiters.WaitForEndOfFrame;

			if (PrototypeGame.Mission.IsSyncPVP && Env.syncPvp.session != null)
				yield return StartCoroutine(Env.syncPvp.session.WaitForAllReady().ToRoutine());

			yield return new WaitForSeconds(2f);

			GameMessenger.Get<GameplayLoadedMessage>().Send();
			// Network exception handling stays off from here until FinishLevel or a LevelFinished
			// message turns it back on.
			Env.netflow.DisableExceptionsHandling();

			// wait until all gameplay loading is done
			while (!_isLevelLoaded)
				yield return YieldWaiters.WaitForEndOfFrame;

			isGameplayActive = true;

			PrototypeGame.RecordLevelLoadFinish();

			yield return new WaitForSeconds(0.5f);

			// intro cutscene
			if (sequence != null)
			{
				// The completion callback clears this flag whether the cutscene was skipped or
				// played through; its argument is not used.
				var cutsceneIsActive = true;

				sequence.onComplete += skipped =>
				{
					cutsceneIsActive = false;
				};

				if (sequence.IsSceneAvailaibleForPlaying())
				{
					sequence.StartSequence(true);
				}
				while (cutsceneIsActive)
					yield return null;
			}

			// traps animation
			if (PrototypeGame.Mission.trapsWasActivated)
			{
				// Game time is frozen while the traps dialog plays. The pop must match this push,
				// or the frozen scale would remain.
				Env.playTime.PushTimeScale(0f);

				var isAnimationFinished = false;
				var dialog = TrapsAnimationDialog.Create(PrototypeGame.Mission, () =>
				{
					isAnimationFinished = true;
				});

				dialog.Show();

				while (!isAnimationFinished)
					yield return null;

				Env.playTime.PopTimeScale();
			}


			// now objective title will be shown
			ObjectiveController.ShowObjectiveTitleMessage();

			_detectionController = gameObject.AddComponent<UnitDetectionController>();
			// Detection is set up to track player units and corpses only.
			_detectionController.Init(new List<Type> { typeof(PlayerUnit), typeof(CorpseActor) });

			StartCoroutine(DialogsTutorialCoroutine());

			// start the timer if it's not disabled
			if (_missionTimer != null)
				_missionTimer.Activate();

			// Sent only after the timer is running and the dialogs coroutine has been launched;
			// that coroutine keeps running on its own.
			GameMessenger.Get<MessageGame>().Send(MessageGame.Type.GameplayStarted);

			//Start Sync PvP
			if (PrototypeGame.Mission.IsSyncPVP && Env.syncPvp.session != null)
				Env.syncPvp.session.GameplayStarted();

			_isLoadingInProgress = false;
		}


		/// <summary>
		/// Runs alongside the end of startup. It starts the contextual tutorial mission, then stays
		/// alive while the mission-start story dialog, if one was shown, is visible.
		/// </summary>
		IEnumerator DialogsTutorialCoroutine()
		{
			yield return YieldWaiters.WaitForEndOfFrame;

			// starting missions for contextual tutorial
			Env.contextualTutorial.StartMission();

			// story dialogs
			var dialog = Env.play.TryToShowStoryDialog(PrototypeGame.Mission.Ref.id, StoryDialogPlacement.MissionStart);

			while (dialog != null && dialog.IsVisible())
				yield return YieldWaiters.WaitForEndOfFrame;
		}


		static void LoadHUD()
		{
			Env.crittercism.LeaveBreadcrumb(string.Format("add_level:{0}", Env.props.SKU.Runtime.HUD_SceneName));
			Application.LoadLevelAdditive(Env.props.SKU.Runtime.HUD_SceneName);
		}


		static void LoadKeyboardInput()
		{
			Utils.LoadAndInstantiate("Input/Prefabs/KeyboardInput");
		}


		/// <summary>
		/// The prefab path comes from the player reference entry player_controller.
		/// </summary>
		static GameObject LoadPlayerController()
		{
			var path = PlayerRef.GetString(Env.play.reference, "player_controller");
			return Utils.LoadAndInstantiate(path);
		}


		static void LoadFPSMemChecker()
		{
			Utils.LoadAndInstantiate("Utils/Prefabs/FPSMemVisualizer");
		}

		static void DestroyExistingCameras()
		{
			// This one destroys existing cameras
			var cameras = FindObjectsOfType(typeof(Camera));
			foreach (var obj in cameras)
			{
				var camera = obj as Camera;
				var go = camera.gameObject;
				// Do not delete Loading cameras
				if (go.layer != LoadingScreen.LoadingLayer)
				{
					DestroyImmediate(go);
				}
			}
		}

		#endregion

		#region Mission Timer

		/// <summary>
		/// Sync PvP and a tutorial flag both turn the timer off. _missionTimer then stays null, and
		/// the timer calls guarded by null checks do nothing.
		/// </summary>
		bool ShouldUseTimer()
		{
			if (PrototypeGame.Mission.IsSyncPVP)
				return false;

			if (TutorialProps.DisableMissionTimer)
				return false;

			return true;
		}

		void InitTimer()
		{
			if (!ShouldUseTimer())
				return;

			_missionTimer = gameObject.AddComponent<MissionTimer>();

			SetupStartTimer();
		}


		/// <summary>
		/// PvP duels use the global pvp_mission_timer value, and other missions use the mission's
		/// own time. The second StartCountdown argument is true for PvP duels and invasion
		/// missions.
		/// </summary>
		void SetupStartTimer()
		{
			if (_missionTimer == null)
				return;

			var isPVP = PrototypeGame.Mission.IsPVPDuel;

			var time = isPVP ? RefUtils.GetInt(Env.play.reference, "pvp_mission_timer") : PrototypeGame.Mission.Ref.time;
			_missionTimer.StartCountdown(time, isPVP || PrototypeGame.Mission.IsInvasionMission);
		}

		#endregion

		#region Mission Finish

		/// <summary>
		/// Reached from GameplayFinished, with time already frozen. The mode checks run in order
		/// and the first match alone gets the result. Walled-garden PvP skips the duel branch and
		/// falls through to the later checks. An endless mission without an endless controller also
		/// falls through, ending at FinishMission if nothing else matches.
		/// </summary>
		void FinishLevel()
		{
			//notifying contextual tutorial that we finish the mission
			Env.contextualTutorial.FinishMission();

			// making all needed achievement operations (for example checking some new achievement status) before it all will be flushed. Flush all operations that were done before and fill in for response up to this point
			ProcessAchievements();

			// freeze graphics
			FreezeGraphics();

			Analytics.Calculator.PlayerFinishRoom();

			if (PrototypeGame.Mission.IsClanWarDuel)
				Env.clan.warRules.FinishFight(_missionResult);
			else
			if (PrototypeGame.Mission.IsChallenge)
				Env.play.FinishChallengeDuel(_missionResult);
			else
			if (PrototypeGame.Mission.IsPVP && !PrototypeGame.Mission.IsWalledGarden)
				Env.play.FinishDuel(_missionResult);
			else
			if (PrototypeGame.Mission.IsEndless && _endlessModeController != null)
				_endlessModeController.FinishMission(_missionResult);
			else
			if (PrototypeGame.Mission.IsSyncPVP)
				Env.play.FinishSyncPvp(_missionResult);
			else
			if (PrototypeGame.Mission.IsInvasionMission)
				Env.play.invasion.FinishInvasionMission(_missionResult, _missionStats);
			else
				Env.play.FinishMission(_missionResult);

			isGameplayActive = false;
			Env.netflow.EnableExceptionsHandling();
		}

		/// <summary>
		/// Win-only achievements are queued first, so the flush sends them together with everything
		/// recorded earlier in the mission.
		/// </summary>
		void ProcessAchievements()
		{
			// we need to send these only after win
			if (_missionResult.win)
				ProcessWinAchievements();

			Env.achievements.Flush();
		}

		/// <summary>
		/// Uses the last played mission id from game state, or the current mission's reference when
		/// that id is empty. Every win processes KillBoss. PvP duels add WinPVP; otherwise, open
		/// and challenge missions add their completion achievements, and other mission types add
		/// nothing.
		/// </summary>
		void ProcessWinAchievements()
		{
			var missionId = Env.play.rules.gameState.LastPlayedMissionID;

			// Last boss was killed
			Env.achievements.Process(AchievementType.KillBoss, missionId);

			// Finished mission is ContractsContract or ChallengeContract or Duel
			MissionRef missionRef = null;

			if (!string.IsNullOrEmpty(missionId))
				missionRef = Env.play.reference.Get<MissionRef>(missionId);
			else
				missionRef = PrototypeGame.Mission.Ref;

			if (PrototypeGame.Mission.IsPVPDuel)
			{
				Env.achievements.Process(AchievementType.WinPVP);
			}
			else
			switch (missionRef.mission_type)
			{
				case MissionType.open:
					Env.achievements.Process(AchievementType.CompleteContract);
					break;

				case MissionType.challenge:
					Env.achievements.Process(AchievementType.CompleteChallenge);
					break;

			}
		}

		#endregion

		#region Freeze shot

		/// <summary>
		/// Creating the material makes the shader lookup happen during loading; the material itself
		/// is not kept.
		/// </summary>
		void PrecompileShaders()
		{
			// Precompile BG material
			var mat = new Material(Shader.Find("Unlit/Transparent Colored"));
			mat.color = Color.black;
		}

		/// <summary>
		/// Takes camera control away from the player. The world camera then draws no layers and
		/// only clears to a solid colour.
		/// </summary>
		void FreezeGraphics()
		{
			PlayerController.PlayerCameraController.SetControl(false);
			DisableWorldCameraRendering();
		}

		void DisableWorldCameraRendering()
		{
			// Returns quietly when there is no object named WorldCamera or that object has no
			// camera.
			var worldCameraObject = GameObject.Find("WorldCamera");

			if (worldCameraObject == null)
				return;

			var worldCamera = worldCameraObject.camera;

			if (worldCamera == null)
				return;

			worldCamera.cullingMask = 0;
			worldCamera.clearFlags = CameraClearFlags.SolidColor;
		}

		#endregion

		#region Messages

		/// <summary>
		/// The effects controller subscribes separately, in its own Start. OnDestroy drops all of
		/// these subscriptions at once.
		/// </summary>
		void SubscribeToEvents()
		{
			GameMessenger.Get<MessageGame>().Subscribe(this);
			GameMessenger.Get<MessageUnitDied>().Subscribe(this);
			GameMessenger.Get<MessageTargetExplosionOccured>().Subscribe(this);
			GameMessenger.Get<MessageBombPlanted>().Subscribe(this);
			GameMessenger.Get<MessageObjectiveResult>().Subscribe(this);
			GameMessenger.Get<MessageFinalSequence>().Subscribe(this);
			GameMessenger.Get<LevelLoadedMessage>().Subscribe(this);
			GameMessenger.Get<MessageClearAfterCutscene>().Subscribe(this);
			GameMessenger.Get<MessageCheckPointTriggered>().Subscribe(this);
		}

		public void OnLevelLoaded() { _isLevelLoaded = true; }

		/// <summary>
		/// GameplayFinished freezes time, records the player's armour damage into the result and
		/// finishes the level. LevelFinished resets the time scale, which also clears the frozen
		/// scale. Unless the tutorial finishes the mission itself, it then re-enables network
		/// exception handling and loads the menu.
		/// </summary>
		public void OnGame(MessageGame.Type messageType)
		{
			switch (messageType)
			{
			case MessageGame.Type.LevelFinished:

				Env.playTime.ResetTimeScale();

				// so to avoid any interference
				if (!TutorialProps.MissionFinishedByTutorial)
				{
					Env.netflow.EnableExceptionsHandling();
					LevelLoader.LoadMenu();
				}
				break;

			case MessageGame.Type.GameplayFinished:

				Env.playTime.PushTimeScale(0f);

				_missionResult.armorSufferedDamage = _playerController.CurrentArmorSufferedDamage;
				FinishLevel();
				break;
			}
		}

		/// <summary>
		/// The final sequences (the win's, or the death's or other failure's) have all played when
		/// Finished comes: the gameplay is over and the level finishes. That is told on the next
		/// frame, since Finished can come while the objective's result is still being told and
		/// this controller may not have had it yet (listeners are told in no fixed order).
		/// </summary>
		public void OnFinalSequence(MessageFinalSequence.Type messageType)
		{
			// Every final-sequence message ends active gameplay; OnClearAfterCutscene switches it
			// back on.
			isGameplayActive = false;
			if (messageType == MessageFinalSequence.Type.Finished)
				DelayedCall.ExecuteOnNextFrame(() => GameMessenger.Get<MessageGame>().Send(MessageGame.Type.GameplayFinished));
		}

		public void OnClearAfterCutscene()
		{
			isGameplayActive = true;
		}

		public void OnCheckPointTriggered()
		{
		}

		/// <summary>
		/// In endless mode, when the protagonist stands on its target node and the timer is not
		/// paused, the countdown is reset to the mission time and paused. Unless a wait is already
		/// pending, a one-second wait is then scheduled. If it finishes without error while a
		/// controller exists, the player runs forward only when the current room has no units, and
		/// the wait slot is cleared.
		/// </summary>
		public void OnPlayerStartedMovingToCheckPoint()
		{
			if (PrototypeGame.Mission != null && PrototypeGame.Mission.IsEndless && _playerController != null && _playerController.Protagonist != null &&
				_playerController.Protagonist.travelingBehaviour.CurrentNode == _playerController.Protagonist.travelingBehaviour.TargetNode && _missionTimer != null &&
				!_missionTimer.IsPaused())
			{
				// reset mission timer and pause it until player start moving to next checkpoint
				var time = PrototypeGame.Mission.Ref.time;
				_missionTimer.StartCountdown(time);
				_missionTimer.Pause();
			}

			if (_autorunningWait == null)
			{
				_autorunningWait = new WaitForSecondsOperation(1.0f, gameObject);
				_autorunningWait.finished += () =>
				{
					if (_instance != null && _autorunningWait.exception == null)
					{
						// start running to the target only in case when enemies didn't know about player
						var enemiesCount = _playerController.Protagonist.roomBehaviour.CurrentRoom.UnitController.Units.Count;
						if (enemiesCount == 0)
							GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Forward);

						_autorunningWait = null;
					}
				};
			}
		}

		/// <summary>
		/// In endless mode, arriving at a checkpoint restarts the countdown from the full mission
		/// time.
		/// </summary>
		public void OnPlayerFinishedMovingToCheckPoint()
		{
			if (PrototypeGame.Mission.IsEndless)
			{
				var time = PrototypeGame.Mission.Ref.time;
				_missionTimer.StartCountdown(time);
			}
		}

		/// <summary>
		/// A dying unit's plate is removed; an exploded target gets the same treatment below.
		/// </summary>
		public void OnUnitDied(Unit unit, Destructible.IWeapon weapon, Destructible.Hitable hitable)
		{
			GameMessenger.Get<MessageUnitPlateRemove>().Send(unit);
		}

		public void OnTargetExplosionOccured(ExplosiveActor actor)
		{
			GameMessenger.Get<MessageUnitPlateRemove>().Send(actor);
		}

		/// <summary>
		/// The countdown only shortens to secondary_time. For example, 120 s left with
		/// secondary_time 45 restarts at 45, while 30 s left with secondary_time 45 keeps 30. A
		/// secondary_time of 0 becomes 60, so 30 s left would restart at 60. The update feedback
		/// plays either way.
		/// </summary>
		public void OnBombPlanted()
		{
			// If time is more than secondary_time, set secondary_time
			if (_missionTimer != null)
			{
				var time = _missionTimer.TimeLeft();
				if (PrototypeGame.Mission.Ref.secondary_time < time)
				{
					time = PrototypeGame.Mission.Ref.secondary_time;
					if (time == 0)
						time = 60;  // Default 60 seconds

					_missionTimer.StartCountdown(time, PrototypeGame.Mission.IsPVPDuel || PrototypeGame.Mission.IsInvasionMission);
				}
				_missionTimer.PlayTimerUpdated();
			}
		}

		/// <summary>
		/// Stores the win flag that FinishLevel later reads. With a sync PvP session, a forfeit is
		/// reported before the match is finished. Analytics receive every result.
		/// </summary>
		public void OnObjectiveResult(ObjectiveResult result)
		{
			_missionResult.win = ObjectiveController.IsVictory(result);

			if (Env.syncPvp.session != null)
			{
				if (result == ObjectiveResult.Forfeit)
					Env.syncPvp.session.HandleForfeit();

				Env.syncPvp.FinishMatch();
			}

			Env.gameAnalytics.OnObjectiveResult(result);
		}

		#endregion
	}
}
