/*
 * Persistent Env object that hosts the game's global loop and platform callbacks. Create builds
 * the GameObject and initializes the Java tools; the first component to Start becomes Instance,
 * sets up Android utilities and back-key handling, and starts Env, waiting first on Amazon builds
 * for the social wrapper. Update drives those utilities and Env each frame, skipping Env while
 * paused. Reward handlers start coroutines that wait until rules are loaded, the game is loaded
 * and the main menu is showing before granting or announcing anything.
 */
using UnityEngine;
using System.Collections;
using Zenmetor.Localization;
using Zenmetor.Plugins.AMiscUtils.Json;
using System;
using Zenmetor.Plugins.AAds;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.Plugins.ASocial;

namespace Zenmetor.ContractKiller3
{
    public class EnvComponent : MonoBehaviour
    {
        private static EnvComponent _instance;
        private bool _isPaused;

        public static void Create()
        {
            var gameComponent = new GameObject("Env");
            gameComponent.AddComponent<EnvComponent>();
            AJavaTools.Init(null);
        }

        private void Awake()
        {
            // Kept across scene loads; Boot relies on finding it again instead of creating
            // another.
            DontDestroyOnLoad(gameObject);
        }

        private void Start()
        {
            if (_instance == null)
            {
                _instance = this;
                CustomAndroidUtils.Init();
                BackKeyManager.Init();

                StartCoroutine(BlockedStart());
            }
            else
            {
                // A later component does not replace Instance; it only runs Env.Startup again
                // straight away.
                Env.Startup();
            }
        }

        private IEnumerator BlockedStart()
        {
            ADebug.Log("DDD: EnvComponent.BlockedStart");

            if( AJavaTools.Properties.IsBuildAmazon() )
            {
                while( !ASocial_Wrapper.Instance.AndroidGameServices.isASocial_WrapperInitialized )
                {
                    // Polls once per frame until the wrapper reports initialization.
                    yield return null;
                }

            }
            ADebug.Log("DDD: EnvComponent.BlockedStart -> Env.Startup");
            Env.Startup();
        }

        private void Update()
        {
            if (CustomAndroidUtils.Instance != null)
                CustomAndroidUtils.Instance.HandleUpdates();
            BackKeyManager.Instance.CheckBackKey();

            // Platform utilities and the back key still run while paused; only Env.Update is held.
            if (_isPaused) return;
            Env.Update();
        }

        private void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                _isPaused = true;
                Env.OnApplicationPause(true);
            }
            else
            {
                // Resume is deferred one frame, and _isPaused stays true until then, so Env.Update
                // does not run before Env hears of the resume.
                StartCoroutine(FinishPauseCoroutine());
            }
        }

        IEnumerator FinishPauseCoroutine()
        {
            yield return null;

            Env.OnApplicationPause(false);
            _isPaused = false;

            if (!_isPaused)
            {
                CustomAndroidUtils.Instance.OnResume();
            }
        }

        public static EnvComponent Instance
        {
            get { return _instance; }
        }

        void OnDestroy()
        {
            CustomAndroidUtils.Instance.OnDestroy();
        }

        public void QuitGame()
        {
            StartCoroutine(CustomAndroidUtils.Instance.QuitGame());
        }

        public void UserAccountConflictPopup()
        {
            ADebug.Log("DDD: UserAccountConflictPopup()");
            // Passes this object's name and the handler name so the alert's button press is routed
            // to UserAccountConflictButtons below; renaming either breaks the link.
            AJavaTools.UI.ShowAlert(gameObject.name, "UserAccountConflictButtons", "User Already Signed In", "User is already signed in from a different device.", "Ok", string.Empty, string.Empty);
        }

        private void UserAccountConflictButtons(string info)
        {
            ADebug.Log("DDD: UserAccountConflictButtons()");
            // The button info is ignored; resolution only runs if still signed in.
            if (ASocial_Wrapper.Instance.AndroidGameServices.IsSignedIn)
            {
                ASocial_Wrapper.Instance.AndroidGameServices.UserAlreadySignedInResolution();
            }
        }

        private void onTapjoyPointsReceived(string info)
        {
            ADebug.Log("DDD: EnvComponent.onTapjoyPointsReceived()");

            if (AAds_Wrapper.Instance != null && AAds_Wrapper.Instance.IsTapJoyClientSide())
            {
                ADebug.Log("DDD: EnvComponent.onTapjoyPointsReceived -> Local Rewarding");
                // info must be a whole number string, or Int32.Parse throws before CheckCurrency
                // runs.
                int value = Int32.Parse(info);
                Instance.StartCoroutine(EnvComponent.Instance.AwardingTapjoy(value));
            }

            // Runs whether or not points were awarded locally.
            Env.CheckCurrency();
        }


        public IEnumerator AwardingTapjoy(int amount)
        {
            // Same gate as LandingScreenActions and AwardingSubscription: rules loaded, game
            // loaded and main menu showing.
            while(Env.play.rules == null || !CustomAndroidUtils.isGameLoaded || !CustomAndroidUtils.inMainMenu )
            {
                yield return null;
            }

            ADebug.Log("DDD: EnvComponent.AwardingTapjoy -> " + amount);

            ADebug.Log("DDD: EnvComponent.AwardingTapjoy -> Setting up Popup");
            string title = Strings.GetString("video_ads_reward_title");
            string body = Strings.GetStringFormat("video_ads_reward_text", amount);
            StandardDialog.CreateOK(title, body);

            ADebug.Log("DDD:  EnvComponent.AwardingTapjoy -> ClearPoints()");
            // Points are cleared only after the dialog is shown; amount is used only in its text.
            AAds.Tapjoy.ClearPoints();
        }

        public IEnumerator LandingScreenActions()
        {
            while(Env.play.rules == null || !CustomAndroidUtils.isGameLoaded || !CustomAndroidUtils.inMainMenu )
            {
                yield return null;
            }

            AIAP_Wrapper.Instance.QueryOwnedItems();
            AAds_Wrapper.Instance.PreloadVideoAd("ad_colony_offer_free_items_zone_id");
            AAds_Wrapper.Instance.PreloadVideoAd("videoads");
        }




        /// <summary>
        /// Started by onGWalletBalanceChanged with the balance read at callback time, which is
        /// consumed here only after the gate passes.
        /// </summary>
        IEnumerator AwardingSubscription(int amount)
        {
            while(Env.play.rules == null || !CustomAndroidUtils.isGameLoaded || !CustomAndroidUtils.inMainMenu )
            {
                yield return null;
            }
            
            ADebug.Log("DDD: EnvComponent.AwardingSub -> " + amount);
            GWalletHelper.ConsumeBalance();

            Dictionary<string, string> data = new Dictionary<string,string>();
            data.Add("amount", amount.ToString());

            Env.gameAnalytics.LogEvent(
                "GWALLET", "SubscriptionCurrencyAdded", string.Empty, "SubscriptionCurrencyAdded", null, null,
                data
            );

            // Adds the amount before the dialog; from onGWalletBalanceChanged the amount is always
            // above zero, so the dialog always shows there.
            Env.play.AddSubscribersHC(amount);

            if (amount>0)
            {
                string title = Strings.GetString("video_ads_reward_title");
                string body = Strings.GetStringFormat("video_ads_reward_text", amount);
                StandardDialog.CreateOK(title, body);
            }

            yield break;

        }


        void onGWalletBillingRecommendationsChanged()
        {
            Debug.Log("DDD: onGWalletBillingRecommendationsChanged()");
            AIAP_Wrapper.Instance.QueryStoreItems();
        }
        
        private void onGWalletSubscriptionRecommendationsChanged()
        {
            Debug.Log("onGWalletSubscriptionRecommendationsChanged()");
        }
        
        private void onGWalletIAPRecommendationsChanged()
        {
            Debug.Log("onGWalletIAPRecommendationsChanged()");
        }

        private void onGWalletBalanceChanged()
        {
            Debug.Log("DDD: onGWalletBalanceChanged()");
            int value = GWalletHelper.GetBalance();
            if (value > 0)
            {
                Debug.Log("DDD: EnvComponent.AwardingSub");
                StartCoroutine(AwardingSubscription(value));
            }
        }
        
        private void onGWalletLaunchItem(string item)
        {
            Debug.Log("onGWalletLaunchItem(" + item + ")");
        }
        
        private void onGWalletDisplayDismissed(bool prestitial)
        {
            Debug.Log("onGWalletDisplayDismissed( " + prestitial + " )");
        }




        #region CLOUD BUILD

        public string EventValue { get; set; }

        private void OnEventFinished(string value)
        {
            Debug.Log("OnEventFinished: " + value);

            JsonResult result = AJson.ParseString(value);
            // Takes the second element of the md5.APK array in the JSON, then sends it as the
            // APK_checksum user data.
            EventValue = result["md5"]["APK"][1].AsString();

            Debug.Log("OnEventFinished end " + EventValue);
            ACS_Wrapper.Instance.SetUserData("APK_checksum", EventValue);
        }

        private void OnApplicationQuit()
        {
            // Quitting goes through the pause path, so Env gets a pause notice before exit.
            OnApplicationPause(true);
        }

        #endregion
    }
}
