/*
 * Handles the settings screen's buttons: about, credits and secret dialogs, customer care,
 * external links, what's-new, blocked players, restoring durable purchases and clearing cached
 * asset bundles. The link handlers set a flag so that when the app resumes after OpenURL, a
 * navigation analytics event is logged. OnActivate and OnDeactivate subscribe to and unsubscribe
 * from HelpShift count changes. Update also polls that count and keeps the Google Play Games
 * buttons in line with the sign-in state.
 */
using System.Text;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using Zenmetor.Plugins.ASocial;

namespace Zenmetor.ContractKiller3
{
    public class SettingsScreen : BaseScreen
    {
        public SettingsSelectors SettingsSelectors;
        public GameObject WhatsNewButton;
        public GameObject WhatsNewBadge;
        public GameObject HelpShiftBadge;
        public LabelLocalization HelpShiftBadgeLabel;
        public GameObject ClearCacheButton;

        /// <summary>
        /// Set by the three URL handlers and consumed by OnAppPause on the next resume, so only
        /// resumes that follow such a tap are logged.
        /// </summary>
        private bool _tapButtonWithSuspend = false;
        private int _helpshiftUnreadedMessages;

        public override string TopPanelTitle
        {
            get { return "LID_SETTINGS_SCREEN_TITLE"; }
        }
        public override BottomBoard.Category BottomBoardCategory
        {
            get { return BottomBoard.Category.None; }
        }

        public void OnGCTapped()
        {
        }

        public void OnAboutTapped()
        {
            // The localized about text first gets an Android build tag, then its format
            // placeholder is filled with the app version name.
            string message = string.Format(CustomAndroidUtils.Instance.AddAndroidBuildTag(Strings.GetString("LID_ABOUT_MESSAGE")), AJavaTools.GameInfo.GetVersionName());
            ScrollableDialog.Create(Strings.GetString("LID_ABOUT_TITLE"), message);

        }

        public void OnCustomerCareTapped()
        {
            // The wrapper's count is zeroed before the badge refresh, so the badge hides.
            ACS_Wrapper.Instance.LaunchCustomerCare();
            ACS_Wrapper.Instance.NotificationCount = 0;
            SetHelpShiftNotification(0);
        }

        public void OnCreditsTapped()
        {
            string message = CustomAndroidUtils.Instance.AddAndroidCredits(Strings.GetString("LID_CREDITS_MESSAGE"));
            ScrollableDialog.Create(Strings.GetString("LID_CREDITS_TITLE"), message);
        }

        public void OnForumsTapped()
        {
            // The flag is set before OpenURL, so the resume that follows leaving for the link can
            // be detected.
            _tapButtonWithSuspend = true;
            Env.gameAnalytics.NAV__NAVIGATION("Forums");
            Application.OpenURL(RefUtils.GetString(Env.play.reference, "url_forums"));
        }

        public void OnPrivacyTapped()
        {
            _tapButtonWithSuspend = true;
            Env.gameAnalytics.NAV__NAVIGATION("PrivacyTerms");
            Application.OpenURL(RefUtils.GetString(Env.play.reference, "url_privacy"));
        }

        public void OnLicensesTapped()
        {
            _tapButtonWithSuspend = true;
            Env.gameAnalytics.NAV__NAVIGATION("Licenses");
            Application.OpenURL(RefUtils.GetString(Env.play.reference, "url_licenses"));
        }

        public void OnSecretTapped()
        {
            ScrollableDialog.Create(Strings.GetString("LID_SECRET_TITLE"), Strings.GetString(Env.ids.SecretInfoText));
        }

        public void OnWhatsNewTapped()
        {
            WhatsNewDialog.Create();
            // Marking what's-new as read and hiding its badge happen together with opening the
            // dialog.
            Env.play.SetWhatsNewWasReaded();
            SetWhatsNewBadge(0);
        }

        public void OnBlockedPlayersTapped()
        {
            BlackListDialog.Create();
        }

        public void OnDurableIapTapped()
        {

            // RestoreDurable takes a success callback and a failure callback that receives an
            // integer code. Code 4 shows the denied message; any other code shows the failed
            // message.
            Env.iaps.RestoreDurable(() =>
                {
                   StandardDialog.CreateOK(Strings.GetString("LID_WARNING"), Strings.GetString("LID_RESTORE_IAP_MESSAGE"), null);
                },
                (errCode) =>
                {
                    if (errCode == 4)
                    {
                        StandardDialog.CreateOK(Strings.GetString("LID_WARNING"), Strings.GetString("LID_RESTORE_IAPS_DENIED"), null);
                    }
                    else
                    {
                        StandardDialog.CreateOK(Strings.GetString("LID_WARNING"), Strings.GetString("LID_RESTORE_IAPS_FAILED"), null);
                    }
                });
        }
        /// <summary>
        /// Asks for confirmation first. Only the confirm button's one-time handler logs the event,
        /// overwrites the stored asset-bundle version with a marker, saves PlayerPrefs so the value
        /// is written before Env.Restart, and restarts.
        /// </summary>
        public void OnClearCacheTapped()
        {
            HelpDialog dialog = HelpDialog.CreateScrollableText("LID_CLEAR_CACHE", "LID_CLEAR_CACHE_MESSAGE");
            dialog.SetActiveCloseButton(true);
            dialog.SetButtonLabel("LID_CONFIRM");
            dialog.SetOneTimeButtonHandler(() =>
            {
                Env.gameAnalytics.memTrack.APP__CLEAR_CACHE();
                PlayerPrefs.SetString("actual_asset_bundles_version", "clear_me");
                PlayerPrefs.Save();
                Env.Restart();
            });
        }

        private void Awake()
        {
            // Binds the selectors to the saved settings data. Both buttons are looked up by name;
            // GameObject.Find returns null for a missing or inactive object.
            SettingsSelectors.Init(Env.play.rules.gameState.gameSettingsData);
            GameObject DurableIapGO = GameObject.Find("ButtonDurableIaps");
            GameObject GCGO = GameObject.Find("GCButton");

            CustomAndroidUtils.Instance.ButtonRemoval(DurableIapGO);
            CustomAndroidUtils.Instance.ButtonRemoval(GCGO);
        }

        private void Start()
        {
            // Subscribed in Start and removed in OnDestroy, so pause events reach the screen for
            // its whole lifetime, even while it is deactivated.
            Env.applicationPause += OnAppPause;
        }

        private void OnDestroy()
        {
            Env.applicationPause -= OnAppPause;
        }

        private void Update()
        {
            if (_helpshiftUnreadedMessages != Env.helpShift.NotificationsCount)
            {
                SetHelpShiftNotification(Env.helpShift.NotificationsCount);
            }

            // Runs only when all three game-services buttons exist and the build is a Google one.
            // Every frame it rebinds the game center button's click to sign-in while signed out or
            // to a popup while signed in, and toggles the sign-in and controller buttons to match.
            if (ASocial_Wrapper.Instance.AndroidGameServices.gameCenterbutton != null
                && ASocial_Wrapper.Instance.AndroidGameServices._googlePlusSignInButton != null
                && ASocial_Wrapper.Instance.AndroidGameServices._googlePlusControllerButton != null
                && AJavaTools.Properties.IsBuildGoogle())
            {
                //GameCenter hide google turn on
                UIButton go = ASocial_Wrapper.Instance.AndroidGameServices.gameCenterbutton.GetComponent(typeof(UIButton)) as UIButton;

                if (!PlayGameServices.IsSignedIn)
                {
                    go.onClick.Clear();
                    go.onClick.Add(new EventDelegate(PlayGameServices.SignIn));

                    ASocial_Wrapper.Instance.AndroidGameServices._googlePlusSignInButton.SetActive(true);
                    ASocial_Wrapper.Instance.AndroidGameServices._googlePlusControllerButton.SetActive(false);
                }
                else
                {
                    go.onClick.Clear();
                    go.onClick.Add(new EventDelegate(CustomAndroidUtils.Instance.drawPopUp));

                    ASocial_Wrapper.Instance.AndroidGameServices._googlePlusSignInButton.SetActive(false);
                    ASocial_Wrapper.Instance.AndroidGameServices._googlePlusControllerButton.SetActive(true);
                }
            }
        }

        private void OnAppPause(bool pause)
        {
            // Only a resume (pause is false) after a link tap logs the event; the navigation
            // origin comes from Analytics.Calculator.
            if (!pause && _tapButtonWithSuspend)
            {
                _tapButtonWithSuspend = false;
                Env.gameAnalytics.NAV__NAVIGATION(Analytics.Calculator.GetOriginNavigation());
            }
        }

        /// <summary>
        /// Both the badge and its label read ACS_Wrapper.Instance.NotificationCount, and the badge
        /// shows only when that count is above 0.
        /// </summary>
        public void SetHelpShiftNotification(int count)
        {
            HelpShiftBadge.SetActive(ACS_Wrapper.Instance.NotificationCount > 0);
            HelpShiftBadgeLabel.nonLocalizedText = string.Format("{0}", ACS_Wrapper.Instance.NotificationCount);
        }

        /// <summary>
        /// Each activation refreshes the badge and subscribes to count changes; OnDeactivate
        /// removes the subscription so it does not pile up. It also shows the what's-new and
        /// clear-cache buttons according to the play state.
        /// </summary>
        protected override void OnActivate()
        {
            base.OnActivate();
            SetHelpShiftNotification(Env.helpShift.NotificationsCount);
            Env.helpShift.onNotificationsChangeCount += SetHelpShiftNotification;
            WhatsNewButton.SetActive(Env.play.IsWhatsNewAvailable());
            SetWhatsNewBadge(Env.play.IsWhatsNewHasBadge() ? 1 : 0);
            ClearCacheButton.SetActive(Env.play.playConsts.havePossibilityForClearCache);
        }

        protected override void OnDeactivate()
        {
            base.OnDeactivate();
            Env.helpShift.onNotificationsChangeCount -= SetHelpShiftNotification;
        }

        /// <summary>
        /// Only whether the count is above zero matters; no number is displayed.
        /// </summary>
        private void SetWhatsNewBadge(int count)
        {
            WhatsNewBadge.SetActive(count > 0);
        }
    }
}
