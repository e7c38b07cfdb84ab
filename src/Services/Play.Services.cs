/*
 * Groups several game services and plain data holders. The Play part picks subscription refs by
 * group and platform, keeps a wanted-boost counter that the rules turn into a bonus, and credits
 * hard currency once the server answers a subscription validation. PlayConsts reads tuning values
 * and default abilities from reference data once, when it is built. PlayTime adds up play time
 * across sessions in PlayerPrefs, ticks its timers and keeps a stack of time scales, using the
 * Delta and SinceStartup values that RealTime stores in its own Update. PlayTutorial runs local
 * effects around the server tutorial-step command, and RateMe shows its dialog only when a chain
 * of checks passes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;

namespace Services
{
	/*------------------------------------------------------------- Play ------------------------------------------------------------*/

	public partial class Play : Service, IUserLevelProvider, IClanInventoryListener, IPlayRulesCallbackReceiver
	{
		public class ClanWarSeasonPrefsSave
		{
			public string rewardId;
			public long rank;
            public string eventId;
		}

        public class PVPEventRewardPrefsSave
        {
            public string rewardId;
            public long rank;
            public string eventId;
            public bool isClanEvent;
        }

		/// <summary>
		/// Keeps the refs of one group whose iap_ref is null or is available on the current
		/// platform, sorted by the OrderAccending key. An unknown group or one with no usable ref
		/// gives an empty list.
		/// </summary>
		public List<SubscriptionRef> GetSubscriptionsSubGroup(int groupIndex)
		{
		    PlatformType platformType = IAPs.GetPlatformType();
			return reference.GetAll<SubscriptionRef>()
			                .Where(s => s.group_index == groupIndex && (s.iap_ref == null || RefUtils.IsIAPAvailableForPlatform(s.iap_ref, platformType)))
			                .OrderBy(s => SubscriptionRef.OrderAccending(s))
			                .ToList();
		}

		/// <summary>
		/// Collects each distinct group_index, highest first, and builds each group through
		/// GetSubscriptionsSubGroup. Groups left empty by the platform filter are dropped. For
		/// example, with groups 0 and 2, where every ref in group 2 is unavailable, only the list
		/// for group 0 is returned.
		/// </summary>
		public List<List<SubscriptionRef>> GetSubscriptionsSubGroups()
		{
			return Env.play.reference.GetRefDict<SubscriptionRef>().Values
			    .Cast<SubscriptionRef>()
				.Select(sr => sr.group_index)
				.Distinct()
				.OrderByDescending(groupIndex => groupIndex)
				.Select(groupIndex => Env.play.GetSubscriptionsSubGroup(groupIndex))
				.Where(subsInSubGroup => subsInSubGroup != null && subsInSubGroup.Count > 0)
				.ToList();
		}

		/// <summary>
		/// Returns 0 while rules is not yet set.
		/// </summary>
		public int GetUserLevel()
		{
			return rules == null ? 0 : rules.GetPlayerLevel();
		}

		/// <summary>
		/// Returns 0 when there is no clan service or the player is not in a clan.
		/// </summary>
		public int GetUserClanLevel()
		{
			return Env.clan == null || !Env.clan.rules.IsInClan() ? 0 : Env.clan.rules.GetClanLevel();
		}

		/// <summary>
		/// Adds to the count with no bounds check, so a negative count lowers it.
		/// </summary>
		public void ActivateBoost(int count)
		{
			_wantedBoosts += count;
		}

		public long GetActiveBoostsCount()
		{
			return _wantedBoosts;
		}

		/// <summary>
		/// The rules compute the bonus from the current boost count, so it changes after
		/// ActivateBoost or ResetBoosts.
		/// </summary>
		public float GetBoostsBPPercentBonus()
		{
			return rules.GetBoostsBPPercentBonus(_wantedBoosts);
		}

		public void ResetBoosts()
		{
			_wantedBoosts = 0;
		}

		public void OnClanItemAdded(string id, long amount, EventSource eventSource) { }

        /// <summary>
        /// The wait modal blocks input until the reply arrives. The currency is credited inside the
        /// reply callback, stamped with server time, not when the request is sent.
        /// </summary>
        public void AddSubscribersHC(int amount)
        {
            DialogWait.ShowModal();
            Env.cgs.SendCmd_SubsValidate(new Cmd_SubsValidate.Request.Parameters()
            {
                HCAmount = amount
            }, (resp) =>
            {
                DialogWait.HideModal();

                rules.AddHCBySubs(amount, Env.serverTime.UtcNow);
            });
        }

        public bool UsePercentStringForVault()
        {
            return _usePercentStringForVault.Get();
        }
	}

    public class PlayConsts
    {
        public PlayConsts(IReference reference)
        {
            robotShieldMaxDistortion = reference.GetCommonValue<float>("robot_shield_max_distortion", 1.0f);
            robotShieldDistortionCoefN = reference.GetCommonValue<float>("robot_shield_distortion_coef_n", 0.5f);
            robotShieldDistortionCoefT = reference.GetCommonValue<float>("robot_shield_distortion_coef_t", 1.0f);
            pvpBotDroneShuffleCoeff = reference.GetCommonValue<float>("pvp_bot_drone_shuffle_coeff", 0.3f);
            timeoutForVideoPrefetching = reference.GetCommonValue<float>("timeout_for_video_prefetching", 60.0f);
            robotImmortalityCurveRef = reference.Get<CurveRef>("immortality_robot_effect_curve");
            // The ability id is itself read from reference data, falling back to a built-in id,
            // and the AbilityRef is then looked up by that id. The other default abilities below
            // follow the same pattern.
            defaultRecruitAbility = reference.Get<AbilityRef>(RefUtils.GetStringOrDefault(reference, "default_recruit_ability_id", "recruit_ability"));
            defaultArmoredAbility = reference.Get<AbilityRef>(RefUtils.GetStringOrDefault(reference, "default_armored_ability_id", "armored_ability"));
            defaultMercenaryAbility = reference.Get<AbilityRef>(RefUtils.GetStringOrDefault(reference, "default_merc_ability_id", "merc_ability"));
            defaultSniperAbility = reference.Get<AbilityRef>(RefUtils.GetStringOrDefault(reference, "default_sniper_ability_id", "sniper_ability"));
            defaultRocketeerAbility = reference.Get<AbilityRef>(RefUtils.GetStringOrDefault(reference, "default_rocketeer_ability_id", "rocketeer_ability"));
            defaultJuggernautAbility = reference.Get<AbilityRef>(RefUtils.GetStringOrDefault(reference, "default_jugger_ability_id", "jugger_ability"));
            havePossibilityForClearCache = RefUtils.GetBoolOrDefault(reference, "have_possibility_for_clear_cache", true);
        }

        public float robotShieldMaxDistortion    { get; private set; }
        public float robotShieldDistortionCoefN  { get; private set; }
        public float robotShieldDistortionCoefT  { get; private set; }
        public float pvpBotDroneShuffleCoeff     { get; private set; }
        public CurveRef robotImmortalityCurveRef { get; private set; }

        public float timeoutForVideoPrefetching { get; private set; }

        public AbilityRef defaultJuggernautAbility { get; private set; }
        public AbilityRef defaultRocketeerAbility  { get; private set; }
        public AbilityRef defaultSniperAbility     { get; private set; }
        public AbilityRef defaultRecruitAbility    { get; private set; }
        public AbilityRef defaultMercenaryAbility  { get; private set; }
        public AbilityRef defaultArmoredAbility    { get; private set; }

        public bool havePossibilityForClearCache   { get; private set; }
    }


	/*------------------------------------------------------------- PlayTime -------------------------------------------------------------*/

	public class PlayTime : Service
	{
		public class Logger : LoggerSingleton<Logger>
		{
			public Logger()
			{
				SetLoggerName("PlayTime");
			}
		}

		/// <summary>
		/// Threshold in seconds. A save is flagged only when more than this much play time has
		/// built up since the last write.
		/// </summary>
		const int SAVE_TIME_IN_GAME_PERIOD = 10;

		/// <summary>
		/// Real-clock sample taken at the previous Update, used to measure the time added each
		/// frame.
		/// </summary>
		private float _lastRealtimeSinceStartup = 0;
		/// <summary>
		/// Total play time over all sessions: the value saved at startup plus the time counted
		/// since then.
		/// </summary>
		private float _timeInGame = 0;
		/// <summary>
		/// The total as of the last PlayerPrefs write, used against the save threshold.
		/// </summary>
		private float _timeInGameInSave = 0;
		/// <summary>
		/// The total loaded from PlayerPrefs at startup. Subtracting it gives the time for this
		/// session only.
		/// </summary>
		private float _startTimeInGameInSave = 0;
		/// <summary>
		/// Pending-save flag. It is set by GetTotalTimeInGame and cleared in Update after the
		/// write.
		/// </summary>
		private bool _saveTimeInGame = false;

		private CachedList<Timer> _timers = new CachedList<Timer>();
		private Stack<float> _previousTimeScale = new Stack<float>();

	    public PlayTime()
	    {
	    }
	
		/// <summary>
		/// Both values are rounded separately. For example, a total of 125.6 and a start of 100.4
		/// give 126 - 100 = 26.
		/// </summary>
		public int GetTimeInGame()
		{
		    return Mathf.RoundToInt(_timeInGame) - Mathf.RoundToInt(_startTimeInGameInSave);
		}

		/// <summary>
		/// With save true, a total of 130 and 115 last saved, 15 &gt; 10, so a save is flagged. The
		/// write happens on the next Update, and the rounded total is returned either way.
		/// </summary>
		public int GetTotalTimeInGame(bool save)
		{
		    if (save && SAVE_TIME_IN_GAME_PERIOD < _timeInGame - _timeInGameInSave)
		    {
		        _saveTimeInGame = true;
		    }

            return Mathf.RoundToInt(_timeInGame);
		}

		/// <summary>
		/// Update advances each timer by the frame delta in milliseconds.
		/// </summary>
		public Timer CreateTimer(float periodMs)
		{
			Timer timer = new Timer(periodMs);
			_timers.Add(timer);
			return timer;
		}

		public void DestroyTimer(Timer timer)
		{
			_timers.Remove(timer);
		}

		/// <summary>
		/// Before the game starts, nothing is pushed, so a later PopTimeScale falls back to an
		/// older entry or to 1.
		/// </summary>
		public void PushTimeScale(float newTimeScale)
		{
			if (!Env.flags.Has(EnvFlags.GameStarted))
			{
				return;
			}

		    _previousTimeScale.Push(Time.timeScale);
			Time.timeScale = newTimeScale;
		}

		public void SetTimeScale(float newTimeScale)
		{
			if (!Env.flags.Has(EnvFlags.GameStarted))
			{
				return;
			}

			Time.timeScale = newTimeScale;
		}

		/// <summary>
		/// With an empty stack the scale returns to 1, so unmatched pops do not throw.
		/// </summary>
		public void PopTimeScale()
		{
			Time.timeScale = (_previousTimeScale.Count == 0) ? 1 : _previousTimeScale.Pop();
		}

		public void ResetTimeScale()
		{
			_previousTimeScale.Clear();
			Time.timeScale = 1;
		}
	
		public override void StartUp()
		{
			base.StartUp();
			// The baseline comes from RealTime's last sampled value, which also seeds the total
			// with this session's elapsed time.
			_lastRealtimeSinceStartup = Env.realTime.SinceStartup;
			_startTimeInGameInSave = PlayerPrefs.GetFloat("timeInGame", 0);
			_timeInGame = _startTimeInGameInSave + _lastRealtimeSinceStartup;
		}

		public override void Update()
		{
			base.Update();

			// Seconds become whole milliseconds, so 0.0166 s becomes 17 ms.
			int deltaMSec = Mathf.RoundToInt(Env.realTime.Delta * 1000);
			_timers.Lock();
			for (int i = 0; i < _timers.Count; ++i)
			{
				_timers[i].Tick(deltaMSec);
			}

			float currentRealtimeSinceStartup = Env.realTime.SinceStartup;
			// Only the time since the previous sample is added, so the total grows by real elapsed
			// time, whatever the timeScale.
			float deltaSinceStartup = currentRealtimeSinceStartup - _lastRealtimeSinceStartup;
			_timeInGame = _timeInGame + deltaSinceStartup;
			_lastRealtimeSinceStartup = currentRealtimeSinceStartup;

		    // Writing here, not in GetTotalTimeInGame, lets the write use the total just updated
		    // this frame.
		    if (_saveTimeInGame)
		    {
                PlayerPrefs.SetFloat("timeInGame", _timeInGame);
                _timeInGameInSave = _timeInGame;
                _saveTimeInGame = false;
		    }
        }

		public override void OnApplicationPause(bool pause)
		{
			if (!pause)
			{
				// On resume the baseline moves to the current clock, so the next Update measures
				// from this moment rather than from the last frame before the pause.
				_lastRealtimeSinceStartup = Time.realtimeSinceStartup;
			}
		}
	}

	public static class PlayTutorial
	{
		/// <summary>
		/// The local rules update is optional. Pre-step effects run at once, and post-step effects
		/// wait for the server reply to the step command.
		/// </summary>
		public static void SetStep(PlayRules rules, TutorialData.Step tutorialStep, bool invokeRules)
		{
		    if (invokeRules)
		    {
		        rules.SetTutorialStep(tutorialStep);
		    }

            SetPreStepLocal(tutorialStep);
			Env.cgs.SendCmd_setTutorialStep(new Cmd_setTutorialStep.Request.Parameters() { step = tutorialStep }, (_) =>
            {
				SetPostStepLocal(tutorialStep);
			});
		}

		/// <summary>
		/// Only three steps have pre-step effects. Any other step does nothing here.
		/// </summary>
		public static void SetPreStepLocal(TutorialData.Step tutorialStep)
		{
		    switch (tutorialStep)
		    {
                case TutorialData.Step.After_Mission_001_WithAssault: After_Mission_001_WithAssault(); break;
                case TutorialData.Step.After_Mission_003_WithUpgrade: After_Mission_003_WithUpgrade(); break;
                case TutorialData.Step.BaseWithUpgrade: BaseWithUpgrade(); break; 
		    }
		}

		/// <summary>
		/// Both cheat steps lead to the same full restart.
		/// </summary>
		public static void SetPostStepLocal(TutorialData.Step tutorialStep)
		{
		    switch (tutorialStep)
		    {
                case TutorialData.Step.Cheat_BeforePVP: Cheat(); break;
                case TutorialData.Step.Cheat_All: Cheat(); break;
		    }
		}

		/// <summary>
		/// Gives the player the assault weapon and records the store item as coming from the
		/// tutorial in analytics.
		/// </summary>
		private static void After_Mission_001_WithAssault()
		{
		    string weaponId = PlayRulesTutorial.GetAssaultWeaponId(Env.play.rules.reference);
		    StoreItemRef storeItemRef = Env.play.rules.GetStoreItemOf(weaponId);
		    string priceCurrency = storeItemRef.GetMainPriceCurrency();
			long price = PlayRules.GetPrice(storeItemRef, priceCurrency);

			AddWeapon(WeaponType.Assault);
            Env.gameAnalytics.ECO__ITEM_SOURCE(storeItemRef, EventSource.Tutorial);
		}

		private static void After_Mission_003_WithUpgrade()
		{
		    PlayerWeaponRef playerWeaponRef = PlayRulesTutorial.GetWeaponForUpgradeRef(Env.play.reference);
		    WeaponUpgradeRef weaponUpgradeRef = PlayRulesTutorial.GetWeaponUpgradeRef(Env.play.reference);
		    StoreItemRef storeItemRef = Env.play.rules.GetStoreItemForWeaponUpgrade(playerWeaponRef, weaponUpgradeRef);
		    CurrencyRef scCurr = Env.play.rules.GetCurrencyRules().GetSCCurrency();
		    long price = PlayRules.GetPrice(storeItemRef, scCurr.id);

		    Env.gameAnalytics.ECO__ITEM_SOURCE(storeItemRef, EventSource.Tutorial, null, weaponUpgradeRef, playerWeaponRef);
		}

		private static void BaseWithUpgrade()
		{
		    BaseUpgradeRef baseUpgradeRef = PlayRulesTutorial.GetBaseUpgradeRef(Env.play.rules.reference);
		    StoreItemRef storeItemRef = Env.play.rules.GetStoreItemOf(baseUpgradeRef.id);

		    Env.gameAnalytics.ECO__ITEM_SOURCE(storeItemRef, EventSource.Tutorial);
		}

		/// <summary>
		/// The environment restart is deferred until queued network operations are flushed, so
		/// pending commands are sent first.
		/// </summary>
		private static void Cheat()
		{
            Env.tutorial.Restart();
            Env.netflow.FlushOperationsQueue(() =>
            {
                Env.Restart();
            });
		}

		private static void ClearWeapons()
		{
			Env.player.ClearWeapons();
		}

		private static void AddWeapon(WeaponType weaponType)
		{
			Env.player.AddWeapon(Env.play.reference, Env.play.rules.GetEquippedWeaponByType(weaponType));
		}

		private static void AddWeaponUpgrade(PlayerWeaponRef weapon, WeaponUpgradeRef upgradeRef)
		{
			GameMessenger.Get<MessageWeaponUpgradeBought>().Send(weapon, upgradeRef);
		}

		private static void AddBaseUpgrade(BaseUpgradeRef upgradeRef)
		{
		}

		/// <summary>
		/// Adds each equipped weapon id from the inventory to the player, resolved through
		/// reference data.
		/// </summary>
		private static void AddAllEquipedWeapons()
		{
			foreach (var weaponId in Env.play.rules.gameState.Inventory.GetEquippedWeaponIds())
			{
				Env.player.AddWeapon(Env.play.reference, Env.play.reference.Get<WeaponRef>(weaponId));
			}
		}
	}

	/*------------------------------------------------------------- QualitySettings -------------------------------------------------------------*/
	public class QualitySettingsService : Service
	{
		public GraphicsQuality Quality { get; private set; }

		public QualitySettingsService()
		{
		}

		public override void StartUp()
		{
			base.StartUp();
			// The prefab instance is kept across scene loads, so the graphics settings last for
			// the whole run.
			Quality = Utils.LoadAndInstantiate("Utils/Prefabs/QualitySettings").GetComponent<GraphicsQuality>();
			GameObject.DontDestroyOnLoad(Quality);
		}

		public override void ShutDown()
		{
			base.ShutDown();
		}
	}

    /*------------------------------------------------------------- RateMe -------------------------------------------------------------*/
    public class RateMe : Service
    {
        public RateMe()
        {
        }

        /// <summary>
        /// Each check returns early: a tutorial that blocks dialogs, a prior rate or deny, an
        /// unfinished last mission, an earlier showing, or a mission without the trigger flag.
        /// RateMeShowed is set after the dialog is created, so later calls stop at that check.
        /// </summary>
        public void TryToShow()
        {
            if (TutorialProps.EliteModeTutorialInProgress && !Env.eliteModeTutorial.CanShowDialogs)
            {
                return;
            }

            if (TutorialProps.MDUTutorialInProgress && !Env.mduTutorial.CanShowDialogs)
            {
                return;
            }

            if (Env.play.rules.gameState.RatedOrDenied)
            {
                return;
            }

            if (!Env.staticData.LastMissionCompleted)
            {
                return;
            }

            if (Env.staticData.RateMeShowed)
            {
                return;
            }

            MissionRef missionRef = Env.play.reference.Get<MissionRef>(Env.play.rules.gameState.LastPlayedMissionID);

            if (!missionRef.rate_me_trigger)
            {
                return;
            }

            RateMeDialog.Create();
            Env.staticData.RateMeShowed = true;
        }
    }

	/*------------------------------------------------------------- RealTime-------------------------------------------------------------*/
	public class RealTime : Service
	{
		/// <summary>
		/// Seconds between the last two Updates. It is 0 until the first Update.
		/// </summary>
		public float Delta { get; private set; }
		/// <summary>
		/// Returns the clock value stored at the last Update, not a live reading, so every reader
		/// within a frame sees the same time.
		/// </summary>
		public float SinceStartup
		{
			get
			{
				return _lastUpdateTime;
			}
		}

		private float _lastUpdateTime = 0;
		private int _realtimeShaderParameterId;

		public RealTime()
		{
		}

		public override void StartUp()
		{
			base.StartUp();
			// Caches the property id once, so Update does not look up the name every frame.
			_realtimeShaderParameterId = Shader.PropertyToID("_RealTime");
		}

		public override void Update()
		{
			base.Update();
			float time = Time.realtimeSinceStartup;
			this.Delta = time - _lastUpdateTime;
			_lastUpdateTime = time;
			// Publishes the real time to all shaders under the _RealTime global property.
			Shader.SetGlobalFloat(_realtimeShaderParameterId, time);
		}
	}

    //Free Advertise
    public class FreeAdvertise
    {
        public enum Source
        {
            GetMore,
            WatchVideo,
        }

        public string md5;
        public List<FreeAdvertiseRef> refs;
    }

    //Alert Events
    public class AlertEvents
    {
        /// <summary>
        /// Starts with an empty md5 and an empty list, so readers need not check for null before
        /// filling them.
        /// </summary>
        public AlertEvents()
        {
            md5 = string.Empty;
            alerts = new List<MessagingAlertRef>();
        }

        public string md5;
        public List<MessagingAlertRef> alerts;
    }
}
