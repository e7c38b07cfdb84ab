/*
 * Turns game events into named placement requests and hands them to an ad wrapper, and passes
 * purchase, push-notification and tracking calls through to PlayHavenInterface. Each event method
 * passes a fixed or composed placement name to ContentRequest, which drops the request while the
 * tutorial skip flag is set, while the UI is still preloading, or while there is no
 * ScreensManager. StartUp must run first: it reads the app token and secret code from reference
 * data, attaches dismiss, error and purchase-initiated handlers, initialises the interface, and
 * watches for the app resuming so it can report a closed offer wall. A static one-shot action lets
 * other code defer work to the next NextPlayhavenOnGUI call.
 */
using Zenmetor.ContractKiller3;
using Zenmetor.Localization;
using Zenmetor.Platform;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Model = Zenmetor.ContractKiller3.Model;

namespace Services
{
    public class Playhaven : Service
    {
        /// <summary>
        /// Keys looked up in Env.play.reference during StartUp to read the app token and secret
        /// code.
        /// </summary>
        const string APP_TOKEN_PARAM = "playhaven_app_token";
        const string SECRET_CODE_PARAM = "playhaven_secret_code";
        /// <summary>
        /// One-shot action run by NextPlayhavenOnGUI; because it is static, every instance shares
        /// the same pending action, and setting a new one replaces any that has not yet run.
        /// </summary>
        static Action _playhavenAction;

        public string AppToken { get; private set; }
        public string SecretCode { get; private set; }
   
        bool _skipNextGameLaunch = false; //if we did a forced content request already for home screen, we must not show a bunch of placements one after another. so just skip one

        /// <summary>
        /// Filled in StartUp from the comma-separated do_mob_ads_placements reference value.
        /// </summary>
        private List<string> _doMobAdsPlacements = new List<string> { };

        /// <summary>
        /// Arms the flag so that the next GameLaunch call is swallowed once instead of requesting
        /// game_launch.
        /// </summary>
        public void SkipNextGameLaunch()
        {
            _skipNextGameLaunch = true;
        }
        
        /// <summary>
        /// Either consumes the skip flag and returns, or requests game_launch; two calls after one
        /// SkipNextGameLaunch give exactly one request.
        /// </summary>
        public void GameLaunch()
        {
            if (_skipNextGameLaunch)
            {
                _skipNextGameLaunch = false;
            } else
            {
                ContentRequest("game_launch");
            }
        }
        
        public void BankLaunch()
        {
            ContentRequest("bank_launch");
        }
        
        public void StoreLaunch()
        {
            ContentRequest("store_launch");
        }
        
        public void IAPCanceled()
        {
            ContentRequest("iap_cancelled_in_store");
        }

        public void MoreGames()
        {
            ContentRequest("more_games");
        }

        public void OfferwallClosed()
        {
            ContentRequest("offerwall_closed");
        }

        public void BankClose()
        {
            ContentRequest("bank_close");
        }
        
        public void StoreClose()
        {
            ContentRequest("store_close");
        }
        
        public void TutorialEnd()
        {
            ContentRequest("tutorial_end");
        }
        
        public void TutorialTeslaGunPurchase()
        {
            ContentRequest("tutorial_tesla_gun_purchase");
        }

        /// <summary>
        /// Builds the placement name from its parts, e.g. placement "m1" and number 3 give
        /// m1_Success_3.
        /// </summary>
        public void MissionSuccess(string placement, int number)
        {
            ContentRequest(placement + "_Success_" + number);
        }
        
        /// <summary>
        /// Follows the same pattern as MissionSuccess, e.g. "m1" and 3 give m1_Failure_3.
        /// </summary>
        public void MissionFailure(string placement, int number)
        {
            ContentRequest(placement + "_Failure_" + number);
        }

        public void InsufficientFundsHC()
        {
            ContentRequest("insufficient_funds_hc");
        }

        public void CraftOpen()
        {
            ContentRequest("craft_open");
        }

        public void CraftClose()
        {
            ContentRequest("craft_close");
        }

        public void ClanOpen()
        {
            ContentRequest("clan_open");
        }

        public void ClanClose()
        {
            ContentRequest("clan_close");
        }

        public void PVPOpen()
        {
            ContentRequest("pvp_open");
        }

        public void PVPClose()
        {
            ContentRequest("pvp_close");
        }

        public void CampaignOpen()
        {
            ContentRequest("campaign_open");
        }

        public void CampaignClose()
        {
            ContentRequest("campaign_close");
        }

        public void ChatOpen()
        {
            ContentRequest("chat_open");
        }

        public void ChatClose()
        {
            ContentRequest("chat_close");
        }

        public void ClanWarTabEntered()
        {
            ContentRequest("clan_war_tab_entered");
        }

        public void CancelRequest()
        {
            Zenmetor.PlayHavenInterface.CancelCurrentContentRequest();
        }

        /// <summary>
        /// Replaces the pending one-shot action; passing null clears it.
        /// </summary>
        public void SetNextPlayhavenOnGUI(Action newAction)
        {
            _playhavenAction = newAction;
        }

        /// <summary>
        /// Runs the pending action at most once: it is cleared after it runs, so a second call with
        /// nothing new set does nothing.
        /// </summary>
        public void NextPlayhavenOnGUI()
        {
            if (_playhavenAction != null)
            {
                _playhavenAction();
                _playhavenAction = null;
            }
        }

        public void SendIapTrackingRequest(string productId, Zenmetor.PlayHavenInterface.PurchaseResult result)
        {
            Zenmetor.PlayHavenInterface.SendIapTrackingRequest(productId, result);
        }

        public void SendVgpResolutionRequest(PlayHaven.PurchaseResolution resulution)
        {
            Zenmetor.PlayHavenInterface.SendVgpResolutionRequest(resulution);
        }

        /// <summary>
        /// Registers for push only when the notification settings enable it; otherwise nothing is
        /// registered.
        /// </summary>
        public void InitPushNotifications()
        {
            if (Env.notifications.pushNotificationsEnabled)
            {
                Zenmetor.PlayHavenInterface.RegisterForPushNotifications();
            }
        }

        public string GetBadgeNumber()
        {
            return Zenmetor.PlayHavenInterface.GetBadgeNumber();
        }

        /// <summary>
        /// Fires close events for the screen being left before open events for the new one, and
        /// passing the same screen twice fires nothing. A screen of a type not listed here fires no
        /// event on that side.
        /// </summary>
        public void ChangeScreens(BaseScreen prev, BaseScreen current)
        {
            if(prev != current)
            {
                if(prev is CraftCategoriesScreen) { CraftClose(); }
                if(prev is PVPLandingScreen) { PVPClose(); }
                if(prev is PVECampaignScreen) { CampaignClose(); }
                if(prev is ClansScreen) { ClanClose(); }

                if(current is CraftCategoriesScreen) { CraftOpen(); }
                if(current is PVPLandingScreen) { PVPOpen(); }
                if(current is PVECampaignScreen) { CampaignOpen(); }
                if(current is ClansScreen) { ClanOpen(); }
            }
        }
        #region IServiceStarter overrides

        public override void StartUp()
        {
            base.StartUp();

            // Both values come from reference data and are passed to Init below, so these reads
            // must come before it.
            AppToken = Model.RefUtils.GetString(Env.play.reference, APP_TOKEN_PARAM);
            SecretCode = Model.RefUtils.GetString(Env.play.reference, SECRET_CODE_PARAM);
            LangUtils.AddArray<string>(_doMobAdsPlacements, Env.play.reference.Get<Model.CommonRef>("do_mob_ads_placements").value.Split(','));

            // add handlers to let us know when user dismisses UI
            Zenmetor.PlayHavenInterface.OnDismiss += PlayHavenContentDidDismiss;
            Zenmetor.PlayHavenInterface.OnError += PlayHavenRequestFailedWithError;
            // Playhaven has built in in app purchasing. We prevent this by configuring our in app purchases not to allow purchasing through market
            // and then listening here for early intent from the user through PlayHaven to make a purchase. At this point we can initate our own
            // purchase/unlock flow to make sure the players purchases are managed locally as well.
            Zenmetor.PlayHavenInterface.OnPurchaseInitiated += PurchaseInitiatedHandler;

            // init playhaven interface
            Zenmetor.PlayHavenInterface.Init(AppToken, SecretCode);

            // On resume (suspending is false) with the offer-wall flag set, reports
            // offerwall_closed and clears the flag so the event fires once per closing; suspends
            // themselves are ignored.
            Zenmetor.Platform.Events.onApplicationSuspend += (suspending) =>
            {
                if (!suspending && Env.isOfferWallClosed)
                {
                    OfferwallClosed();
                    Env.isOfferWallClosed = false;
                }
            };
        }

        private void PlayHavenContentDidDismiss(string placement)
        {
        }

        public void PlayHavenRequestFailedWithError(string placement, string errorDescription)
        {
        }

        #endregion

        /// <summary>
        /// Every placement request goes through here. Requests are dropped, not queued, while
        /// TutorialProps.SkipPlayhaven is set or while ScreensManager is preloading or not yet
        /// created; otherwise the placement name goes to AAds_Wrapper.
        /// </summary>
        private void ContentRequest(string placement)
        {
            bool skipRequest = TutorialProps.SkipPlayhaven;
            bool isLoading = ScreensManager.IsPreloadingUI || ScreensManager.Instance == null;

            if(!skipRequest && !isLoading)
            {
                Debug.LogWarning("Adding request to the queue with placement: " + placement);
                AAds_Wrapper.Instance.ShowPlacementAd(placement);
            }
        }

        /// <summary>
        /// Runs when a purchase is started from shown content. It stops quietly unless the product
        /// id is among the validated products and has an IAP reference. A weapon the inventory
        /// already holds gets an OK dialog instead of a purchase, and anything else goes to
        /// Env.play.PurchaseIAP so the game runs its own purchase flow.
        /// </summary>
        private void PurchaseInitiatedHandler(string productId)
        {
            IEnumerable<Zenmetor.IAP.IIAPProduct> products = Env.iaps.IAP.GetValidatedProducts();

            //check if the IAP product is part of the Sponsored Engine
            Zenmetor.IAP.IIAPProduct product = products.FirstOrDefault(p => p.productIdentifier == productId);
            if (product == null)
            {
                //not a product in the sponsored engine
                return;
            }

            //so, there's an actual purchase start here. 
            //first, we need to get the guns version, and check if they already have it. If they do we don't want to allow them to buy it again.
            var iapRef = IAPs.FindIAPByProductId(productId);
            if (iapRef == null) return; //we don't have an iap ref for this product, so leave.

            var weaponRef = Env.play.reference.Get<Model.StoreItemRef>(iapRef.Get_store_item_id());
            var item = weaponRef.item;
            // Only weapon items are checked for ownership; other store items always reach the
            // purchase call.
            if (item is Model.WeaponRef && Env.play.rules.gameState.Inventory.HasWeapon((string)item.id))
            {
                var title = Strings.GetString("LID_YOU_HAVE_THIS_WEAPON_ALREADY_TITLE");
                var subTitle = Strings.GetString("LID_YOU_HAVE_THIS_WEAPON_ALREADY_MESSAGE");
                StandardDialog.CreateOK(title, subTitle, null);
                return;
            }

            Env.play.PurchaseIAP(iapRef, true, null, null);
        }
    }
}
