using System;
using System.Collections.Generic;
using Services;
using UnityEngine;
using Zenmetor.AOps.Coroutines;
using Zenmetor.ContractKiller3;

/// <summary>
/// The program's service locator. Startup reads GameProperties, sets the flags of the mode it
/// runs in and starts the services (Env.Services.cs). EnvComponent drives Update and the pause
/// each frame.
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
	public static IDs ids = new IDs();
	public static Zenmetor.Crittercism.Crittercism crittercism = new Zenmetor.Crittercism.Crittercism();

	public static string version;
	public static string ab_group;
	public static string configTag;
	public static string deepLinkURL = string.Empty;

	public static bool isPause;
	public static bool pauseAction;
	public static bool pauseMenuShowing;
	public static bool nativeViewSemaphoreLocked;
	public static bool pvpLockedByThrottle;
	public static bool? canAvoidMaintenance;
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
	public static bool facebookInit;

	/// <summary>
	/// Creates and starts the services and runs the startup operations; Env.Services.cs holds
	/// them.
	/// </summary>
	static partial void StartServices();

	/// <summary>
	/// Runs the soft restart that a service asked for during the frame.
	/// </summary>
	static partial void RestartIfAsked();

	public static bool Online
	{
		get { return props != null && props.Online; }
	}

	/// <summary>
	/// Offline builds run on the offline proxy: device time, embedded reference data (SkipDCP),
	/// CGSOffline's local game state, and no pack to download (SkipDLC): the bundles' assets ship with the build.
	/// </summary>
	public static void Startup()
	{
		Debug.Log("Env.Startup");
		Shutdown();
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
		if (!props.Online || !props.UseAssetBundles)
		{
			flags.Set(EnvFlags.SkipDLC);
		}
		canAvoidMaintenance = props.AvoidMaintenance;
		if (Zenmetor.AOps.Env.callbackPump == null)
		{
			Zenmetor.AOps.Env.coroutineStarter = coroutineStarter;
			Zenmetor.AOps.Env.callbackPump = new Zenmetor.AOps.MainThreadCallbackPump.CoroutineCallbackPump(coroutineStarter);
		}

		StartServices();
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

		RestartIfAsked();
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

	public static void OnReferenceAssigned()
	{
		Debug.Log("Env: reference assigned");
		if (referenceAssigned != null)
		{
			referenceAssigned();
		}
	}

	private static void Shutdown()
	{
		// The session's pending VIP event check ends with it, so that it does not fire on the next one's menu.
		if (play != null) play.Reset();
		for (int i = _services.Count - 1; i >= 0; i--)
		{
			_services[i].ShutDown();
		}
		_services.Clear();
		flags = new FlagsWrapper<EnvFlags>();
	}
}
