using System;
using System.Collections.Generic;
using Services;
using UnityEngine;
using Zenmetor.Plugins.AInAppPurchase;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.AOps;

/// <summary>
/// The services and the startup sequence: the startup operations (TelbeToInit, DCPUpdate) run on
/// the netflow, then the game state comes from CGS; the game services, the tutorials and the DLC
/// flow follow, and the menu is loaded.
/// </summary>
public static partial class Env
{
	public static StoreRules store;
	public static Dictionary<string, ReceiptReceivedEventArgs> androidreceipt = new Dictionary<string, ReceiptReceivedEventArgs>();
	public static Player player;
	public static FacebookService fb;
	public static zenmetor.Telbeto.FacebookWrapper fbWrapper;

	public static Services.RealTime realTime;
	public static PlayTime playTime;
	public static ServerTime serverTime;
	public static StaticData staticData;
	public static QualitySettingsService qualitySettings;
	public static ResourcesManager resourcesManager;
	public static GameAnalytics gameAnalytics;
	public static NetworkWatchdog networkWatchdog;
	public static Netflow netflow;
	public static CGS cgs;
	public static TelbeTo telbeto;
	public static Overrides overrides;
	public static DLCFlow dlc;
	public static Play play;
	public static DeepLinking deepLinking;

	public static Mail mail;
	public static ClanService clan;
	public static ChatService chat;
	public static Leaderboards leaderboards;
	public static Energy energy;
	public static Watchdog watchdog;
	public static LocalWatchdog localWatchdog;
	public static SupplyCollector supplyCollector;
	public static Offers offers;
	public static RewardEvents rewardEvents;
	public static Events events;
	public static Achievements achievements;
	public static Notifications notifications;
	public static LocalMailService localMail;
	public static ServerPushes serverPushes;
	public static Voiceover voiceover;
	public static VideoAds videoAds;
	public static DoMobVideo doMobVideo;
	public static Fyber fyber;
	public static FreeItems freeItems;
	public static HelpShift helpShift;
	public static Playhaven playhaven;
	public static IAPs iaps;
	public static RateMe rateMe;
	public static Adjust adjust;
	public static SyncPvpService syncPvp;
	public static ContextualTutorial contextualTutorial;
	public static AutoRestarter autoRestarter;

	public static Tutorial tutorial;
	public static DroneTutorial droneTutorial;
	public static SupportDroneTutorial supportDroneTutorial;
	public static EliteModeTutorial eliteModeTutorial;
	public static MDUTutorial mduTutorial;

	static partial void StartServices()
	{
		tutorial = null;
		droneTutorial = null;
		supportDroneTutorial = null;
		eliteModeTutorial = null;
		mduTutorial = null;
		GameStateFactory.GameStateVersion = props.SKU.Runtime.GameStateVersion;

		realTime = StartupService<Services.RealTime>();
		playTime = StartupService<PlayTime>();
		serverTime = StartupService<ServerTime>();
		qualitySettings = StartupService<QualitySettingsService>();
		resourcesManager = StartupService<ResourcesManager>();
		gameAnalytics = StartupService<GameAnalytics>();
		networkWatchdog = StartupService<NetworkWatchdog>();
		netflow = StartupService<Netflow>();
		cgs = props.Online ? StartupService<CGS>() : StartupService<CGSOffline>();
		telbeto = props.Online ? StartupService<TelbeTo>() : StartupService<TelbeToOffline>();
		overrides = StartupService<Overrides>();
		dlc = StartupService<DLCFlow>();
		play = StartupService<Play>();
		deepLinking = StartupService<DeepLinking>();
		flags.Set(EnvFlags.EnvRunning);
		Debug.Log("Env: " + _services.Count + " services started, " + (props.Online ? "online" : "offline"));

		var configsUpdate = new DCPUpdate();
		configsUpdate.OnSucceed += StartSession;
		netflow.ExecuteOperation(new TelbeToInit());
		netflow.ExecuteOperation(configsUpdate);
	}

	static partial void RestartIfAsked()
	{
		// AutoRestarter asks for it from its Update; it is done after every service has had its
		// frame.
		if (shouldSoftRestart)
		{
			shouldSoftRestart = false;
			SoftRestart();
		}
	}

	/// <summary>
	/// Keeps the services and loads the game state again, then lets the DLC flow check the packs
	/// before the game goes on.
	/// </summary>
	public static void SoftRestart()
	{
		Debug.Log("Env.SoftRestart");
		flags.Reset(EnvFlags.GameStarted);
		flags.Set(EnvFlags.GameAfterSoftRestart);
		cgs.SendCmd_startSession(new Cmd_startSession.Request.Parameters(), response =>
		{
			AssignSession(response);
			watchdog.UpdateWatchers(play.rules.gameState.WatchdogItems, serverTime.UtcNow);
			dlc.StartGameAfterSoftRestart(OnGameStarted);
		});
	}

	/// <summary>
	/// A changed override is applied to the loaded reference entities, and the screens are told
	/// once it is.
	/// </summary>
	public static void OnOverrideChanged()
	{
		play.RefreshAllReferences().Do(_ => GameMessenger.Get<MessageOverrideChanged>().Send());
	}

	public static void CheckCurrency()
	{
		if (videoAds != null)
		{
			videoAds.CheckCurrency();
		}
	}

	/// <summary>
	/// Polls the mail and brings the leaderboards up to date, then calls onComplete.
	/// </summary>
	public static void SyncMailLeaderboards(Action onComplete)
	{
		mail.Poll();
		leaderboards.SyncIfNeeded(onComplete, true);
	}

	public static void ShutdownTutorial()
	{
		ShutdownService(ref tutorial);
	}

	/// <summary>
	/// The side tutorials call these once all their steps are done; the finished service is shut
	/// down.
	/// </summary>
	public static void UpdateDroneTutorialService()
	{
		ShutdownService(ref droneTutorial);
	}

	public static void UpdateSupportDroneTutorialService()
	{
		ShutdownService(ref supportDroneTutorial);
	}

	public static void UpdateEliteModeTutorialService()
	{
		ShutdownService(ref eliteModeTutorial);
	}

	public static void UpdateMDUTutorialService()
	{
		ShutdownService(ref mduTutorial);
	}

	private static void StartSession()
	{
		Debug.Log("Env: configs loaded, starting the session");
		cgs.SendCmd_startSession(new Cmd_startSession.Request.Parameters(), OnSessionStarted);
	}

	private static void OnSessionStarted(Cmd_startSession.Response response)
	{
		AssignSession(response);
		StartGameServices();
		watchdog.UpdateWatchers(play.rules.gameState.WatchdogItems, serverTime.UtcNow);
		leaderboards.UpdateLeaderboards(response.activeLeaderboards);
		StartTutorials();

		if (flags.Has(EnvFlags.SkipDLC))
		{
			OnGameStarted();
		}
		else
		{
			dlc.StartGame(false, OnGameStarted);
		}
	}

	private static void AssignSession(Cmd_startSession.Response response)
	{
		serverTime.UpdateServerTime(response.serverTime);
		// Each session has a store of its own, to which its rules add their item vendors: the rules of the sessions before answer no more.
		store = new StoreRules();
		play.AssignGameState(response.data);
		// The last session's player stops taking the upgrades bought from now on.
		if (player != null) player.Restart();
		player = new Player();
		player.Init(play.reference, play.rules.gameState);
		flags.Set(EnvFlags.PlayStateLoaded);
		flags.Set(EnvFlags.SessionStarted);
		// The clan rules work on the play rules; a soft restart makes new ones. On a start the clan
		// service gets them once it runs (StartGameServices); the one a restart shut down is left be,
		// and drops the status it read for the rules before, which the new ones are filled from anew.
		if (flags.Has(EnvFlags.GameServicesStarted))
		{
			clan.Reset();
			clan.AssignPlayRules(play.rules);
		}
		Debug.Log("Env: game state loaded, tutorial step " + TutorialProps.CurrentStep);

		// The offline proxy keeps the state in its file from the first start on.
		var offlineCgs = cgs as CGSOffline;
		if (offlineCgs != null)
		{
			offlineCgs.SaveOfflineGame();
		}
	}

	/// <summary>
	/// The services that work on the loaded game state.
	/// </summary>
	private static void StartGameServices()
	{
		staticData = StartupService<StaticData>();
		mail = props.Online ? StartupService<Mail>() : StartupService<MailOffline>();
		clan = StartupService<ClanService>();
		chat = StartupService<ChatService>();
		leaderboards = StartupService<Leaderboards>();
		energy = StartupService<Energy>();
		watchdog = StartupService<Watchdog>();
		localWatchdog = StartupService<LocalWatchdog>();
		supplyCollector = StartupService<SupplyCollector>();
		offers = StartupService<Offers>();
		rewardEvents = StartupService<RewardEvents>();
		events = StartupService<Events>();
		achievements = StartupService<Achievements>();
		notifications = StartupService<Notifications>();
		notifications.CacheReferenceData();
		localMail = StartupService<LocalMailService>();
		fb = new FacebookService(new Zenmetor.Facebook.FacebookAdapter());
		_services.Add(fb);
		fb.StartUp();
		fb.Init();
		serverPushes = StartupService<ServerPushes>();
		clan.AssignPlayRules(play.rules);
		voiceover = StartupService<Voiceover>();
		videoAds = StartupService<VideoAds>();
		doMobVideo = StartupService<DoMobVideo>();
		fyber = StartupService<Fyber>();
		freeItems = StartupService<FreeItems>();
		helpShift = StartupService<HelpShift>();
		playhaven = StartupService<Playhaven>();
		iaps = StartupService<IAPs>();
		rateMe = StartupService<RateMe>();
		adjust = StartupService<Adjust>();
		syncPvp = StartupService<SyncPvpService>();
		contextualTutorial = StartupService<ContextualTutorial>();
		autoRestarter = StartupService<AutoRestarter>();
		flags.Set(EnvFlags.GameServicesStarted);
		Debug.Log("Env: game services started, " + _services.Count + " services running");
	}

	/// <summary>
	/// The main tutorial runs until its last step is done; the drone tutorials until the state
	/// says they are completed; the elite mode and MDU tutorials wait for their start conditions.
	/// </summary>
	private static void StartTutorials()
	{
		var gameState = play.rules.gameState;
		if (!TutorialProps.CommonTutorialCompleted && !flags.Has(EnvFlags.SkipTutorial))
		{
			tutorial = StartupService<Tutorial>();
		}
		if (!gameState.DroneTutorialCompleted)
		{
			droneTutorial = StartupService<DroneTutorial>();
		}
		if (!gameState.SupportDroneTutorialCompleted)
		{
			supportDroneTutorial = StartupService<SupportDroneTutorial>();
		}
		eliteModeTutorial = StartupService<EliteModeTutorial>();
		mduTutorial = StartupService<MDUTutorial>();
	}

	private static void OnGameStarted()
	{
		flags.Set(EnvFlags.GameStarted);
		Debug.Log("Env: game started");
		deepLinking.StartProcessing();
		// A running main tutorial resumes from its saved step, whose code loads the mission or menu.
		if (tutorial != null) tutorial.Continue(); else LevelLoader.LoadMenu();
	}

	private static void ShutdownService<T>(ref T service) where T : class, IService
	{
		if (service == null)
		{
			return;
		}
		service.ShutDown();
		_services.Remove(service);
		service = null;
	}
}
