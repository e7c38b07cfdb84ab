/*
 * Drives an overlay on a chapter that can't be played yet. It shows whether the chapter's asset
 * bundle packs need downloading, are loading or failed, and adds a countdown while a promo early
 * unlock is active. Init captures the chapter's lock, promo and pack data and decides whether the
 * plate shows at all; Update then polls the pack status every frame and redraws progress while
 * loading. UpdateStatus maps the current status to the button, label and warning, and when the
 * packs are ready it fires the pending onDownloaded callback once. OnButtonPressed starts loading
 * missing or outdated packs.
 */
namespace Zenmetor.ContractKiller3
{
    using Zenmetor.AOps;
    using Env = global::Env;
    using System;
    using System.Linq;
    using UnityEngine;
    using Localization;
    using Zenmetor.Platform;
    using System.Collections.Generic;
    using Zenmetor.AssetBundles;
    using StringInterning;
    using Model;

    public partial class ChapterInfoOverlayPlate : MonoBehaviour
    {
        const bool _emulateDownload = false;

        public LabelLocalization Title;
        public LabelLocalization MainText;
        public LabelLocalization StatusLabel;
        public Transform ImageOffset;

        public GameObject LoadingBarPlate;
        public LabelLocalization LocadingLabel;

        public GameObject WarningSign;

        public GameObject Button;
        public LabelLocalization ButtonLabel;

        public GameObject EarlyUnlock;

        public GameObject EarlyUnlockButton;
        public UITimer EarlyUnlockTimer;

        ChapterRef _chapter;
        List<string> _packs;
        List<float> _packsSizes;
        DLC.AssetBundlePack.Status _status;
        /// <summary>
        /// The last progress value drawn. -1 can never equal a real clamped size, so the first
        /// loading frame always redraws.
        /// </summary>
        float _cachedProgress;

        /// <summary>
        /// True while the chapter's unlock date is still ahead of server time.
        /// </summary>
        bool _locked;
        bool _promo;
        /// <summary>
        /// While true, the early unlock countdown replaces the download button, status label,
        /// warning and loading bar.
        /// </summary>
        bool _promoEarlyUnlocked;
        DateTime _timeForUnlock;

        float _loadingSize;
        Action _onDownloaded;

        IOperation _finishEmulation;
        bool _emulatedDownloadFinished;

        /// <summary>
        /// Throttles the countdown refresh in Update.
        /// </summary>
        DoRarely _timerDoRarely = new DoRarely();
            
        public bool HasTimer
        {
            get
            {
                return _promoEarlyUnlocked;
            }
        }

        /// <summary>
        /// Shows the plate over a chapter that can't be played yet: its packs aren't downloaded,
        /// its unlock date hasn't come, or it is a promo. onDownloaded runs once the packs become
        /// up to date: not for a chapter that already is.
        /// </summary>
        public void Init(ChapterRef chapter, Action onDownloaded)
        {
            _chapter = chapter;
            // Cleared first so that a callback from an earlier Init can't fire during this call's
            // status refresh.
            _onDownloaded = null;
            _cachedProgress = -1;

            // A null chapter hides the plate and clears _packs, which makes Update skip all pack
            // work.
            if(_chapter == null)
            {
                _packs = null;
                _promoEarlyUnlocked = false;
                gameObject.SetActive(false);
                return;
            }

            DateTime now = Env.serverTime.UtcNow;
            _timeForUnlock = _chapter.Get_unlock_date_utc();
            _locked = _timeForUnlock > now;
            _promo = _chapter.Get_promo();
            _promoEarlyUnlocked = Env.play.rules.IsPromoEarlyUnlockActive(now, _chapter);

            // A chapter without packs gets an empty list, so Update does no download polling for
            // it.
            _packs = _chapter.pack_id == null ? new List<string>() : _chapter.pack_id.Select(p => (string)p).ToList();
            // Pack sizes are in bytes; the loading label shows megabytes.
            _packsSizes = Env.props.UseAssetBundles ? _packs.Select(p => Env.dlc.dlc.GetPackSize(p) / (1024f * 1024f)).ToList() : _packs.Select(p => 0f).ToList();
            // Total size in megabytes. It is 0 when asset bundles are off, a case the percentage
            // display guards against.
            _loadingSize = _packsSizes.Sum();

            Title.nonLocalizedText = Strings.GetString(_chapter.lid_episode);
            EarlyUnlock.SetActive(_promoEarlyUnlocked);
            EarlyUnlockButton.SetActive(_promoEarlyUnlocked && !Env.play.IsChapterEarlyUnlockHidden(_chapter));
            // Countdown in whole seconds to the unlock date; an unlock 90 minutes away gives 5400.
            if(_promoEarlyUnlocked)
                EarlyUnlockTimer.UpdateTimer((int)(_timeForUnlock - now).TotalSeconds);

            DLC.AssetBundlePack.Status status = _chapter.GetStatus();
            bool downloaded = status == DLC.AssetBundlePack.Status.UpToDate || status == DLC.AssetBundlePack.Status.Unloaded;
            // The plate shows while the chapter is locked, is a promo, or still has packs to
            // fetch; Unloaded counts as downloaded here.
            gameObject.SetActive(_locked || _promo || !downloaded);

            // false forces a full redraw even if the status matches the last one seen.
            UpdateStatus(false);
            // Assigned only after that redraw, so it fires on a later change to UpToDate or
            // Unloaded.
            _onDownloaded = onDownloaded;
        }

        void Update()
        {
            // The countdown ticks at the DoEvery interval. Once the unlock time passes, Init runs
            // again without a callback to recompute the lock and promo state, which can hide the
            // plate.
            if(_promoEarlyUnlocked && _timerDoRarely.DoEvery(1f))
            {
                DateTime time = Env.serverTime.UtcNow;
                if(time <= _timeForUnlock)
                {
                    TimeSpan ts = _timeForUnlock - time;
                    EarlyUnlockTimer.UpdateTimer((int)ts.TotalSeconds);
                }
                else
                    Init(_chapter, null);
            }

            // Status polling needs a chapter with at least one pack.
            if(_chapter == null || _packs == null || _packs.Count == 0)
                return;

            // true skips the redraw when the status hasn't changed since the last call.
            UpdateStatus(true);

            if(_status == DLC.AssetBundlePack.Status.Loading)
            {
                // A percentage is shown only if every pack loads from cache, and megabytes
                // otherwise. Example: packs of 10 MB and 30 MB at 50% and 20% give 11 MB, shown as
                // "11.00 / 40.00MB" or 28%.
                bool isLoadingFromCache = _packs.All(p => Env.dlc.dlc.IsLoadingFromCache(p));
                float cur = GetLoadedPathSize(isLoadingFromCache);
                // The label is rewritten only when the loaded size changes.
                if(_cachedProgress != cur)
                {
                    _cachedProgress = cur;
                    if(isLoadingFromCache)
                    {
                        float value = _loadingSize == 0 ? 0 : cur / _loadingSize;
                        LocadingLabel.nonLocalizedText = string.Format("{0}%", Mathf.RoundToInt(value * 100));
                    }
                    else
                        LocadingLabel.nonLocalizedText = string.Format("{0:0.00} / {1:0.00}MB", cur, _loadingSize);
                }
            }
        }

        public bool IsActive()
        {
            return gameObject.activeSelf;
        }

        public void OnButtonPressed()
        {
            // Pressing during loading does nothing. Otherwise each pack that isn't up to date,
            // unloaded or already loading starts to load, and the status is redrawn at once.
            if(_status != DLC.AssetBundlePack.Status.Loading)
            {
                for(int i = 0; i < _packs.Count; i++)
                {
                    DLC.AssetBundlePack.Status status = Env.dlc.dlc.GetPackStatus(_packs[i]);
                    if(status != DLC.AssetBundlePack.Status.UpToDate && 
                        status != DLC.AssetBundlePack.Status.Unloaded && 
                        status != DLC.AssetBundlePack.Status.Loading)
                    {
                        var pack = Env.play.reference.Get<PackRef>(_packs[i]);
                        // Whether the pack may be unloaded after it loads comes from its PackRef.
                        Env.dlc.dlc.Load(_packs[i], null, pack.can_be_unloaded_after_load, false, false);
                    }
                }

                UpdateStatus(true);
            }
        }

        public void OnEarlyUnlockButtonPressed()
        {
            if(_chapter != null)
            {
                // The dialog opens only for chapters with an early unlock store item. Its callback
                // re-runs Init if early unlock is no longer active by server time.
                InternedString itemId = _chapter.Get_unlock_store_item_id();
                if(!InternedString.IsNullOrEmpty(itemId))
                {
                    EarlyUnlockDialog.Create(_chapter, () =>
                        {
                            if(!Env.play.rules.IsPromoEarlyUnlockActive(Env.serverTime.UtcNow, _chapter))
                                Init(_chapter, null);
                        }, false);
                }
            }
        }

        /// <summary>
        /// Sums each pack's loaded megabytes as progress times size. Outside cache loading, a pack
        /// whose status is Unloaded counts as fully loaded, and the clamp keeps the sum between 0
        /// and the total.
        /// </summary>
        private float GetLoadedPathSize(bool isLoadingFromCache)
        {
            float sizeFromPaks = 0;
            for(int i = 0; i < _packs.Count; i++)
            {
                float progress = isLoadingFromCache || Env.dlc.dlc.GetPackStatus(_packs[i]) != DLC.AssetBundlePack.Status.Unloaded ? Env.dlc.dlc.GetLoadingProgress(_packs[i]) : 1f;
                sizeFromPaks += progress * _packsSizes[i];
            }
            return Mathf.Clamp(sizeFromPaks, 0, _loadingSize);
        }

        private void UpdateStatus(bool withCheckLastStatus)
        {
            // With no internet connection the status is forced to Unknown, which shows Retry and
            // the connection message.
            DLC.AssetBundlePack.Status status = Networking.connectionStatus == Networking.InternetConnectionStatus.Offline ? DLC.AssetBundlePack.Status.Unknown : _chapter.GetStatus();
            // Returns early when the status is unchanged, unless the caller forces a redraw.
            if(status == _status && withCheckLastStatus)
                return;

            _status = status;
            switch(_status)
            {
            case DLC.AssetBundlePack.Status.Loading:
                Button.SetActive(false);
                LoadingBarPlate.SetActive(!_promoEarlyUnlocked);
                StatusLabel.gameObject.SetActive(false);
                WarningSign.SetActive(false);
                break;

            case DLC.AssetBundlePack.Status.NotPresent:
            case DLC.AssetBundlePack.Status.Outdated:
                Button.SetActive(!_promoEarlyUnlocked);
                // The label reads Download for a chapter that is unlocked and not a promo, and
                // Preload otherwise.
                ButtonLabel.nonLocalizedText = !_locked && !_promo ? Strings.GetString("LID_DOWNLOAD") : Strings.GetString("LID_PRELOAD");
                LoadingBarPlate.SetActive(false);
                StatusLabel.gameObject.SetActive(!_promoEarlyUnlocked);
                StatusLabel.nonLocalizedText = !_promo ? (!_locked ? Strings.GetString("LID_MAP_IS_NOT_LOADED_YET") : Strings.GetString("LID_MAP_IS_NOT_UNLOCKED_YET")) : Strings.GetString("LID_MAP_IS_COMING_SOON_PRELOAD_NOW");
                WarningSign.SetActive(false);
                break;

            case DLC.AssetBundlePack.Status.Unknown:
                Button.SetActive(!_promoEarlyUnlocked);
                ButtonLabel.nonLocalizedText = Strings.GetString("LID_RETRY");
                LoadingBarPlate.SetActive(false);
                List<IndexInfo.Error> errors = _chapter.GetErrors();
                // A disk-full error replaces the connection message.
                StatusLabel.nonLocalizedText = !errors.Contains(IndexInfo.Error.DiskOutOfFreeSpace) ? Strings.GetString("LID_CHECK_YOUR_CONNECTION") : Strings.GetString("YOU'RE OUT OF SPACE! PLEASE REMOVE SOME APPS TO CLEAR UP SPACE ON YOUR DISK AND TRY AGAIN.");
                StatusLabel.gameObject.SetActive(!_promoEarlyUnlocked);
                WarningSign.SetActive(!_promoEarlyUnlocked);
                break;

            case DLC.AssetBundlePack.Status.Unloaded:
            case DLC.AssetBundlePack.Status.UpToDate:
                Button.SetActive(false);
                LoadingBarPlate.SetActive(false);
                StatusLabel.nonLocalizedText = !_promo ? Strings.GetString("LID_MAP_IS_NOT_UNLOCKED_YET") : Strings.GetString("LID_MAP_IS_COMING_SOON");
                StatusLabel.gameObject.SetActive(!_promoEarlyUnlocked);
                WarningSign.SetActive(false);

                // The callback fires once and is then cleared, so later redraws don't repeat it.
                if(_onDownloaded != null)
                {
                    _onDownloaded();
                    _onDownloaded = null;
                }

                Env.dlc.dlc.TryUnloadPacks();
                break;
            }
        }
    }
}
