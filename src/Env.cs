using System;
using System.Collections.Generic;
using Services;
using UnityEngine;
using Zenmetor.AOps.Coroutines;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;

/// <summary>
/// The program's service locator. Startup reads GameProperties, starts the services the start
/// needs, runs the startup operations (TelbeToInit, DCPUpdate) on the netflow and then loads the
/// game state from CGS; the game services, the tutorials and the DLC flow follow, and the menu is
/// loaded. EnvComponent drives Update and the pause each frame.
/// </summary>
public static partial class Env
{
	private static readonly List<IService> _services = new List<IService>();

	public static event Action OnUpdate;
	public static event Action referenceAssigned;
	public static event Action<bool> applicationPause;

	public static GameProperties props;
	public static FlagsWrapper<EnvFlags> flags = new FlagsWrapper<EnvFlags>();
	public static CoroutineStarter coroutineStarter = new CoroutineStarter();
	public static StoreRules store;
	public static Ids ids = new Ids();
	public static Zenmetor.Crittercism.Crittercism crittercism = new Zenmetor.Crittercism.Crittercism();

	public static RealTime realTime;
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

	public static string version;
	public static string ab_group;
	public static string configTag;
	public static string deepLinkURL = string.Empty;

	public static bool isPause;
	public static bool pauseAction;
	public static bool pauseMenuShowing;
	public static bool nativeViewSemaphoreLocked;
	public static bool pvpLockedByThrottle;
	public static bool canAvoidMaintenance;
	public static bool shouldSoftRestart;
	public static bool refreshBank;
	public static bool facebookconfig;
	public static bool isContinue;
	public static bool isCVA;
	public static bool isWhatsNew;
	public static bool isTutorialText;
	public static bool isSidePanel;
	public static bool isOfferWallClosed;
	public static bool isDD;
	public static bool isBattleLog;
	public static bool isBankOpen;
	public static bool isVIPText;
	public static bool isTongue;

	public static bool Online
	{
		get { return props != null && props.Online; }
	}

	/// <summary>
	/// Offline builds run on the offline proxy: device time, embedded reference data (SkipDCP) and
	/// CGSOffline's local game state.
	/// </summary>
	public static void Startup()
	{
		Debug.Log("Env.Startup");
		props = GameProperties.Load();
		flags = new FlagsWrapper<EnvFlags>();
		if (!props.Online)
		{
			flags.Set(EnvFlags.UsesOfflineProxy);
			flags.Set(EnvFlags.SkipDCP);
		}
		if (props.SKU.Runtime.SkipTutorial)
		{
			flags.Set(EnvFlags.SkipTutorial);
		}
		if (!props.UseAssetBundles)
		{
			flags.Set(EnvFlags.SkipDLC);
		}
		canAvoidMaintenance = props.AvoidMaintenance;
		store = new StoreRules();

		realTime = StartupService<RealTime>();
		playTime = StartupService<PlayTime>();
		serverTime = StartupService<ServerTime>();
		staticData = StartupService<StaticData>();
		qualitySettings = StartupService<QualitySettingsService>();
		resourcesManager = StartupService<ResourcesManager>();
		gameAnalytics = StartupService<GameAnalytics>();
		networkWatchdog = StartupService<NetworkWatchdog>();
		netflow = StartupService<Netflow>();
		cgs = props.Online ? StartupService<CGS>() : StartupService<CGSOffline>();
		telbeto = StartupService<TelbeTo>();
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

	public static T StartupService<T>() where T : IService, new()
	{
		var service = new T();
		_services.Add(service);
		service.StartUp();
		return service;
	}

	public static void Update()
	{
		foreach (var service in _services.ToArray())
		{
			if (service.srvState == SrvState.Running)
			{
				service.Update();
			}
		}

		if (OnUpdate != null)
		{
			OnUpdate();
		}

		// AutoRestarter asks for the soft restart from its Update; it is done here, after every
		// service has had its frame.
		if (shouldSoftRestart)
		{
			shouldSoftRestart = false;
			SoftRestart();
		}
	}

	public static void OnApplicationPause(bool pause)
	{
		foreach (var service in _services.ToArray())
		{
			service.OnApplicationPause(pause);
		}

		if (applicationPause != null)
		{
			applicationPause(pause);
		}
	}

	/// <summary>
	/// Shuts every service down, last started first, and starts the whole Env again.
	/// </summary>
	public static void Restart()
	{
		Debug.Log("Env.Restart");
		Shutdown();
		Startup();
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
			dlc.StartGameAfterSoftRestart(OnGameStarted);
		});
	}

	public static void OnReferenceAssigned()
	{
		Debug.Log("Env: reference assigned");
		if (referenceAssigned != null)
		{
			referenceAssigned();
		}
	}

	/// <summary>
	/// A changed override is applied to the loaded reference entities.
	/// </summary>
	public static void OnOverrideChanged()
	{
		play.RefreshAllReferences();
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
		play.AssignGameState(response.data);
		flags.Set(EnvFlags.PlayStateLoaded);
		flags.Set(EnvFlags.SessionStarted);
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
		localMail = StartupService<LocalMailService>();
		serverPushes = StartupService<ServerPushes>();
		voiceover = StartupService<Voiceover>();
		videoAds = StartupService<VideoAds>();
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
		LevelLoader.LoadMenu();
	}

	private static void Shutdown()
	{
		for (int i = _services.Count - 1; i >= 0; i--)
		{
			_services[i].ShutDown();
		}
		_services.Clear();
		tutorial = null;
		droneTutorial = null;
		supportDroneTutorial = null;
		eliteModeTutorial = null;
		mduTutorial = null;
		flags = new FlagsWrapper<EnvFlags>();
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
