/*
 * Mutes game audio while a video ad plays, restores it afterwards, runs completion and reward
 * callbacks, and credits partner currency and rewards that arrive by mail. The ad-network start,
 * finish and reward handlers share one set of state: the saved volumes with their disabled flag,
 * and the watch flags with their one-shot callbacks, which the finish and reward handlers clear
 * after each video. StartUp reads the throttle flag, hooks reference reassignment and mail, then
 * checks currency; ShutDown unhooks both before the base shutdown.
 */
using zenmetor.Telbeto;
using Zenmetor.ContractKiller3;
using Zenmetor.SoundManager;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;

using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Services {
    public class VideoAds : Service, Message.ISubscriber, MessageMailReceived.ISubscriber
    {
        #region Additional Data

        //here we store references for adcolony callbacks
        //using these fields we easel can call autions for particular events
        public Action VideoFinishedAction;
        /// <summary>
        /// Runs at most once per video: the finish handler clears it after every finish, shown or
        /// not, so callers must set it again before each video.
        /// </summary>
        public Action OnCVAVideoFinishedAction;
        /// <summary>
        /// Cleared by the reward handler after every reward event, so it must be set before each
        /// conversion video.
        /// </summary>
        public Action OnAdColonyRewardAction;

        //Previously stored volumes, before disabling sounds to make ads silent
        private float _volumeMusic;
        private float _volumeSounds;

        //We should watch a particular video or not
        private bool _watchCVAVideo = false;
        private bool _watchConversionVideo = false;

        //flags on that we already diabled sounds while playing an ad
        private bool _soundsDisabled = false;

        //asking to turn off limited ad tracking
        private const string ASK_TO_TURN_OFF_LAT_DAY = "last_lat_asking";
        private const string LAT_ASK_GRACE_DAYS = "lat_ask_ios10_nonspender_grace_days";
        /// <summary>
        /// Key looked up in the player's reference data by LatAskInit.
        /// </summary>
        private const string LAT_ASK_THROTTLED = "lat_ask_ios10_nonspender_throttled";
        /// <summary>
        /// Cached from reference data and refreshed on every reference reassignment.
        /// </summary>
        private bool _latAskThrottled = false;

        public bool offerEnabled {
            get { return _soundsDisabled; }
        }

        #endregion

        #region Service Methods

        public void Open()
        {
        }

        public void ShowAdColonyVideoAvailableByZone(string zone_id, bool isCVA)
        {
        }

        public bool IsVideosAvailable()
        {
            return false;
        }

        public bool IsAdColonyVideoAvailableByZone(string zone_id)
        {
            return false;
        }
        #endregion

        #region MessageMailReceived.ISubscriber

        /// <summary>
        /// Registers only for mail messages, while Unsubscribe removes this object from every
        /// channel.
        /// </summary>
        public void Subscribe() {
            GameMessenger.Get<MessageMailReceived>().Subscribe(this);
        }
        
        public void Unsubscribe() {
            GameMessenger.UnsubscribeFromAll(this);
        }

        #endregion

        #region Currency Updating

        public void CheckCurrency()
        {
            // Before the play state is loaded the check is skipped rather than deferred.
            if (Env.flags.Has(EnvFlags.PlayStateLoaded))
            {
                Env.play.CheckPartnerCurrency();
            }
        }
        #endregion

        public bool CanAskForTurnOffLat(bool ignoreGrace = true)
        {
            return _latAskThrottled && false;
        }

        public void PleaseTurnOffLat(bool ignoreGrace = true)
        {
            if (!ignoreGrace) {
                // Whole days since the start of the tick epoch in server UTC time, because integer
                // division drops the remainder: a time of 3 days and 5 hours gives 3. It is stored
                // only when ignoreGrace is false.
                int subs = (int) (Env.serverTime.UtcNow.Ticks / TimeSpan.TicksPerDay);
                PlayerPrefs.SetInt(ASK_TO_TURN_OFF_LAT_DAY, subs);
            }

            var title = 	Strings.GetString("LID_PLEASE_TURN_OFF_LAT_TITLE");
            var message = 	Strings.GetString("LID_PLEASE_TURN_OFF_LAT_TEXT");
            StandardDialog.CreateOK(title, message, null);
        }

        #region Service
        public override void StartUp()
        {
            base.StartUp();
            _soundsDisabled = false;

            // The flag is read once now and again on each later reference assignment, so it
            // follows updated reference data.
            LatAskInit();
            Env.referenceAssigned += LatAskInit;
            Subscribe();

            CheckCurrency();
        }

        public override void ShutDown()
        {
            Env.referenceAssigned -= LatAskInit;
            Unsubscribe();
            base.ShutDown();
        }

        public override void OnApplicationPause(bool pause) {
            // Every pause or resume clears the valid-server-time flag, so server time has to be
            // validated again.
            Env.flags.Reset(EnvFlags.HasValidServerTime);

            // Currency is rechecked only on resume and only while gameplay is not running.
            if (pause == false && Env.flags.Has(EnvFlags.GameplayRunning) == false) {
                CheckCurrency();
            }
        }
        #endregion

        #region Main Logic.MailReceived Events


        public void OnMailReceived(IEnumerable<MailMessage> messages) {
            // During gameplay with a screens manager present, this handler returns without
            // touching the mail.
            if (Env.flags.Has(EnvFlags.GameplayRunning) && ScreensManager.Instance != null) {
                return;
            }

            // Where is lazy, so Any and the add call each enumerate the filtered messages;
            // subjects must match exactly, including case.
            var currencyMessages = messages.Where(m => m.subject == "Currency");
            if (currencyMessages.Any()) {
                Env.play.AddPartnerCurrencyFrom(currencyMessages);
            }

            var ctaoffers = messages.Where(m => m.subject == "CVAOffer");

            if (ctaoffers.Any()) {
                Env.play.AddRewardFrom(ctaoffers);
            }
        }
        #endregion
        
        #region Adcolony Events
        void OnVideoStarted()
        {
            DisableSounds();
            // Held locked while the ad is on screen and released by the matching finish handler.
            Env.nativeViewSemaphoreLocked = true;
        }

        void OnVideoFinished()
        {
            EnableSounds();
            Env.nativeViewSemaphoreLocked = false;
            //brodcasting an event
            LangUtils.InvokeEvent(VideoFinishedAction);
            // Runs after the finish event has been broadcast, so listeners act before the currency
            // refresh.
            Env.videoAds.CheckCurrency();
        }

        void OnReward(uint i)
        {
        }
        #endregion

        #region Adcolony Events Listeners
        void OnAdColonyStarted()
        {
            // Non-conversion videos are reported under a fixed label, and conversion videos under
            // the partner's enum name.
            var adIdentifier = (!_watchConversionVideo) ? "MoreGamesNonCVA" : Analytics.AD_Partners.ADCOLONY.ToString();

            Env.gameAnalytics.AD__AD_DISPLAY(Analytics.AD_Partners.ADCOLONY, adIdentifier);
            Env.crittercism.LeaveBreadcrumb("vid_adcolony_show");
            DisableSounds();
            Env.nativeViewSemaphoreLocked = true;
        }

        void OnAdColonyFinished(bool adShown)
        {
            Env.crittercism.LeaveBreadcrumb("vid_adcolony_hode");
            // A callback or the fallback WAIT dialog happens only for a flagged video that was
            // actually shown; clearing, sound restore and unlocking happen in every case.
            if (_watchCVAVideo)
            {
                if (adShown)
                {
                    if (OnCVAVideoFinishedAction != null)
                    {
                        OnCVAVideoFinishedAction();
                    }
                    else
                    {
                        CVAOfferDialog.Create(null, CVAOfferDialog.DialogType.WAIT);
                    }
                }
            }
            OnCVAVideoFinishedAction = null;
            _watchCVAVideo = false;
            EnableSounds();
            Env.nativeViewSemaphoreLocked = false;
        }

        void OnAdColonyReward(bool success, string name, int amount)
        {
            // Only conversion videos count; without a callback the currency is simply refreshed.
            if (_watchConversionVideo)
            {
                Env.gameAnalytics.RegisterEndWatchingVideo();
                if (OnAdColonyRewardAction != null)
                {
                    OnAdColonyRewardAction();
                }
                else
                {
                    CheckCurrency();
                }
            }
            OnAdColonyRewardAction = null;
            _watchConversionVideo = false;
        }
        #endregion

        #region Flurry Ad Events
        void OnFlurryAdsStarted()
        {
            var adIdentifier = (!_watchConversionVideo) ? "MoreGamesNonCVA" : Analytics.AD_Partners.FLURRYADS.ToString();
            Env.gameAnalytics.AD__AD_DISPLAY(Analytics.AD_Partners.FLURRYADS, adIdentifier);

            Env.crittercism.LeaveBreadcrumb("vid_flurryads_show");
            DisableSounds();
            Env.nativeViewSemaphoreLocked = true;
        }

        void OnFlurryAdsFinished()
        {
            Env.crittercism.LeaveBreadcrumb("vid_flurryads_hide");
            // Currency is refreshed on every finish, whether or not a reward event arrived.
            CheckCurrency();
            EnableSounds();
            Env.nativeViewSemaphoreLocked = false;
        }

        void OnFlurryAdsReward(uint amount)
        {
            if (_watchConversionVideo)
            {
                Env.gameAnalytics.RegisterEndWatchingVideo();
                CheckCurrency();
            }
            _watchConversionVideo = false;
        }
        #endregion

        #region Sounds Disablng
        private void DisableSounds()
        {
            // The guard keeps repeated start events from saving the muted zeros: with music at
            // 0.8, two starts save 0.8 once, and EnableSounds restores 0.8.
            if (_soundsDisabled == false)
            {
                _soundsDisabled = true;
                _volumeMusic = SoundManager.Instance.VolumeMusic;
                _volumeSounds = SoundManager.Instance.VolumeSounds;

                SoundManager.Instance.VolumeMusic = 0;
                SoundManager.Instance.VolumeSounds = 0;
            }
        }

        private void EnableSounds()
        {
            if (_soundsDisabled)
            {
                _soundsDisabled = false;
                SoundManager.Instance.VolumeMusic = _volumeMusic;
                SoundManager.Instance.VolumeSounds = _volumeSounds;
            }
        }
        #endregion

        #region Native Events Kind of LAT
        void LatAskInit()
        {
            // Missing keys count as not throttled.
            _latAskThrottled = RefUtils.GetBoolOrDefault(Env.play.reference, LAT_ASK_THROTTLED, false);
        }

        #endregion





        public class CustomIdJson {
            public string playerId;
            public string analyticDeviceId;
            public string analyticGameName;
        }

    }
}
