/*
 * Loading-screen base class that keeps at most one live screen in a static field. The static Show
 * methods instantiate a prefab whose path comes from the SKU runtime settings, store an optional
 * start-loading callback and keep the screen across scene loads until HideImmediately destroys it.
 * Each frame, Update runs that callback once IsReadyToLoad allows it. Update also rotates weighted
 * hints, filtered to the current mission, about every 6 seconds once the game has started.
 * Progress messages reach OnProgress through the subscription made in Start. LoadComplete passes
 * the completion callback to the live screen's OnLoadComplete, where subclasses decide when to
 * invoke it. SimpleLoadingScreen maps progress steps onto a slider and shows only the indicators
 * that match the type of progress data.
 */
using System;
using System.Linq;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using static AJavaTools;
using System.Collections.Generic;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    public abstract class LoadingScreen : MonoBehaviour, LoadingProgressMessage.ISubscriber
    {
        /// <summary>
        /// Each instance's Awake overwrites this with the index of the layer named Loading;
        /// NameToLayer gives -1 if no layer has that name.
        /// </summary>
        public static int LoadingLayer = 21;
        /// <summary>
        /// A null hint makes Update try to pick a hint on the next frame.
        /// </summary>
        private LoadingHintRef _loadingHint;
        private float _timeSinceLastHint = 0;

        /// <summary>
        /// Run at most once, from Update, after IsReadyToLoad returns true.
        /// </summary>
        private System.Action _onStartLoading;
        private static LoadingScreen _instance;
        public static bool Present { get { return _instance != null; } }

        /// <summary>
        /// Set by ShowBootLoading and cleared only by HideImmediately; LoadingScreenStrategyGame
        /// reads it to remove the boot screen before showing another.
        /// </summary>
        public static bool bootLoading { get; private set; }

        public abstract void OnLoadComplete(Action onScreenSkipped);

        public static void ShowDefaultLoading()
        {
            Show(Env.props.SKU.Runtime.LoadingScreens.DefaultScreenPrefabPath, null);
        }

        /// <summary>
        /// bootLoading is set even when Show returns early because a screen already exists. The
        /// start callback sends step 0 with startMessage; it runs from Update, after Start has
        /// subscribed this screen to progress messages.
        /// </summary>
        public static void ShowBootLoading(string startMessage = null)
        {
            if (!Properties.IsBuildAmazon() 
                && CustomAndroidUtils.Instance != null 
                && !CustomAndroidUtils.isGameLoaded)
            {
                Debug.Log("RJM: (CustomAndroidUtils.Instance != null)");
                CustomAndroidUtils.Instance.PostIntroInit();
            }

                bootLoading = true;

            Show(Env.props.SKU.Runtime.LoadingScreens.BootScreenPrefabPath, () =>
            {
                GameMessenger.Get<LoadingProgressMessage>().Send(
                    new ProgressData_Message(0, startMessage));
            });
        }

        public static void ShowGameplayLoading(System.Action onStartLoading)
        {
            Show(Env.props.SKU.Runtime.LoadingScreens.GameplayScreenPrefabPath, onStartLoading);
        }

        public static void ShowTutorial(System.Action onStartLoading)
        {
            Show(Env.props.SKU.Runtime.LoadingScreens.TutorialScreenPrefabPath, onStartLoading);
        }

        public static void Hide()
        {
            HideImmediately();
        }

        public static void HideImmediately()
        {
            bootLoading = false;

            // bootLoading is cleared before this check, so the flag is reset even when no screen
            // exists.
            if (_instance == null)
            {
                return;
            }

            Destroy(_instance.gameObject);
            _instance = null;
        }

        /// <summary>
        /// When a screen exists, the callback goes to the subclass and the analytics event fires on
        /// every such call. With no screen, only a LevelLoadedMessage is sent, and only when the
        /// callback is non-null; the callback itself is not invoked here.
        /// </summary>
        public static void LoadComplete(System.Action OnScreenSkipped)
        {
            if (_instance != null)
            {
                _instance.OnLoadComplete(OnScreenSkipped);
                Env.gameAnalytics.FIRST_GAMEPLAY();
            }
            else if (OnScreenSkipped != null)
            {
                GameMessenger.Get<LevelLoadedMessage>().Send();
            }
        }

        void Awake()
        {
            LoadingLayer = LayerMask.NameToLayer("Loading");
        }

        protected virtual void Start()
        {
            GameMessenger.Get<LoadingProgressMessage>().Subscribe(this);
        }

        protected virtual void OnDestroy()
        {
            GameMessenger.Get<LoadingProgressMessage>().Unsubscribe(this);
        }

        protected virtual void Update()
        {
            // The callback is cleared after it runs so it fires once; subclasses such as
            // GameplayLoadingScreen delay it by overriding IsReadyToLoad.
            if (IsReadyToLoad() && this._onStartLoading != null)
            {
                this._onStartLoading();
                this._onStartLoading = null;
            }

            this._timeSinceLastHint += RealTime.deltaTime;
            // If no hint matches, neither the hint nor the timer is reset, so the search repeats
            // every frame until a match appears.
            if (_loadingHint == null || _timeSinceLastHint > 6)
            {
                if(Env.flags.Has( EnvFlags.GameStarted )) {
                    // Keys are the matching hint references and values are their weights, used for
                    // the weighted random pick below.
                    Dictionary<LoadingHintRef, float> hints = Env.play.reference.GetAll<LoadingHintRef>()
					.Where(h=>IsHintForCurrentMission(h))
					.ToDictionary(h=>h, h=>h.weight);
                    if (hints.Count > 0)
                    {
                        _loadingHint = hints.GetRandomByWeights();
                        _timeSinceLastHint = 0;
                        OnNewLoadingHint (_loadingHint);
                    }
                }
            }
        }

        public void OnLoadingProgress(ProgressData data)
        {
            OnProgress(data);
        }

        /// <summary>
        /// A hint must pass three independent filters: mission type, the distance type judged from
        /// the Weapon1 of the first room wave set, and the objective. A filter value with no case
        /// here imposes nothing, while any named constraint fails when there is no current mission.
        /// For example, a PVP hint with the Sniper distance type matches only a PVP duel whose
        /// first wave set has Sniper as Weapon1.
        /// </summary>
        private bool IsHintForCurrentMission(LoadingHintRef hint)
        {
            switch (hint.mission_type)
            {
                case LoadingHintMissionType.PVE:
                    if (PrototypeGame.Mission == null
                        || !PrototypeGame.Mission.IsPVEMission) return false;
                    break;
                case LoadingHintMissionType.PVP:
                    if (PrototypeGame.Mission == null
                        || !PrototypeGame.Mission.IsPVPDuel) return false;
                    break;
                case LoadingHintMissionType.SPVP:
                    if (PrototypeGame.Mission == null
						|| !PrototypeGame.Mission.IsSyncPVP) return false;	
					break;
                case LoadingHintMissionType.Elite:
                    if (PrototypeGame.Mission == null
                        || !PrototypeGame.Mission.IsElite) return false;	
					break;
                case LoadingHintMissionType.Invasion:
                    if (PrototypeGame.Mission == null
                        || !PrototypeGame.Mission.IsInvasionMission) return false;
                    break;
            }

            switch (hint.mission_distance_type)
            {
                case LoadingHintMissionDistanceType.Assault:
                    if (PrototypeGame.Mission == null
                        || PrototypeGame.Mission.Ref == null
                        || PrototypeGame.Mission.Ref.room_wave_sets.First().Weapon1 != WeaponType.Assault) return false;
                    break;
                case LoadingHintMissionDistanceType.Sniper:
                    if (PrototypeGame.Mission == null
                        || PrototypeGame.Mission.Ref == null
                        || PrototypeGame.Mission.Ref.room_wave_sets.First().Weapon1 != WeaponType.Sniper) return false;
                    break;
                default:
                    break;
            }

            // A null parsed objective means the hint fits any objective.
            if (hint.mission_objective_parsed != null)
            {
                if (PrototypeGame.Mission == null
                    || PrototypeGame.Mission.Ref == null
                    || PrototypeGame.Mission.Ref.objective != hint.mission_objective_parsed.Value) return false;
            }

            return true;
        }

        /// <summary>
        /// A call made while a screen exists is ignored, including its onStartLoading, so that
        /// callback never runs; callers needing it must hide the current screen first.
        /// </summary>
        public static void Show(string screenPrefab, System.Action onStartLoading)
        {
            if (_instance != null)
            {
                return;
            }

            // GetComponent returns the concrete subclass attached to the prefab, so the virtual
            // hooks reach that subclass.
            _instance = Utils.LoadAndInstantiate(screenPrefab).GetComponent<LoadingScreen>();
            _instance._onStartLoading = onStartLoading;

            // Without this, loading a scene would destroy the screen while _instance still pointed
            // at it.
            GameObject.DontDestroyOnLoad(_instance.gameObject);
        }

        /// <summary>
        /// Default does nothing; subclasses show the text for the chosen hint.
        /// </summary>
        public virtual void OnNewLoadingHint(LoadingHintRef loadingHint)
        {
        }

        public virtual bool IsReadyToLoad()
        {
            return true;
        }

        protected virtual void OnProgress(ProgressData data)
        {
        }
    }

    public class SimpleLoadingScreen : LoadingScreen
    {
        public LabelLocalization Hint;

        public LoadingProgressIndicator[] LoadingIndicators;

        public UISlider ProgressBar;

        /// <summary>
        /// The number of loading steps that fill the bar; step values are divided by it.
        /// </summary>
        private const int LOADING_STEPS_COUNT = 7;

        private float _progress = 0.0f;

        /// <summary>
        /// base.Start subscribes to progress messages before the bar and indicators are reset.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            HideProgress();
        }

        /// <summary>
        /// Completion is passed on at once, so this screen never waits for input.
        /// </summary>
        public override void OnLoadComplete(Action onScreenSkipped)
        {
            onScreenSkipped();
        }

        public override void OnNewLoadingHint(LoadingHintRef loadingHint)
        {
            if (this.Hint != null)
            {
                Hint.nonLocalizedText = Strings.GetString(loadingHint.lid_hint);
            }
        }

        protected override void OnProgress(ProgressData data)
        {
            UpdateProgress(data);
        }

        void HideProgress()
        {
            if (ProgressBar != null)
            {
                ProgressBar.value = 0f;
            }

            foreach (var indicator in LoadingIndicators)
            {
                indicator.SetVisible(false);
            }
        }

        void UpdateProgress(ProgressData data)
        {
            if (ProgressBar != null)
            {
                // Step 3 with StepProgress 0.5 gives 3.5 / 7 = 0.5, so the bar is half full.
                float incrementPercent = ((float)data.Step+data.StepProgress) / (float)LOADING_STEPS_COUNT;
                // Taking the maximum means a message reporting an earlier step never moves the bar
                // back; _progress is never reset on this instance.
                _progress = Mathf.Max(_progress, incrementPercent);
                ProgressBar.value = _progress;                
            }

            foreach (var indicator in LoadingIndicators)
            {
                // The type must match exactly, so an indicator set for ProgressData_Message stays
                // hidden for base ProgressData and ProgressData_Pack.
                if (indicator.DataType == data.GetType())
                {
                    indicator.SetVisible(true);
                    indicator.SetProgress(data);
                }
                else
                {
                    indicator.SetVisible(false);
                }
            }
        }
    }
}
